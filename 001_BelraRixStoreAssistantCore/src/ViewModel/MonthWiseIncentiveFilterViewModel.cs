/*
 * Backs the filter dialog of the month-wise incentive view by turning category, item and staff
 * choices into the MonthWiseIncentiveFilter it shares with its caller. Choosing a category
 * rebuilds the item list, which then selects a placeholder "All" item. Selecting an item fills the
 * filter's Lots, and selecting a staff entry fills its StaffIds. SetDefaultValues must run only
 * after ParentViewModel is set to a MonthWiseIncentiveViewModel, because every firm lookup goes
 * through that parent. Create validates the filter, closes the dialog and asks the parent to apply
 * the filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class MonthWiseIncentiveFilterViewModel : WorkspaceViewModel
    {
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();

        private ObservableCollection<Staff> _staffs = new ObservableCollection<Staff>();

        private RelayCommand _createCommand;

        private RelayCommand _selectCategoryCommand;

        /// <summary>
        /// This is the same object the caller holds, so whatever the selection setters write here
        /// is what the parent later applies. The ref parameter is only read, never reassigned.
        /// </summary>
        private MonthWiseIncentiveFilter _monthWiseIncentiveFilter;

        private readonly RepositoryManager _repositoryManager;

        private Category _selectedCategory;

        private Item _selectedItem;

        private Staff _selectedStaff;

        /// <summary>
        /// Only stores the two arguments and loads no lists. ParentViewModel is not set yet at this
        /// point, so list loading waits for SetDefaultValues.
        /// </summary>
        public MonthWiseIncentiveFilterViewModel(ref MonthWiseIncentiveFilter monthWiseIncentiveFilter,
                                                 RepositoryManager repositoryManager)
        {
            if (monthWiseIncentiveFilter == null)
            {
                throw new ArgumentNullException("monthWiseIncentiveFilter");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _monthWiseIncentiveFilter = monthWiseIncentiveFilter;
            _repositoryManager = repositoryManager;
        }

        #region PROPERTIES
        public string TitleName
        {
            get { return StringResource.MonthWiseIncentiveFilterTitle; }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // Setting a category always reloads ItemList, and that reload resets SelectedItem
                // to the "All" entry and refills the filter's Lots. Assigning the same category
                // again still triggers the reload.
                _selectedCategory = value;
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
                // Lots is emptied before it is refilled, so each selection replaces the previous
                // one rather than adding to it. A null selection leaves Lots empty.
                _monthWiseIncentiveFilter.Lots.Clear();
                if (SelectedItem != null)
                {
                    // The placeholder is recognised by its resource name together with an id of 0.
                    // For "All", lots are taken from every other item in the current list: items A
                    // with lots {a1 considerable, a2 not} and B with {b1 considerable} give Lots =
                    // [a1, b1].
                    if (SelectedItem.ItemName.Equals(StringResource.All) && SelectedItem.ItemId == 0)
                    {
                        foreach (
                            Item item in _items.Where(item => !item.ItemName.Equals(StringResource.All)))
                        {
                            foreach (Lot lot in item.Lots)
                            {
                                if (lot.IsConsiderable)
                                {
                                    _monthWiseIncentiveFilter.Lots.Add(lot);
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
                                _monthWiseIncentiveFilter.Lots.Add(lot);
                            }
                        }
                    }
                }
            }
        }

        public Firm CurrentFirm
        {
            // Casts the parent, so a parent of any other type makes this property, and every
            // firm-dependent step, throw InvalidCastException.
            get { return ((MonthWiseIncentiveViewModel)ParentViewModel).CurrentFirm; }
        }

        public User CurrentUser
        {
            get { return ((MonthWiseIncentiveViewModel)ParentViewModel).CurrentUser; }
        }

        /// <summary>
        /// The CanEdit flags come straight from the shared filter, which lets the caller lock
        /// individual fields before the dialog opens.
        /// </summary>
        public Boolean CanEditItem
        {
            get { return _monthWiseIncentiveFilter.CanEditItem; }
        }

        public Boolean CanEditCategory
        {
            get { return _monthWiseIncentiveFilter.CanEditCategory; }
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

        public Boolean CanEditStaff
        {
            get { return _monthWiseIncentiveFilter.CanEditStaff; }
        }

        public Staff SelectedStaff
        {
            get { return _selectedStaff; }
            set
            {
                _selectedStaff = value;
                OnPropertyChanged("SelectedStaff");
                // StaffIds is cleared first. In the "All" case the list object is then replaced by
                // a fresh list holding every staff id of the current firm, default staff included.
                // Those ids are fetched again from the repository rather than read from StaffList.
                _monthWiseIncentiveFilter.StaffIds.Clear();
                if (SelectedStaff != null)
                {
                    if (SelectedStaff.StaffName.Equals(StringResource.All) && SelectedStaff.StaffId == 0)
                    {
                        StaffFilter sf = new StaffFilter();
                        sf.FirmId = CurrentFirm.FirmId;
                        sf.IncludeDefaultStaff = true;
                        IList<Staff> staffs = _repositoryManager.StaffRepository.GetStaffs(sf);
                        _monthWiseIncentiveFilter.StaffIds = (from c in staffs select c.StaffId).ToList();
                    }
                    else
                    {
                        _monthWiseIncentiveFilter.StaffIds.Add(SelectedStaff.StaffId);
                    }
                }
            }
        }

        public ICommand SelectCategoryCommand
        {
            get
            {
                return _selectCategoryCommand ?? (_selectCategoryCommand = new RelayCommand(param => ShowCategories()));
            }
        }

        public ICommand CreateCommand
        {
            get
            {
                return _createCommand ?? (_createCommand = new RelayCommand(param => Create()));
            }
        }
        #endregion // PROPERTIES

        #region METHODS
        void ShowCategories()
        {
            // The chooser offers both the default category and an "All" entry. Its result is read
            // only after ShowCategoryChoiceDialog returns.
            CategoryChoiceViewModel catChoiceVm = new CategoryChoiceViewModel(_repositoryManager,
                                                                        ((MonthWiseIncentiveViewModel)ParentViewModel).CurrentFirm);
            catChoiceVm.ParentViewModel = this;
            catChoiceVm.IncludeDefault = true;
            catChoiceVm.IncludeAll = true;
            catChoiceVm.UpdateCategoryList();
            NavigationActions.ShowCategoryChoiceDialog(catChoiceVm);
            // When the dialog reports no change, the current category is kept. A change with no
            // category picked is treated as "All", built the same way SetDefaultValues builds it.
            if (catChoiceVm.StateChanged)
            {
                if (catChoiceVm.SelectedCategory != null)
                {
                    SelectedCategory = catChoiceVm.SelectedCategory;
                }
                else
                {
                    Category all = new Category();
                    all.CategoryName = StringResource.All;
                    SelectedCategory = all;
                }
            }
            OnPropertyChanged("SelectedCategory");
            catChoiceVm.Dispose();
        }

        void Create()
        {
            List<String> errors = new List<string>();

            // IsValid fills errors through the ref list. On success the dialog closes first, and
            // then the parent re-runs its query with the filter just built.
            if (_monthWiseIncentiveFilter.IsValid(ref errors))
            {
                CloseCommand.Execute(null);
                ((MonthWiseIncentiveViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                // Every validation message is joined into one string so a single error box shows
                // them all.
                String errorMessage = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseIncentiveFilterViewModel_CannotCreate,
                                                    StringResource.Error_Errors, errorMessage,StringResource.Close);
            }
        }

        /// <summary>
        /// Loads staff and selects index 0, which is always the inserted "All" entry, so StaffIds
        /// defaults to every staff id. It then selects the "All" category, which loads the items
        /// and fills Lots with every considerable lot.
        /// </summary>
        public void SetDefaultValues()
        {
            UpdateStaffList();
            if(_staffs.Count > 0)
            {
                SelectedStaff = _staffs[0];
                OnPropertyChanged("StaffList");
            }
            
            Category cat = new Category();
            cat.CategoryName = StringResource.All;
            SelectedCategory = cat;
        }

        private void UpdateStaffList()
        {
            if (_staffs != null)
            {
                _staffs.Clear();
            }

            StaffFilter sf = new StaffFilter();
            sf.FirmId = CurrentFirm.FirmId;
            sf.IncludeDefaultStaff = true;
            // The collection object is replaced rather than refilled, so the StaffList
            // notification below is what lets bindings see the new list.
            _staffs = new ObservableCollection<Staff>(_repositoryManager.StaffRepository.GetStaffs(sf));

            Staff all = new Staff();
            all.StaffName = StringResource.All;
            // The "All" placeholder goes first so that index 0 is always this entry, which
            // SetDefaultValues relies on.
            _staffs.Insert(0, all);
            OnPropertyChanged("StaffList");
        }

        /// <summary>
        /// With no category selected, the list ends up holding only the "All" entry. Otherwise
        /// items are fetched for the gathered category ids, passing the shared BackgroundWorker.
        /// </summary>
        private void UpdateItemList()
        {
            if (_items != null)
            {
                _items.Clear();
            }

            if (SelectedCategory != null)
            {
                ItemFilter itemFilter = new ItemFilter();
                itemFilter.FirmId = CurrentFirm.FirmId;

                // "All" asks for every category (ParentCategoryId 0). A specific category adds its
                // own id and then each id in ChildrenCategoryIds.
                if(SelectedCategory.CategoryName.Equals(StringResource.All) && SelectedCategory.CategoryId == 0)
                {
                    CategoryFilter catFilter = new CategoryFilter();
                    catFilter.FirmId = CurrentFirm.FirmId;
                    catFilter.IncludeDefaultCategory = true;
                    catFilter.ParentCategoryId = 0;
                    IList<Category> categories = _repositoryManager.CategoryRepository.GetCategories(catFilter);
                    foreach (Category category in categories)
                    {
                        itemFilter.CategoryIds.Add(category.CategoryId);
                    }
                }
                else
                {
                    itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);
                    // Only the ids held directly in ChildrenCategoryIds are added. For example,
                    // category 5 with children [7, 9] queries items in categories 5, 7 and 9.
                    IList<long> children = SelectedCategory.ChildrenCategoryIds;
                    foreach (long childId in children)
                    {
                        itemFilter.CategoryIds.Add(childId);
                    }
                }
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter,
                                                                                                    ref BackgroundWorker));
            }

            // The BubbleSort extension runs before the placeholder is inserted, so "All" stays at
            // index 0 whatever order the sort leaves behind.
            _items.BubbleSort();
            Item all = new Item();
            all.ItemName = StringResource.All;
            _items.Insert(0, all);
            // Assigning index 0 runs the SelectedItem setter, so a category change always resets
            // the filter's Lots to every considerable lot of the listed items.
            SelectedItem = _items[0];
            OnPropertyChanged("SelectedItem");
            OnPropertyChanged("ItemList");
        }

        /// <summary>
        /// Disposes the RepositoryManager received in the constructor together with this view
        /// model.
        /// </summary>
        protected override void OnDispose()
        {
            _repositoryManager.Dispose();
        }
        #endregion // METHODS
    }
}
