/*
 * Drives the bill-filter pop-up by translating UI selections into fields of a BillFilter that is
 * shared with the caller. The chosen staff becomes StaffIds, the chosen category reloads the item
 * list, the chosen item becomes the set of considerable Lots, and a typed code becomes
 * ItemVarietyDistributionDetailId. Firm, user and the refresh after Create all come from the
 * parent, which must be a BillListViewModel. SetDefaultValues must run after ParentViewModel is
 * set. It loads staff with an "All" entry first and then sets an "All" category, which cascades
 * through UpdateItemList into an "All" item selection and a filled Lots list. Create validates the
 * filter, then either closes and re-applies it on the parent or shows the collected errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using System.Collections.ObjectModel;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class BillFilterViewModel : WorkspaceViewModel
    {
        #region Private Fields

        /// <summary>
        /// Both commands are created lazily on first access and then reused.
        /// </summary>
        private RelayCommand _createCommand;
        private RelayCommand _selectCategoryCommand;
        /// <summary>
        /// This is the caller's BillFilter instance, so every edit made here is already visible to
        /// the caller when Create triggers ApplyFilter.
        /// </summary>
        private BillFilter _billFilter;
        /// <summary>
        /// This view model owns the repository manager after construction and disposes it in
        /// OnDispose.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;
        private ObservableCollection<Staff> _staffs = new ObservableCollection<Staff>() ;
        private Staff _selectedStaff;
        private Category _selectedCategory;
        private string _enteredItemCode = string.Empty;
        private Item _selectedItem;
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();

        #endregion

        #region Constructor

        public BillFilterViewModel(ref BillFilter billFilter, RepositoryManager repositoryManager)
        {
            if (billFilter == null)
                throw new ArgumentNullException("billFilter");
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");

            _billFilter = billFilter;
            _repositoryManager = repositoryManager;
        }

        #endregion

        #region Exposed Properties

        public string TitleName
        {
            get { return StringResource.BillFilterTitle; }
        }

        public string ToBillDateText
        {
            get { return _billFilter.ToBillDateText; }
            set 
            {
                // The raw value is compared but the trimmed value is stored. For example, "
                // 01-01-2020" differs from the stored "01-01-2020", so it is stored again and
                // notified even though the trimmed result is unchanged.
                if (value == _billFilter.ToBillDateText)
                    return;
                _billFilter.ToBillDateText = value.Trim();
                OnPropertyChanged("ToBillDateText");
            }
        }

        public string FromBillDateText
        {
            get { return _billFilter.FromBillDateText; }
            set 
            {
                if (value == _billFilter.FromBillDateText)
                    return;
                _billFilter.FromBillDateText = value.Trim();
                OnPropertyChanged("FromBillDateText");
            }
        }

        public bool IsBillNumberRangeSpecified
        {
            // Reports true only while bill-number editing is allowed. The setter compares against
            // this combined value, so a range flag set while editing is disabled still reads back
            // as false.
            get { return _billFilter.IsBillNumberRangeSpecified && _billFilter.CanEditBillNumber; }
            set
            {
                if (this.IsBillNumberRangeSpecified != value )
                {
                    _billFilter.IsBillNumberRangeSpecified = value;
                    OnPropertyChanged("IsBillNumberRangeSpecified");
                }
            }
        }       

        public string ToBillNumberText
        {
            get { return _billFilter.ToBillNumberText; }
            set 
            {
                // The comparison is against the numeric ToBillNumber rendered as text, not against
                // the stored text. For example, with ToBillNumber 15, typing "15" returns early
                // without storing or notifying.
                if (value == _billFilter.ToBillNumber.ToString())
                    return;
                _billFilter.ToBillNumberText = value;
                OnPropertyChanged("ToBillNumberText");
            }
        }

        public string FromBillNumberText
        {
            get { return _billFilter.FromBillNumberText; }
            set 
            {
                if (value == _billFilter.FromBillNumber.ToString())
                    return;
                _billFilter.FromBillNumberText = value;
                OnPropertyChanged("FromBillNumberText");
            }
        }

        public ObservableCollection<Staff> StaffList
        {
            get { return _staffs; }
            set 
            {
                _staffs = value;
                OnPropertyChanged("StaffList");
            }
        }

        public bool CanEditStaff
        {
            get { return _billFilter.CanEditStaff; }
        }       

        public bool CanEditBillDate
        {
            get { return _billFilter.CanEditBillDate; }
        }

        public bool CanEditBillNumber
        {
            get { return _billFilter.CanEditBillNumber; }
        }

        public string EnteredItemCode 
        {
            get { return _enteredItemCode; }
            set 
            {
                _enteredItemCode = value;
                // Empty, whitespace or null input maps to 0, and anything Convert.ToInt64 rejects
                // (letters, or values out of Int64 range) maps to -1. For example, "" gives 0,
                // "0042" gives 42 and "12a" gives -1.
                long varietyCode = 0;
                if (!_enteredItemCode.IsEmpty())
                {
                    try{
                        varietyCode = Convert.ToInt64(_enteredItemCode);
                    }catch(Exception)
                    {
                        varietyCode = -1;
                    }
                }

                _billFilter.ItemVarietyDistributionDetailId = varietyCode;

                OnPropertyChanged("EnteredItemCode");
            }
        }       

        public Staff SelectedStaff
        {
            get { return _selectedStaff; }
            set 
            {
                _selectedStaff = value;
                OnPropertyChanged("SelectedStaff");
                // The list is cleared before every selection so earlier choices do not accumulate.
                // A null selection leaves it empty.
                _billFilter.StaffIds.Clear();
                if (SelectedStaff != null)
                {
                    // Recognises the placeholder that UpdateStaffList inserts at index 0, which is
                    // built with only its name set.
                    if (SelectedStaff.StaffName.Equals(StringResource.All)
                        && SelectedStaff.StaffId == 0)
                    {
                        //user has selected All so we need to send all staffids to the filter
                        StaffFilter staffFilter = new StaffFilter();
                        staffFilter.FirmId = CurrentFirm.FirmId;
                        staffFilter.IncludeDefaultStaff = true;
                        IList<Staff> allStaffs = _repositoryManager.StaffRepository.GetStaffs(staffFilter);
                        // Replaces the StaffIds list object with a fresh list of every staff id of
                        // the current firm, including the default staff.
                        _billFilter.StaffIds = allStaffs.Select(c => c.StaffId).ToList();
                    }
                    else
                    {
                        _billFilter.StaffIds.Add(SelectedStaff.StaffId);
                    }
                }
            }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set 
            {
                _selectedCategory = value;
                // The item list is rebuilt before the category notification. Through
                // UpdateItemList this also resets SelectedItem and the filter's Lots.
                UpdateItemList();
                OnPropertyChanged("SelectedCategory");
            }
        }

        public ObservableCollection<Item> ItemList
        {
            get { return _items; }
            set
            {
                _items = value; 
                OnPropertyChanged("ItemList");
            }
        }

        public Item SelectedItem
        {
            get { return _selectedItem; }
            set 
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");

                // Lots are rebuilt from scratch on each selection. Only lots whose IsConsiderable
                // is true are passed to the filter.
                _billFilter.Lots.Clear();
                if (SelectedItem != null)
                {
                    if (SelectedItem.ItemName.Equals(StringResource.All)
                        && SelectedItem.ItemId == 0)
                    {
                        //user has selected All so we need to send all items to the filter
                        foreach (Item item in _items)
                        {
                            // Skips the "All" placeholder itself, matched by name only, while
                            // gathering lots from every listed item.
                            if (!item.ItemName.Equals(StringResource.All))
                            {
                                foreach (Lot lot in item.Lots)
                                {
                                    if (lot.IsConsiderable)
                                    {
                                        _billFilter.Lots.Add(lot);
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
                                _billFilter.Lots.Add(lot);
                            }
                        }
                    }
                } 
            }
        }

        public bool CanEditItem
        {
            // Category and item pickers are enabled only in the without-code mode, and the
            // item-code box only in the with-code mode. Each is also gated by the filter's own
            // flag.
            get { return IsItemSearchModeWithoutCode && _billFilter.CanEditItem; }
        }

        public bool CanEditCategory
        {
            get { return IsItemSearchModeWithoutCode && _billFilter.CanEditCategory; }
        }

        public bool CanEditItemCode
        {
            get { return IsItemSearchModeWithCode && _billFilter.CanEditItemCode; }
        }

        public bool IsItemSearchModeWithoutCode
        {
            get 
            {
                if (_billFilter.ItemSearchMode == BillFilter.SearchMode.WithoutItemCode)
                    return true;
                else 
                    return false; 
            }
            set 
            {
                // Only true has any effect. The nested assignment passes false, which the other
                // setter ignores, so the two setters never recurse. The mode changes only when the
                // opposite property is set to true.
                if (value)
                {
                    _billFilter.ItemSearchMode = BillFilter.SearchMode.WithoutItemCode;
                    IsItemSearchModeWithCode = !value;
                    OnPropertyChanged("IsItemSearchModeWithoutCode");
                    OnPropertyChanged("IsItemSearchModeWithCode");
                    // The CanEdit properties depend on the mode, so bindings are told to re-read
                    // them.
                    OnPropertyChanged("CanEditCategory");
                    OnPropertyChanged("CanEditItem");
                    OnPropertyChanged("CanEditItemCode");
                }
            }
        }

        public bool IsItemSearchModeWithCode
        {
            get
            {
                if (_billFilter.ItemSearchMode == BillFilter.SearchMode.WithItemCode)
                    return true;
                else 
                    return false;
            }
            set
            {
                if (value)
                {
                    _billFilter.ItemSearchMode = BillFilter.SearchMode.WithItemCode;
                    IsItemSearchModeWithoutCode = !value;
                    OnPropertyChanged("IsItemSearchModeWithCode");
                    OnPropertyChanged("IsItemSearchModeWithoutCode");
                    OnPropertyChanged("CanEditCategory");
                    OnPropertyChanged("CanEditItem");
                    OnPropertyChanged("CanEditItemCode");
                }
            }
        }

        public Firm CurrentFirm
        {
            get 
            {
                // The parent is identified by its runtime type name. Any parent other than
                // BillListViewModel throws ArgumentNullException, and a null ParentViewModel
                // throws NullReferenceException.
                switch (ParentViewModel.GetType().Name)
                {
                    case "BillListViewModel":
                        return ((BillListViewModel)ParentViewModel).CurrentFirm;
                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        public User CurrentUser
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "BillListViewModel":
                        return ((BillListViewModel)ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        #endregion

        #region Commands

        public ICommand CreateCommand
        {
            get
            {
                if (_createCommand == null)
                {
                    _createCommand = new RelayCommand(param => Create());
                }

                return _createCommand;
            }
        }

        public ICommand SelectCategoryCommand
        {
            get
            {
                if (_selectCategoryCommand == null)
                {
                    _selectCategoryCommand = new RelayCommand(param => ShowCategories());
                }

                return _selectCategoryCommand;
            }
        }

        #endregion

        #region Private Method region


        private void ShowCategories()
        {
            // The parent is cast directly, so this also needs a BillListViewModel parent. The
            // chooser is configured to offer the default and "All" categories before its list is
            // loaded.
            CategoryChoiceViewModel categoryChoiceViewModel = new CategoryChoiceViewModel(_repositoryManager, ((BillListViewModel)ParentViewModel).CurrentFirm);
            categoryChoiceViewModel.ParentViewModel = this;
            categoryChoiceViewModel.IncludeDefault = true;
            categoryChoiceViewModel.IncludeAll = true;
            categoryChoiceViewModel.UpdateCategoryList();
            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceViewModel);

            // The chooser's result is read right after ShowCategoryChoiceDialog returns. A change
            // without a selection is treated as choosing "All".
            if (categoryChoiceViewModel.StateChanged)
            {
                if (categoryChoiceViewModel.SelectedCategory != null)
                {
                    // Assigning here runs UpdateItemList through the SelectedCategory setter.
                    SelectedCategory = categoryChoiceViewModel.SelectedCategory;
                }
                else
                {
                    Category allCategory = new Category();
                    allCategory.CategoryName = StringResource.All;
                    SelectedCategory = allCategory;
                }
            }
            // Raised even when nothing changed, so the bound category display re-reads its value.
            OnPropertyChanged("SelectedCategory");
            // The chooser is disposed only after its SelectedCategory has been read.
            categoryChoiceViewModel.Dispose();
        }

        private void Create()
        {
            List<string> errors = new List<string>();
            // IsValid fills the errors list. Only when validation passes is the pop-up closed and
            // the parent's list refreshed with the updated filter.
            if (_billFilter.IsValid(ref errors))
            {
                //Close the PopUp
                CloseCommand.Execute(null);

                //Refresh the billlist
                ((BillListViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                string allErrors = "";
                // All validation messages are combined into one string for the message box's
                // Detail section.
                allErrors = GlobalUtilities.CreateSingleString(errors);

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_BillFilterViewModel_CannotCreate,
                                ShortMessage: StringResource.Error_Errors,
                                Detail: allErrors,
                                CloseButtonText: StringResource.Close);
            }
        }

        #endregion

        #region Public Method Region

        public void SetDefaultValues()
        {
            UpdateStaffList();
            // Index 0 is the "All" placeholder, so by default the filter covers every staff member
            // of the firm.
            if (_staffs.Count > 0)
            {
                SelectedStaff = _staffs[0];
                OnPropertyChanged("StaffList");
            }

            // Setting this placeholder triggers UpdateItemList, which selects "All" items and
            // fills the filter's Lots.
            Category allCategory = new Category();
            allCategory.CategoryName = StringResource.All;
            SelectedCategory = allCategory;
        }

        #endregion

        private void UpdateStaffList()
        {
            // The old collection is emptied and then replaced by a new instance. Bindings still
            // holding the old one see it empty until the StaffList notification below.
            if (_staffs != null)
            {
                _staffs.Clear();
            }
            StaffFilter staffFilter = new StaffFilter();
            staffFilter.FirmId = CurrentFirm.FirmId;
            staffFilter.IncludeDefaultStaff = true;
            // Fetches the firm's staff including the default staff. "All" is then prepended so it
            // is always the first choice.
            _staffs = new ObservableCollection<Staff>(_repositoryManager.StaffRepository.GetStaffs(staffFilter));
            Staff allStaff = new Staff();
            allStaff.StaffName = StringResource.All;
            _staffs.Insert(0, allStaff);
            OnPropertyChanged("StaffList");
        }

        private void UpdateItemList()
        {
            // If SelectedCategory is null, the emptied existing collection is kept and receives
            // only the "All" entry.
            if (_items != null)
            {
                _items.Clear();
            }
            if (SelectedCategory != null)
            {
                ItemFilter itemFilter = new ItemFilter();  
                itemFilter.FirmId = CurrentFirm.FirmId;
                // "All" means every category at every depth (ParentCategoryId 0), including the
                // default category.
                if (SelectedCategory.CategoryName.Equals(StringResource.All) && SelectedCategory.CategoryId == 0)
                {
                    CategoryFilter categoryFilter = new CategoryFilter();
                    categoryFilter.FirmId = CurrentFirm.FirmId;
                    categoryFilter.IncludeDefaultCategory = true;
                    categoryFilter.ParentCategoryId = 0;
                    IList<Category> categories = _repositoryManager.CategoryRepository.GetCategories(categoryFilter);
                    foreach (Category category in categories)
                    {
                        // Collects the ids of every category returned for the firm into the item
                        // query.
                        itemFilter.CategoryIds.Add(category.CategoryId);
                    }
                }
                else
                {
                    // A specific category contributes its own id plus its ChildrenCategoryIds. For
                    // example, category 5 with children 8 and 9 queries items in {5, 8, 9}.
                    itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);
                    IList<long> childrenCategoryIds = SelectedCategory.ChildrenCategoryIds;
                    foreach (long childCatId
                    in childrenCategoryIds)
                    {
                        itemFilter.CategoryIds.Add(childCatId);
                    }
                }
                // The base class's BackgroundWorker is passed by ref to the item query.
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));
            }
            _items.BubbleSort();
            Item allItem = new Item();
            allItem.ItemName = StringResource.All;
            // "All" is inserted after BubbleSort runs, so it stays at index 0.
            _items.Insert(0, allItem);
            // Selecting the placeholder runs the SelectedItem setter, which refills the filter's
            // Lots for the new item list.
            SelectedItem = _items[0];
            OnPropertyChanged("SelectedItem");
            OnPropertyChanged("ItemList");
        }

        #region WorkspaceViewModel Base Overrides

        protected override void OnDispose()
        {
            // Disposing this workspace also disposes the repository manager handed in at
            // construction.
            _repositoryManager.Dispose();
        }

        #endregion       
    }
}
