using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    #region VendorFilterViewModel

    /// <summary>
    /// This class represents the filter to be used for filtering the vendor.
    /// </summary>
    public class VendorFilterViewModel : WorkspaceViewModel
    {
        #region Private Members

        /// <summary>
        /// Contains the create command.
        /// </summary>
        private RelayCommand _createCommand;
        /// <summary>
        /// Contains the select category command.
        /// </summary>
        private RelayCommand _selectCategoryCommand;
        
        /// <summary>
        /// Contains the vendor filter.
        /// </summary>
        private VendorFilter _vendorFilter;

        /// <summary>
        /// This field contains the repository manager.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;

        /// <summary>
        /// _items starts empty and non-null. UpdateItemList later swaps in a new collection instead
        /// of refilling this one.
        /// </summary>
        private Category _selectedCategory;
        private Item _selectedItem;
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        #endregion //Private Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the VendorFilterViewModel class.
        /// </summary>
        public VendorFilterViewModel(ref VendorFilter vendorFilter, RepositoryManager repositoryManager)
        {
            // Only the reference is kept. Every edit made here goes to the caller's VendorFilter
            // object, so the caller sees the chosen criteria on that same object.
            if (vendorFilter == null)
                throw new ArgumentNullException("vendorFilter");
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");
            _vendorFilter = vendorFilter;
            _repositoryManager = repositoryManager;
            
        }
        #endregion //Constructors

        #region Public Members

        /// <summary>
        /// Gets the minimum vendor name length.
        /// </summary>
        public int MinVendorNameLength
        {
            // Bounds of 1 to 128 are exposed for binding only. The VendorName setter does not
            // enforce them.
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets the maximum vendor name length.
        /// </summary>
        public int MaxVendorNameLength
        {
            get
            {
                return 128;
            }
        }

        /// <summary>
        /// Gets the title of the vendor filter.
        /// </summary>
        public string TitleName
        {
            get
            {
                return StringResource.VendorFilterTitle;
            }
        }

        /// <summary>
        /// Gets or sets the vendor name.
        /// </summary>
        public string VendorName
        {
            get
            {
                return _vendorFilter.VendorName;
            }
            set
            {

                // The comparison runs before trimming, so " abc" against a stored "abc" still
                // writes and notifies. The value must not be null unless the stored name is also
                // null, because Trim is called on it.
                if (value == _vendorFilter.VendorName)
                    return;
                _vendorFilter.VendorName = value.Trim();
                OnPropertyChanged("VendorName");
            }
        }

        /// <summary>
        /// Gets or sets the vendor name search option.
        /// </summary>
        public string VendorNameSearchOption
        {
            get
            {
                return _vendorFilter.VendorNameSearchOption;
            }
            set
            {
                // "All" is matched case-sensitively on the untrimmed value. Any other option
                // re-enables the name field.
                if (value == _vendorFilter.VendorNameSearchOption)
                    return;
                //Setting the flag if the search option is all,
                //so that user should not be able to edit the vendor name.
                if (value.Equals("All"))
                    this.CanSearchOnVendorName = false;
                else
                    this.CanSearchOnVendorName = true;

                _vendorFilter.VendorNameSearchOption = value.Trim();
                OnPropertyChanged("VendorNameSearchOption");
                OnPropertyChanged("CanSearchOnVendorName");
            }
        }

        /// <summary>
        /// Gets or sets the flag indicating whether search can be done vendor name.
        /// Because caaling search a all will search on all the vendor and result of search will be wrong,
        /// while we select all in search view.
        /// </summary>
        public bool CanSearchOnVendorName
        {
            // This auto property raises no change event itself, so each setter that changes it
            // must notify "CanSearchOnVendorName".
            get;
            set;
        }
        public Category SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                // There is no equality check, so setting even the same category reloads items from
                // the repository. It also resets SelectedItem to the "All" entry, which refills
                // the filter's lots.
                _selectedCategory = value;
                UpdateItemList();
                OnPropertyChanged("SelectedCategory");
            }
        }

        public ObservableCollection<Item> ItemList
        {
            get { return _items; }
            // UpdateItemList writes _items directly and raises "ItemList" itself, so it bypasses
            // this setter.
            set
            {
                _items = value;
                OnPropertyChanged("ItemList");
            }
        }
        public bool IsNameSearchMode
        {
            get
            {
                if(_vendorFilter.VendorSearchMode == VendorFilter.SearchMode.Name)
                    return true;
                return false;
            }
            set
            {
                // Only true acts and false is ignored, so the two mode flags behave like a radio
                // pair. Both getters read the same VendorSearchMode, so they stay exclusive.
                if (value)
                {
                    _vendorFilter.VendorSearchMode = VendorFilter.SearchMode.Name;
                    this.CanSearchOnVendorName = true;
                    // This has no effect, because the other setter ignores false and the mode was
                    // already switched above.
                    IsCategoryAndItemSearchMode = !value;
                    OnPropertyChanged("IsNameSearchMode");
                    OnPropertyChanged("IsCategoryAndItemSearchMode");
                    OnPropertyChanged("CanSearchOnVendorName");
                    OnPropertyChanged("CanEditCategory");
                    OnPropertyChanged("CanEditItem");
                    OnPropertyChanged("CanEditName");
                }
            }
        }
        public bool IsCategoryAndItemSearchMode
        {
            get
            {
                if (_vendorFilter.VendorSearchMode == VendorFilter.SearchMode.CategoryAndItem)
                    return true;
                return false;
            }
            set
            {
                if (value)
                { 
                    // The name field is locked, but VendorName keeps its value in the filter.
                    _vendorFilter.VendorSearchMode = VendorFilter.SearchMode.CategoryAndItem;
                    CanSearchOnVendorName = false;
                    IsNameSearchMode = !value;
                    OnPropertyChanged("IsCategoryAndItemSearchMode");
                    OnPropertyChanged("IsNameSearchMode");
                    OnPropertyChanged("CanSearchOnVendorName");
                    OnPropertyChanged("CanEditCategory");
                    OnPropertyChanged("CanEditItem");
                    OnPropertyChanged("CanEditName");
                }
            }
        }
        public Item SelectedItem
        {
            get{ return _selectedItem; }
            set
            {
                // The filter's lots are cleared on every assignment, including null. They
                // therefore only ever hold lots of the current selection.
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
                //Empty the item list.
                _vendorFilter.Lots.Clear();

                if (SelectedItem != null)
                {
                    // The "All" entry is recognised only by its name together with ItemId 0. A
                    // real item named "All" with a non-zero id is treated as an ordinary item.
                    if (SelectedItem.ItemName.Equals(StringResource.All) && SelectedItem.ItemId == 0)
                    {
                        //Add all the items.
                        foreach (Item item in _items)
                        {
                            // Skips the "All" entry by name alone, so any item named "All"
                            // contributes no lots here.
                            if (!item.ItemName.Equals(StringResource.All))
                            {
                                //Add all the lots of selected item.
                                foreach (Lot lot in item.Lots)
                                {
                                    // Only considerable lots reach the filter. For example, an
                                    // item with 3 lots of which 2 are considerable adds 2.
                                    if (lot.IsConsiderable == true)//Only add those lots which are considerable.
                                        _vendorFilter.Lots.Add(lot);
                                }
                            }
                        }
                    }
                    else
                    {
                        //Add all the lots of selected item.
                        foreach (Lot lot in SelectedItem.Lots)
                        {
                            if(lot.IsConsiderable == true)//Only add those lots which are considerable.
                                _vendorFilter.Lots.Add(lot);
                        }
                    }

                }
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // ParentViewModel must be a VendorListViewModel, otherwise this cast throws
                // InvalidCastException.
                return ((VendorListViewModel)((object)ParentViewModel)).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((VendorListViewModel)((object)ParentViewModel)).CurrentUser;
            }
        }

        
        #region Property Binding

        //********************************************************************
        /// <summary>
        /// Gets a flag indicating whether application should allow the user to edit the Item.
        /// The user editing must be allowed only when searching the vendor by Item and Lot.
        /// </summary>
        public bool CanEditItem
        {
            get
            {
                // Both the search mode and the filter's own flag must be true.
                return (this.IsCategoryAndItemSearchMode && _vendorFilter.CanEditItem);
            }
        }

        //********************************************************************
        /// <summary>
        /// Gets a flag indicating whether application should allow the user to edit the Category.
        /// The user editing must be allowed only when searching the vendor by Category.
        /// </summary>
        public bool CanEditCategory
        {
            get
            {
                return (this.IsCategoryAndItemSearchMode && _vendorFilter.CanEditCategory); 
            }
        }

        //********************************************************************
        /// <summary>
        /// Gets a flag indicating whether application should allow the user to edit the Vendor Name.
        /// The user editing must be allowed only when searching the Vendor.
        /// </summary>
        public bool CanEditName
        {
            get
            {
                return (IsNameSearchMode && this._vendorFilter.CanEditName);
            }
        }
        #endregion

        #region Command Handlers
        //********************************************************************
        /// <summary>
        /// Command to select category with which item/lot is search.
        /// </summary>
        public ICommand SelectCategoryCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (_selectCategoryCommand == null)
                    _selectCategoryCommand = new RelayCommand((param) => this.ShowCategories());
                return _selectCategoryCommand;
            }
        }

        //********************************************************************
        /// <summary>
        /// Gets a command to create the filtered vendor.
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                if (_createCommand == null)
                    _createCommand = new RelayCommand((param) => this.Create());
                return _createCommand;
            }
        }
        //********************************************************************
        /// <summary>
        /// This function will open the dialog which will show the category available for a firm.
        /// After selecting it will set the selected category in this class and close the dialog.
        /// </summary>
        private void ShowCategories()
        {
            // Needs ParentViewModel to be a VendorListViewModel for the firm. The dialog offers
            // both the default and "All" categories.
            CategoryChoiceViewModel categoryChoiceViewModel = new CategoryChoiceViewModel(this._repositoryManager, ((VendorListViewModel)((object)this.ParentViewModel)).CurrentFirm);
            categoryChoiceViewModel.ParentViewModel = this;
            categoryChoiceViewModel.IncludeDefault = true;
            categoryChoiceViewModel.IncludeAll = true;
            categoryChoiceViewModel.UpdateCategoryList();
            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceViewModel);
            // Nothing changes unless the dialog reports a change. A null choice is turned into an
            // "All" category.
            if(categoryChoiceViewModel.StateChanged)
            {
                if (categoryChoiceViewModel.SelectedCategory != null)
                    this.SelectedCategory = categoryChoiceViewModel.SelectedCategory;
                else
                {
                    // UpdateItemList treats this as "All" only when CategoryId is 0 and the name
                    // matches StringResource.All.
                    Category category = new Category();
                    category.CategoryName = StringResource.All;
                    this.SelectedCategory = category;
                }
            }
            // Raised even when the dialog made no change.
            OnPropertyChanged("SelectedCategory");
            // Disposed only after its selection has been read.
            categoryChoiceViewModel.Dispose();
        }


        //********************************************************************
        /// <summary>
        /// This function will close the dialog and apply the filter to the vendors.
        /// </summary>
        private void Create()
        {
            List<string> errors = new List<string>();
            // The dialog closes only for a valid filter, and CloseCommand runs before the parent
            // applies the filter.
            if (this._vendorFilter.IsValid(ref errors))
            {
                base.CloseCommand.Execute(null);
                ((VendorListViewModel)((object)this.ParentViewModel)).ApplyFilter();
            }
            else
            {
                string error = "";
                error = GlobalUtilities.CreateSingleString(errors);

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VendorFilterViewModel_CannotCreate, StringResource.Error_Errors, error, StringResource.Close);
            }
        }
        #endregion //Command Handler

        #endregion //Public Members

        #region Non - Public Members

        /// <summary>
        /// Sets the default state of this model.
        /// </summary>
        public void SetDefaultValues()
        {
            // Selecting "All" loads items from the categories returned for parent id 0, including
            // the default category.
            Category category = new Category();
            category.CategoryName = StringResource.All;
            this.SelectedCategory = category;
        }

        //********************************************************************
        /// <summary>
        /// This function will set the item list for the selected category.
        /// </summary>
        private void UpdateItemList()
        {
            // Clears the old collection. If no category is selected, it stays in use and ends up
            // holding only the "All" entry.
            if (_items != null)
                _items.Clear();

            if (SelectedCategory != null)
            {
                ItemFilter filter = new ItemFilter();
                // Requires ParentViewModel to be a VendorListViewModel.
                filter.FirmId = this.CurrentFirm.FirmId;
                
                if(SelectedCategory.CategoryName.Equals(StringResource.All)&& SelectedCategory.CategoryId == 0)
                {
                    //Here we are adding all categories to the filter
                    CategoryFilter catFilter = new CategoryFilter();
                    catFilter.FirmId = this.CurrentFirm.FirmId;
                    catFilter.IncludeDefaultCategory = true;
                    catFilter.ParentCategoryId = 0;
                    IList<Category> filteredCategoryList = this._repositoryManager.CategoryRepository.GetCategories(catFilter);
                    foreach (Category category in filteredCategoryList)
                    {
                        filter.CategoryIds.Add(category.CategoryId);
                    }
                }
                else
                {
                    // The selected category plus its listed child ids. Duplicates are not removed
                    // before the query.
                    filter.CategoryIds.Add(SelectedCategory.CategoryId);
                    //Add all the children category ids.
                    IList<long> childrenCategpryIds = SelectedCategory.ChildrenCategoryIds;
                    foreach (long categoryId in childrenCategpryIds)
                    {
                        filter.CategoryIds.Add(categoryId);    
                    }
                    
                }
                // A new collection replaces the old one, so bindings learn of it only through the
                // "ItemList" notification below.
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(filter ,ref this.BackgroundWorker));
            }
            // Sorting runs before inserting "All", so that entry always stays at index 0.
            Core.BLL.ListExtension.BubbleSort(_items);
            Item item = new Item();
            item.ItemName = StringResource.All;
            _items.Insert(0, item);
            // Selecting "All" refills the filter's lots from every loaded item.
            this.SelectedItem = _items[0];
            this.OnPropertyChanged("SelectedItem");//this will update the item field
            // Needed because _items was replaced without going through the ItemList setter.
            this.OnPropertyChanged("ItemList");
        }
        #endregion //Non - Public Members

        #region Disposeable Pattern
        /// <summary>
        /// This function will dispose the repository manager associated with
        /// this ViewModel.
        /// </summary>
        protected override void OnDispose()
        {
            // Disposes the repository manager passed in by the caller, so it must not be used
            // after this view model is disposed.
            _repositoryManager.Dispose();
        }
        #endregion
    }
    #endregion //VendorFilterViewModel
}
