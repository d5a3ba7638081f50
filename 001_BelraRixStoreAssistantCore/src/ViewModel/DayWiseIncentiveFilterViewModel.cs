/*
 * Backs a dialog that narrows a day-wise incentive report by writing the user's staff, category,
 * item and date choices straight into the DayWiseIncentiveFilter it was given. Picking a category
 * reloads the item list, which always gets an All entry at the top that is then selected.
 * Selecting an item fills the filter's lot list with considerable lots, and selecting a staff
 * entry fills its staff ids. Firm and user come from the parent, which must be a
 * DayWiseIncentiveViewModel assigned as ParentViewModel before SetDefaultValues or any selection
 * runs. Create validates the filter, closes the dialog and asks the parent to apply it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Filter;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class DayWiseIncentiveFilterViewModel : WorkspaceViewModel
    {
        #region Fields
        private RelayCommand _createCommand = null;
        private RelayCommand _selectCategoryCommand = null;

        /// <summary>
        /// Replaced wholesale by UpdateItemList rather than edited in place, so views must rebind
        /// through the ItemList notification to see a new list.
        /// </summary>
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        private ObservableCollection<Staff> _staffs = new ObservableCollection<Staff>();

        /// <summary>
        /// The caller's filter object itself; every setter below mutates it, and nothing is copied
        /// back at the end.
        /// </summary>
        private DayWiseIncentiveFilter _dayWiseIncentiveFilter;
        /// <summary>
        /// Owned by this view model from construction on: OnDispose disposes it.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;

        private Category _selectedCategory = null;
        private Item _selectedItem = null;
        private Staff _selectedStaff = null;
        #endregion
        #region Constructor
        /// <summary>
        /// Both arguments are required and throw ArgumentNullException when null; the filter is
        /// stored as is, so edits made here are visible through the caller's reference.
        /// </summary>
        public DayWiseIncentiveFilterViewModel(ref DayWiseIncentiveFilter dayWiseIncentiveFilter, RepositoryManager repositoryManager)
        {
            if (dayWiseIncentiveFilter == null)
            {
                throw new ArgumentNullException("dayWiseIncentiveFilter");
            }

            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _dayWiseIncentiveFilter = dayWiseIncentiveFilter;
            _repositoryManager = repositoryManager;
        }
        #endregion

        #region Properties
        public String TitleName
        {
            get
            {
                return StringResource.DayWiseIncentiveFilterTitle;
            }
        }
        
        /// <summary>
        /// Setting a category reloads ItemList before the change is announced, and that reload also
        /// resets SelectedItem to All and rebuilds the filter's lots.
        /// </summary>
        public Category SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                _selectedCategory = value;
                this.UpdateItemList();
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

        /// <summary>
        /// Any assignment, including null, first empties the filter's lot list, so lots never
        /// accumulate across selections; a null item leaves the list empty.
        /// </summary>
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

                _dayWiseIncentiveFilter.Lots.Clear();

                if (SelectedItem != null)
                {
                    // The All entry is recognised by both its name and an id of 0, so a real item
                    // that happens to be named All but has a non-zero id is treated as an ordinary
                    // item.
                    if (SelectedItem.ItemName.Equals(StringResource.All) &&
                        SelectedItem.ItemId == 0)
                    {
                        // For All, the lots of every listed item except the All entry are
                        // gathered; only lots whose IsConsiderable is true are kept, for example
                        // items with 3 and 2 considerable lots give 5 lots.
                        foreach (var currentItem in _items)
                        {
                            if (!currentItem.ItemName.Equals(StringResource.All))
                            {
                                foreach (Lot currentLot in currentItem.Lots)
                                {
                                    if (currentLot.IsConsiderable)
                                    {
                                        _dayWiseIncentiveFilter.Lots.Add(currentLot);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (Lot currentLot in SelectedItem.Lots)
                        {
                            if (currentLot.IsConsiderable)
                            {
                                _dayWiseIncentiveFilter.Lots.Add(currentLot);
                            }
                        }
                    }
                }
            }
        }        
                        
        /// <summary>
        /// Casts the parent each time it is read, so an unset parent or a parent of another type
        /// fails here with a null reference or invalid cast.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                return ((DayWiseIncentiveViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((DayWiseIncentiveViewModel)ParentViewModel).CurrentUser;
            }
        }
        #endregion
        #region Command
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
        #endregion
        #region Member
        public Boolean CanEditItem
        {
            get
            {
                return _dayWiseIncentiveFilter.CanEditItem;
            }
        }

        public Boolean CanEditCategory
        {
            get
            {
                return _dayWiseIncentiveFilter.CanEditCategory;
            }
        }
        public String ToDayWiseIncentiveDateText
        {
            get
            {
                return _dayWiseIncentiveFilter.ToDayWiseIncentiveDateText;
            }

            set
            {
                // The incoming text is compared before trimming and then stored trimmed, so
                // re-entering the same text with surrounding spaces still writes and raises a
                // change; a null value throws when trimmed.
                if (value != _dayWiseIncentiveFilter.ToDayWiseIncentiveDateText)
                {
                    _dayWiseIncentiveFilter.ToDayWiseIncentiveDateText = value.Trim();
                    OnPropertyChanged("ToDayWiseIncentiveDateText");
                }
            }
        }

        public String FromDayWiseIncentiveDateText {
            get
            {
                return _dayWiseIncentiveFilter.FromDayWiseIncentiveDateText;
            }

            set
            {
                if (value != _dayWiseIncentiveFilter.FromDayWiseIncentiveDateText)
                {
                    _dayWiseIncentiveFilter.FromDayWiseIncentiveDateText = value.Trim();
                    OnPropertyChanged("FromDayWiseIncentiveDateText");
                }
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
        #endregion
        public Boolean CanEditStaff
        {
            get
            {
                return _dayWiseIncentiveFilter.CanEditStaff;
            }
        }

        public Boolean CanEditToDayWiseIncentiveDate
        {
            get
            {
                return _dayWiseIncentiveFilter.CanEditToDayWiseIncentiveDate;
            }
        }

        public Boolean CanEditFromDayWiseIncentiveDate
        {
            get
            {
                return _dayWiseIncentiveFilter.CanEditFromDayWiseIncentiveDate;
            }
        }

        /// <summary>
        /// Like SelectedItem, any assignment first empties the filter's staff ids; a null selection
        /// leaves them empty.
        /// </summary>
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

                _dayWiseIncentiveFilter.StaffIds.Clear();

                if(SelectedStaff != null)
                {
                    if (SelectedStaff.StaffName.Equals(StringResource.All) &&
                        SelectedStaff.StaffId == 0)
                    {
                        //Since SelectedStaff is All, add all staff ids
                        StaffFilter sf = new StaffFilter();
                        sf.FirmId = CurrentFirm.FirmId;
                        sf.IncludeDefaultStaff = true;

                        IList<Staff> staffs = _repositoryManager.StaffRepository.GetStaffs(sf);

                        // For All the staff ids list is replaced by a new one built from a fresh
                        // repository query, default staff included, rather than filled into the
                        // cleared list.
                        _dayWiseIncentiveFilter.StaffIds = staffs.Select<Staff, Int64>(c => c.StaffId).ToList<Int64>();
                    }
                    else
                    {
                        // A single concrete staff entry contributes just its own id.
                        _dayWiseIncentiveFilter.StaffIds.Add(SelectedStaff.StaffId);
                    }
                }
            }
        }
        #region Private Helper Method(s)
        /// <summary>
        /// Opens the shared category chooser configured to offer both the default category and an
        /// All choice, then reads its result after the dialog call returns.
        /// </summary>
        private void ShowCategories()
        {
            CategoryChoiceViewModel categoryChoiceViewModel = new CategoryChoiceViewModel(_repositoryManager, ((DayWiseIncentiveViewModel)ParentViewModel).CurrentFirm);
            categoryChoiceViewModel.ParentViewModel = this;
            categoryChoiceViewModel.IncludeDefault = true;
            categoryChoiceViewModel.IncludeAll = true;
            categoryChoiceViewModel.UpdateCategoryList();

            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceViewModel);

            // The selection is applied only when the chooser reports a change; a changed state
            // with no selected category is read as All and becomes a fresh All category with id 0.
            if (categoryChoiceViewModel.StateChanged)
            {
                if (categoryChoiceViewModel.SelectedCategory != null)
                {
                    this.SelectedCategory = categoryChoiceViewModel.SelectedCategory;
                }
                else
                {
                    Category allCategory = new Category();
                    allCategory.CategoryName = StringResource.All;
                    this.SelectedCategory = allCategory;
                }
            }

            // Raised even when nothing changed, so the view re-reads the category after every
            // dialog visit.
            OnPropertyChanged("SelectedCategory");

            // The chooser is disposed after its result has been read, never before.
            categoryChoiceViewModel.Dispose();
        }

        /// <summary>
        /// Validation messages collect into reasons; on success the dialog closes before the parent
        /// applies the filter, and on failure the dialog stays open with the joined reasons shown
        /// in an error box.
        /// </summary>
        private void Create()
        {
            List<String> reasons = new List<String>();

            if (_dayWiseIncentiveFilter.IsValid(ref reasons))
            {
                //Close and filter
                this.CloseCommand.Execute(null);
                ((DayWiseIncentiveViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                //Show what all is wrong
                String message = "";

                message = GlobalUtilities.CreateSingleString(reasons);

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_DayWiseIncentiveFilterViewModel_CannotCreate, StringResource.Error_Errors, message, StringResource.Close);
            }
        }

        /// <summary>
        /// Must run after ParentViewModel is set because both steps read CurrentFirm; staff are
        /// loaded first, then setting the All category triggers the item reload and lot fill.
        /// </summary>
        public void SetDefaultValues()
        {
            this.UpdateStaffList();

            // UpdateStaffList always inserts the All entry, so this branch runs and selects All,
            // which loads every staff id of the firm into the filter.
            if (_staffs.Count > 0)
            {
                this.SelectedStaff = _staffs[0];
                this.OnPropertyChanged("StaffList");
            }

            Category allCategory = new Category();
            allCategory.CategoryName = StringResource.All;
            this.SelectedCategory = allCategory;
        }

        private void UpdateStaffList()
        {
            if (_staffs != null)
            {
                // The old collection is emptied before being replaced, so any view still bound to
                // it shows nothing until it picks up the new one.
                _staffs.Clear();
            }

            StaffFilter sf = new StaffFilter();
            sf.FirmId = CurrentFirm.FirmId;
            sf.IncludeDefaultStaff = true;

            _staffs = new ObservableCollection<Staff>(_repositoryManager.StaffRepository.GetStaffs(sf));

            Staff allStaff = new Staff();
            allStaff.StaffName = StringResource.All;

            // All goes to index 0 after the repository rows, so a firm with staff A and B yields
            // All, A, B.
            _staffs.Insert(0, allStaff);

            this.OnPropertyChanged("StaffList");
        }

        private void UpdateItemList()
        {
            if (_items != null)
            {
                _items.Clear();
            }
            
            // With no category the cleared list is kept, and after the steps below it holds only
            // the All entry.
            if (SelectedCategory != null)
            {
                ItemFilter itemFilter = new ItemFilter();
                itemFilter.FirmId = CurrentFirm.FirmId;

                // All takes every category at every depth (parent id 0), the default category
                // included.
                if (SelectedCategory.CategoryName.Equals(StringResource.All) &&
                    SelectedCategory.CategoryId == 0)
                {
                    //Since SelectedCategory is All, add all category ids
                    CategoryFilter cf = new CategoryFilter();
                    cf.FirmId = CurrentFirm.FirmId;
                    cf.IncludeDefaultCategory = true;
                    cf.ParentCategoryId = 0;

                    IList<Category> categories = _repositoryManager.CategoryRepository.GetCategories(cf);

                    foreach (Category category in categories)
                    {
                        itemFilter.CategoryIds.Add(category.CategoryId);
                    }
                }
                else
                {
                    // A specific category brings in its own id plus its ChildrenCategoryIds, so
                    // category 3 with children 5 and 7 filters on 3, 5 and 7.
                    itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);

                    IList<Int64> childrenCategoryIds = SelectedCategory.ChildrenCategoryIds;

                    foreach (Int64 childCategoryId in childrenCategoryIds)
                    {
                        itemFilter.CategoryIds.Add(childCategoryId);
                    }
                }

                // The query is passed the inherited BackgroundWorker by reference.
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));
            }

            // Sorting happens before All is inserted, so the All entry stays first whatever the
            // sort order of the items.
            _items.BubbleSort<Item>();

            Item allItem = new Item();

            allItem.ItemName = StringResource.All;

            _items.Insert(0, allItem);

            // Selecting All here runs the SelectedItem setter, which fills the filter's lots from
            // every listed item.
            this.SelectedItem = _items[0];

            this.OnPropertyChanged("SelectedItem");
            this.OnPropertyChanged("ItemList");
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Disposes the repository manager given to the constructor, so the caller must not use it
        /// after this view model is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            _repositoryManager.Dispose();
        }
        #endregion
    }
}
