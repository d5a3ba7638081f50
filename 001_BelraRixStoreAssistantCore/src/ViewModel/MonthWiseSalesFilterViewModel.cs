/*
 * Backs the month-wise sales filter dialog, turning staff, category and item choices into the lot
 * list and staff-id list of a MonthWiseSalesFilter shared with the parent MonthWiseSalesViewModel.
 * SetDefaultValues loads the staff list and sets the category to All, which reloads the items and
 * selects the All item. Setting SelectedCategory rebuilds the item list, and setting SelectedItem
 * or SelectedStaff rewrites the filter's Lots or StaffIds at once. Create validates that filter
 * and, when it passes, closes the dialog and asks the parent to apply it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class MonthWiseSalesFilterViewModel : WorkspaceViewModel
    {
        #region Constructors

        /// <summary>
        /// Keeps the filter by reference, so every selection made here writes into the same
        /// instance the caller holds. Both arguments are required, and a null one throws
        /// ArgumentNullException.
        /// </summary>
        public MonthWiseSalesFilterViewModel(ref MonthWiseSalesFilter monthWiseSalesFilter, RepositoryManager repositoryManager)
        {
            if (monthWiseSalesFilter == null) { throw new ArgumentNullException("monthWiseSalesFilter"); }
            if (repositoryManager == null) { throw new ArgumentNullException("repositoryManager"); }

            _monthWiseSalesFilter = monthWiseSalesFilter;

            _repositoryManager = repositoryManager;
        }

        #endregion

        #region Fields

        RelayCommand _createCommand;
        RelayCommand _selectCategoryCommand;

        MonthWiseSalesFilter _monthWiseSalesFilter;

        private readonly RepositoryManager _repositoryManager;

        /// <summary>
        /// Starts empty and is replaced, not refilled, by UpdateItemList whenever a category is
        /// set, so bindings see the new list only through the ItemList notification.
        /// </summary>
        ObservableCollection<Item> _items = new ObservableCollection<Item>();
        Item _selectedItem;

        Category _selectedCategory;

        ObservableCollection<Staff> _staffs = new ObservableCollection<Staff>();
        Staff _selectedStaff;

        #endregion

        #region Public Properties

        // Returns the user friendly name of this object.
        public string TitleName
        {
            get
            {
                return StringResource.MonthWiseSalesFilterTitle;
            }
        }

        public Category SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                // UpdateItemList runs before the notification and ends by setting SelectedItem to
                // the All entry it inserts, so a category change also rewrites the filter's Lots.
                _selectedCategory = value;
                UpdateItemList();
                OnPropertyChanged("SelectedCategory");
            }
        }

        public ObservableCollection<Item> ItemList
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                OnPropertyChanged("ItemList");
            }
        }

        public Item SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;

                OnPropertyChanged("SelectedItem");

                // Lots is emptied on every assignment, null included, so clearing the selection
                // leaves the filter with no lots.
                _monthWiseSalesFilter.Lots.Clear();

                if (SelectedItem != null)
                {
                    // The All entry is recognised by its text and an ItemId of 0 together; an item
                    // that only shares the name falls to the single-item branch.
                    if (SelectedItem.ItemName.Equals(StringResource.All) && SelectedItem.ItemId == 0)
                    {
                        foreach (Item item in _items)
                        {
                            // Skips the All entry itself, then gathers only lots flagged
                            // IsConsiderable from every loaded item; with two items holding 3 and
                            // 2 considerable lots, Lots ends with 5 entries.
                            if (item.ItemName.Equals(StringResource.All) == false)
                            {
                                foreach (Lot lot in item.Lots)
                                {
                                    if (lot.IsConsiderable)
                                    {
                                        _monthWiseSalesFilter.Lots.Add(lot);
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
                                _monthWiseSalesFilter.Lots.Add(lot);
                            }
                        }
                    }
                }
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Assumes the parent is a MonthWiseSalesViewModel: a parent of another type makes
                // this cast throw, and so does a null parent, so ParentViewModel must be set
                // before staff or items are loaded.
                return ((MonthWiseSalesViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((MonthWiseSalesViewModel)ParentViewModel).CurrentUser;
            }
        }

        public bool CanEditItem
        {
            get
            {
                return _monthWiseSalesFilter.CanEditItem;
            }
        }

        public bool CanEditCategory
        {
            get
            {
                return _monthWiseSalesFilter.CanEditCategory;
            }
        }

        public ObservableCollection<Staff> StaffList
        {
            get
            {
                return _staffs;
            }
            set
            {
                _staffs = value;
                OnPropertyChanged("StaffList");
            }
        }

        public bool CanEditStaff
        {
            get
            {
                return _monthWiseSalesFilter.CanEditStaff;
            }
        }

        public Staff SelectedStaff
        {
            get
            {
                return _selectedStaff;
            }
            set
            {
                _selectedStaff = value;
                OnPropertyChanged("SelectedStaff");

                // StaffIds is cleared first; the All branch then replaces the list object
                // outright, while a single choice adds one id to the cleared list.
                _monthWiseSalesFilter.StaffIds.Clear();

                if (SelectedStaff != null)
                {
                    if (SelectedStaff.StaffName.Equals(StringResource.All) && SelectedStaff.StaffId == 0)
                    {
                        StaffFilter staffFilter = new StaffFilter();
                        staffFilter.FirmId = CurrentFirm.FirmId;
                        // For All, the ids come from a fresh repository query for the firm that
                        // includes the default staff, not from StaffList, so the inserted All
                        // entry contributes no id.
                        staffFilter.IncludeDefaultStaff = true;

                        _monthWiseSalesFilter.StaffIds = _repositoryManager.StaffRepository.GetStaffs(staffFilter).Select(c => c.StaffId).ToList<long>();
                    }
                    else
                    {
                        _monthWiseSalesFilter.StaffIds.Add(SelectedStaff.StaffId);
                    }
                }
            }
        }

        #endregion

        #region Public Commands

        public ICommand SelectCategoryCommand
        {
            get
            {
                if (_selectCategoryCommand == null)
                {
                    _selectCategoryCommand = new RelayCommand(param => this.ShowCategories());
                }
                return _selectCategoryCommand;
            }
        }

        public ICommand CreateCommand
        {
            get
            {
                if (_createCommand == null)
                {
                    _createCommand = new RelayCommand(param => this.Create());
                }
                return _createCommand;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Needs ParentViewModel set first. UpdateStaffList always inserts the All entry, so the
        /// count check passes and All becomes the selected staff; the category is then set to a new
        /// All category, which reloads the item list and Lots.
        /// </summary>
        public void SetDefaultValues()
        {
            UpdateStaffList();

            if (_staffs.Count > 0)
            {
                SelectedStaff = _staffs[0];
                OnPropertyChanged("StaffList");
            }

            Category allCategory = new Category();
            allCategory.CategoryName = StringResource.All;

            this.SelectedCategory = allCategory;
        }

        private void UpdateStaffList()
        {
            if (_staffs != null)
            {
                _staffs.Clear();
            }

            // Builds a new collection instead of filling the cleared one, so the old collection is
            // left empty for anything still holding it.
            StaffFilter staffFilter = new StaffFilter();
            staffFilter.FirmId = CurrentFirm.FirmId;
            staffFilter.IncludeDefaultStaff = true;

            _staffs = new ObservableCollection<Staff>(_repositoryManager.StaffRepository.GetStaffs(staffFilter));

            Staff allStaff = new Staff();
            allStaff.StaffName = StringResource.All;

            // The All entry goes to index 0, ahead of the repository order, which is why
            // SetDefaultValues picks index 0.
            _staffs.Insert(0, allStaff);

            OnPropertyChanged("StaffList");
        }

        private void UpdateItemList()
        {
            if (_items != null)
            {
                // With no category set, the cleared old collection is kept, so the list ends up
                // holding only the All entry.
                _items.Clear();
            }

            if (SelectedCategory != null)
            {
                ItemFilter itemFilter = new ItemFilter();
                itemFilter.FirmId = CurrentFirm.FirmId;

                // "All" loads items of every category (ParentCategoryId 0, default
                // category included). Any other choice loads that category plus its
                // ChildrenCategoryIds.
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
                    itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);

                    IList<long> childrenCategoryIds = SelectedCategory.ChildrenCategoryIds;

                    foreach (long childCategoryId in childrenCategoryIds)
                    {
                        itemFilter.CategoryIds.Add(childCategoryId);
                    }
                }

                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));                
            }

            // Items are sorted before the All entry is inserted, so All stays first whatever the
            // sort order.
            ListExtension.BubbleSort(_items);

            Item allItem = new Item();
            allItem.ItemName = StringResource.All;

            _items.Insert(0, allItem);

            // Assigning through the SelectedItem setter rebuilds the filter's Lots from the new
            // list.
            SelectedItem = _items[0];

            OnPropertyChanged("SelectedItem");
            OnPropertyChanged("ItemList");
        }

        /// <summary>
        /// Opens a category picker for the parent's firm that offers the All and default choices,
        /// loading its list before showing it.
        /// </summary>
        private void ShowCategories()
        {
            CategoryChoiceViewModel viewModel = new CategoryChoiceViewModel(_repositoryManager, ((MonthWiseSalesViewModel)ParentViewModel).CurrentFirm);
            viewModel.ParentViewModel = this;
            viewModel.IncludeDefault = true;
            viewModel.IncludeAll = true;

            viewModel.UpdateCategoryList();

            NavigationActions.ShowCategoryChoiceDialog(viewModel);

            // The choice is read only when the picker reports StateChanged. A change with no
            // category selected falls back to a new All category, and either path reloads the
            // items through SelectedCategory.
            if (viewModel.StateChanged)
            {
                if (viewModel.SelectedCategory != null)
                {
                    this.SelectedCategory = viewModel.SelectedCategory;
                }
                else
                {
                    Category allCategory = new Category();
                    allCategory.CategoryName = StringResource.All;
                    this.SelectedCategory = allCategory;
                }
            }

            OnPropertyChanged("SelectedCategory");

            // The picker is disposed on every path once its result has been read.
            viewModel.Dispose();
        }

        /// <summary>
        /// Validation errors keep the dialog open and are joined into one message; on success the
        /// dialog closes first, and the parent then applies the shared filter.
        /// </summary>
        private void Create()
        {
            List<string> errors = new List<string>();

            if (_monthWiseSalesFilter.IsValid(ref errors))
            {
                this.CloseCommand.Execute(null);
                ((MonthWiseSalesViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                string message = "";
                message = GlobalUtilities.CreateSingleString(errors);

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseSalesFilterViewModel_CannotCreate, StringResource.Error_Errors, message, StringResource.Close);
            }
        }

        #region Implementation

        /// <summary>
        /// Disposes the RepositoryManager given to the constructor, so any other holder of that
        /// same instance shares in its disposal.
        /// </summary>
        protected override void OnDispose()
        {
            _repositoryManager.Dispose();
        }

        #endregion

        #endregion
    }
}
