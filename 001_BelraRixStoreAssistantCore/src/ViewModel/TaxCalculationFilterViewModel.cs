/*
 * Lets the user narrow a tax calculation to a category, an item within it and a date range,
 * writing these choices into a TaxCalculationFilter. Choosing a category, either directly or
 * through the category dialog, reloads the item list from the repository, puts an All entry at the
 * top and selects it. Selecting an item then rebuilds the filter's lot list from the considerable
 * lots. The date text and edit-permission properties pass straight through to the filter. Create
 * validates the filter, then either closes the dialog and has the parent TaxCalculationViewModel
 * apply it, or shows the collected errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Filter;
using System.Collections.ObjectModel;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class TaxCalculationFilterViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// Both command fields are created on the first read of their properties and reused after
        /// that.
        /// </summary>
        RelayCommand _createCommand;

        /// <summary>
        /// The filter whose Lots list and date texts this view model edits directly.
        /// </summary>
        TaxCalculationFilter _taxCalculationFilter;

        RelayCommand _selectCategoryCommand;

        /// <summary>
        /// Disposed in OnDispose, so the manager given to the constructor is disposed together with
        /// this view model.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;

        private Category _selectedCategory;
        private Item _selectedItem;
        private Vendor _selectedVendor;
        private ObservableCollection<Vendor> _vendors = new ObservableCollection<Vendor>();
        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Both arguments are required; a null for either throws ArgumentNullException before any
        /// field is set.
        /// </summary>
        public TaxCalculationFilterViewModel(ref TaxCalculationFilter taxCalculationFilter, RepositoryManager repositoryManager)
        {
            if (taxCalculationFilter == null)
            {
                throw new ArgumentNullException("taxCalculationFilter");
            }

            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _taxCalculationFilter = taxCalculationFilter;
            _repositoryManager = repositoryManager;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// gets title of dialog
        /// </summary>
        public string TitleName
        {
            get
            {
                return StringResource.TaxCalculationFilterTitle;
            }
        }

        /// <summary>
        /// gets or sets current selected category
        /// </summary>
        public Category SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                
                // Setting a category reloads ItemList and resets SelectedItem to All, which
                // rebuilds the filter's lots, all before the category change is announced.
                _selectedCategory = value;
                UpdateItemList();
                OnPropertyChanged("SelectedCategory");
            }
        }

        private ObservableCollection<Item> _items = new ObservableCollection<Item>();

        /// <summary>
        /// gets or sets item list of current selected category
        /// </summary>
        public ObservableCollection<Item> ItemList
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                base.OnPropertyChanged("ItemList");
            }
        }

        public Item SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            // The filter's lots are rebuilt on every assignment. They are cleared first, then
            // filled with each considerable lot of the chosen item, or of every loaded item for
            // the All entry; a null item leaves the list empty.
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
                _taxCalculationFilter.Lots.Clear();
                if (SelectedItem != null)
                {
                    // The All entry is recognised by its name together with ItemId 0. For example,
                    // a real item named All with id 5 is treated as a single item.
                    if (SelectedItem.ItemName.Equals(StringResource.All) && SelectedItem.ItemId == 0)
                    {
                        foreach (Item item in _items)
                        {
                            // The All entry itself is skipped while walking the loaded items.
                            if (!item.ItemName.Equals(StringResource.All))
                            {
                                foreach (Lot lot in item.Lots)
                                {
                                    if (lot.IsConsiderable)
                                    {
                                        _taxCalculationFilter.Lots.Add(lot);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (Lot lot in SelectedItem.Lots)
                        {
                            if (lot.IsConsiderable)
                            {
                                _taxCalculationFilter.Lots.Add(lot);
                            }
                        }
                    }
                    
                }
            }
        }

        public bool CanEditItem
        {
            get
            {
                return _taxCalculationFilter.CanEditItem;
            }
        }

        public bool CanEditCategory
        {
            get
            {
                return _taxCalculationFilter.CanEditCategory;
            }
        }

        /// <summary>
        /// gets current firm
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                // Casts the parent on every read, so a parent of any other type throws
                // InvalidCastException.
                return ((TaxCalculationViewModel)this.ParentViewModel).CurrentFirm;
            }
        }

        /// <summary>
        /// gets current user
        /// </summary>
        public User CurrentUser
        {
            get
            {
                return ((TaxCalculationViewModel)this.ParentViewModel).CurrentUser;
            }
        }

        public string ToTaxCalculationDateText
        {
            get
            {
                return _taxCalculationFilter.ToTaxCalculationDateText;
            }
            // The comparison uses the raw value but the stored value is trimmed. For example, " x
            // " is stored as "x", so assigning " x " again differs from the stored text and raises
            // the notification again.
            set
            {
                if (value == _taxCalculationFilter.ToTaxCalculationDateText)
                {
                    return;
                }

                _taxCalculationFilter.ToTaxCalculationDateText = value.Trim();
                base.OnPropertyChanged("ToTaxCalculationDateText");
            }
        }

        public string FromTaxCalculationDateText
        {
            get
            {
                return _taxCalculationFilter.FromTaxCalculationDateText;
            }
            // Follows the same trim-on-store rule as ToTaxCalculationDateText.
            set
            {
                if (value == _taxCalculationFilter.FromTaxCalculationDateText)
                {
                    return;
                }

                _taxCalculationFilter.FromTaxCalculationDateText = value.Trim();
                base.OnPropertyChanged("FromTaxCalculationDateText");
            }
        }

        public bool CanEditToTaxCalculationDate
        {
            get
            {
                return _taxCalculationFilter.CanEditToTaxCalculationDate;
            }
        }

        public bool CanEditFromTaxCalculationDate
        {
            get
            {
                return _taxCalculationFilter.CanEditFromTaxCalculationDate;
            }
        }

        #region ICommand

        /// <summary>
        ///  returns ICommand for Create Command
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                if (_createCommand == null)
                    _createCommand = new RelayCommand(param => this.Create());
                return _createCommand;
            }
        }

        /// <summary>
        ///  returns ICommand for Select Category Command
        /// </summary>
        public ICommand SelectCategoryCommand
        {
            get
            {
                if (_selectCategoryCommand == null)
                    _selectCategoryCommand = new RelayCommand(param => this.ShowCategories());
                return _selectCategoryCommand;
            }
        }

        #endregion // ICommand

        #endregion // Properties

        #region Methods

        /// <summary>
        /// sets default parmeters for object while creating initial object 
        /// </summary>
        public void SetDefaultValues()
        {
            // A new Category with the name "All" and presumably CategoryId 0 stands for every
            // category of the firm, which UpdateItemList expands.
            Category category = new Category();
            category.CategoryName = StringResource.All;
            // Assigning through the property triggers the item reload, which reads CurrentFirm, so
            // ParentViewModel must already be set when this runs.
            SelectedCategory = category;
        }

        /// <summary>
        /// updates item list
        /// </summary>
        private void UpdateItemList()
        {
            // Clears the old collection, which matters when the category is null; otherwise the
            // collection is replaced by a new one below.
            if (_items != null)
            {
                _items.Clear();
            }

            if (SelectedCategory != null)
            {

                ItemFilter itemFilter = new ItemFilter();
                // Items are restricted to the current firm in both branches.
                itemFilter.FirmId = CurrentFirm.FirmId;

                // For "All", every category (ParentCategoryId 0, including the default one) is
                // used. For a specific category, its ChildrenCategoryIds are included too.
                if (SelectedCategory.CategoryName.Equals(StringResource.All) && SelectedCategory.CategoryId == 0)
                {

                    CategoryFilter categoryFilter = new CategoryFilter();
                    categoryFilter.FirmId = CurrentFirm.FirmId;
                    categoryFilter.IncludeDefaultCategory = true;
                    categoryFilter.ParentCategoryId = 0;
                    IList<Category> categories = _repositoryManager.CategoryRepository.GetCategories(categoryFilter);
                    foreach (Category category in categories)
                    {
                        itemFilter.CategoryIds.Add(category.CategoryId);
                    }
                }
                else
                {
                    // For example, category 3 with ChildrenCategoryIds 7 and 9 gives CategoryIds
                    // 3, 7 and 9; only the ids listed on the category are added.
                    itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);
                    IList<long> childrenCategoryIds = SelectedCategory.ChildrenCategoryIds;

                    foreach (long childrenCategoryId in childrenCategoryIds)
                    {
                        itemFilter.CategoryIds.Add(childrenCategoryId);
                    }
                }
                
                // A new collection replaces the old one, so the ItemList notification at the end
                // is needed for the view to bind to it.
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));
                
            }
            // Sorting happens before the All entry is inserted, so All stays first whatever the
            // sort order.
            ListExtension.BubbleSort(_items);

            Item allItem = new Item();
            allItem.ItemName = StringResource.All;
            _items.Insert(0, allItem);
            // Selecting All through the property rebuilds the filter's lots from every loaded
            // item.
            SelectedItem = _items[0];
            

            OnPropertyChanged("SelectedItem");
            OnPropertyChanged("ItemList");
        }

        /// <summary>
        /// shows the category choice and takes the chosen category; no choice means "All"
        /// </summary>
        private void ShowCategories()
        {
            // The choice view model is configured to include default and All entries and is filled
            // before the dialog opens.
            CategoryChoiceViewModel categoryChoiceViewModel = new CategoryChoiceViewModel(_repositoryManager, CurrentFirm);
            categoryChoiceViewModel.ParentViewModel = this;
            categoryChoiceViewModel.IncludeDefault = true;
            categoryChoiceViewModel.IncludeAll = true;
            categoryChoiceViewModel.UpdateCategoryList();
            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceViewModel);

            // If the dialog reports no change, the current category is kept. A change with no
            // selected category falls back to a new All category, which reloads the items of every
            // category.
            if (categoryChoiceViewModel.StateChanged)
            {
                if (categoryChoiceViewModel.SelectedCategory != null)
                {
                    SelectedCategory = categoryChoiceViewModel.SelectedCategory;
                }
                else
                {
                    Category allCategory = new Category();
                    allCategory.CategoryName = StringResource.All;
                    SelectedCategory = allCategory;
                }
            }
            // The choice view model is disposed whether or not a category was taken.
            categoryChoiceViewModel.Dispose();
        }

        
        /// <summary>
        /// creates filter and closes box
        /// </summary>
        private void Create()
        {
            // IsValid fills this list with the problems it finds, and they are joined into one
            // string for the error box.
            List<String> outproblem = new List<string>();
            if (_taxCalculationFilter.IsValid(ref outproblem))
            {
                // The dialog closes first; then the parent, which must be a
                // TaxCalculationViewModel, is told to apply the filter.
                CloseCommand.Execute(null);
                ((TaxCalculationViewModel)this.ParentViewModel).ApplyFilter();
            }
            else
            {
                string errors = "";
                errors = GlobalUtilities.CreateSingleString(outproblem);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_TaxCalculationFilterViewModel_CannotCreate, StringResource.Error_Errors, errors, StringResource.Close);                
            }
        }

        #endregion // Methods

        #region Cleanup

        /// <summary>
        /// Disposes the repository manager given to the constructor, so that manager should not be
        /// shared with anything that outlives this view model.
        /// </summary>
        protected override void OnDispose()
        {
            _repositoryManager.Dispose();
        }

        #endregion // Cleanup
    }
}
