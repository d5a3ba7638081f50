/*
 * Builds the filter for the staff-wise incentive report: a date range, the chosen staff ids and
 * the chosen item lots, all written straight into the filter object shared with the parent.
 * Choosing a category reloads the item list, which always selects the "All" item and so refills
 * the filter's lots. Choosing a staff member replaces the filter's staff ids. SetDefaultValues
 * must run once ParentViewModel is a StaffWiseIncentiveViewModel, since loading staff and items
 * reads the firm through that parent. Create validates the filter, closes the dialog and asks the
 * parent to apply it. Disposal also disposes the repository manager it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Filter;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model for the staff-wise incentive filter. Choosing a category rebuilds the item list,
    /// and choosing an item fills the filter's lots.
    /// </summary>
    public class StaffWiseIncentiveFilterViewModel : WorkspaceViewModel
    {
        #region Fields
        /// <summary>
        /// Each command is built lazily by its getter and then reused for the life of the dialog.
        /// </summary>
        private RelayCommand _createCommand = null;
        private RelayCommand _selectCategoryCommand = null;

        /// <summary>
        /// Replaced by a new collection whenever a category is loaded, so views only see the change
        /// through the ItemList notification raised in UpdateItemList.
        /// </summary>
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        private ObservableCollection<Staff> _staffs = new ObservableCollection<Staff>();

        /// <summary>
        /// The caller's filter. The setters below write into it directly, so the parent sees the
        /// dialog's choices without copying them back.
        /// </summary>
        private StaffWiseIncentiveFilter _staffWiseIncentiveFilter;
        private readonly RepositoryManager _repositoryManager;

        private Category _selectedCategory = null;
        private Item _selectedItem = null;
        private Staff _selectedStaff = null;
        #endregion
        #region Constructor
        /// <summary>
        /// Only the filter's reference is kept. The repository manager becomes owned by this dialog
        /// and is disposed in OnDispose.
        /// </summary>
        public StaffWiseIncentiveFilterViewModel(ref StaffWiseIncentiveFilter staffWiseIncentiveFilter, RepositoryManager repositoryManager)
        {
            if (staffWiseIncentiveFilter == null)
            {
                throw new ArgumentNullException("staffWiseIncentiveFilter");
            }

            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _staffWiseIncentiveFilter = staffWiseIncentiveFilter;
            _repositoryManager = repositoryManager;
        }
        #endregion

        #region Properties
        public override string TitleName
        {
            get
            {
                return StringResource.StaffWiseIncentiveFilterTitle;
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
                // The item list is reloaded before the change is raised. That reload resets
                // SelectedItem to the "All" entry and so rebuilds the filter's lots.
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

                // The lots are cleared on every set, including a null set, so the filter never
                // keeps lots from an earlier choice.
                _staffWiseIncentiveFilter.Lots.Clear();

                if (SelectedItem != null)
                {
                    // The "All" placeholder is recognised by its name together with a zero id.
                    // Choosing it gathers the considerable lots of every other listed item. For
                    // example, item A with lots 1 (considerable) and 2 (not) and item B with lot 3
                    // (considerable) give lots 1 and 3.
                    if (SelectedItem.ItemName.Equals(StringResource.All) &&
                        SelectedItem.ItemId == 0)
                    {
                        foreach (var currentItem in _items)
                        {
                            if (!currentItem.ItemName.Equals(StringResource.All))
                            {
                                foreach (Lot currentLot in currentItem.Lots)
                                {
                                    if (currentLot.IsConsiderable)
                                    {
                                        _staffWiseIncentiveFilter.Lots.Add(currentLot);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A single item contributes only those of its own lots flagged
                        // IsConsiderable.
                        foreach (Lot currentLot in SelectedItem.Lots)
                        {
                            if (currentLot.IsConsiderable)
                            {
                                _staffWiseIncentiveFilter.Lots.Add(currentLot);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the firm through the parent cast to StaffWiseIncentiveViewModel, so this must not
        /// be read before ParentViewModel is set to that type.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                return ((StaffWiseIncentiveViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((StaffWiseIncentiveViewModel)ParentViewModel).CurrentUser;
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
                return _staffWiseIncentiveFilter.CanEditItem;
            }
        }

        public Boolean CanEditCategory
        {
            get
            {
                return _staffWiseIncentiveFilter.CanEditCategory;
            }
        }
        public String ToStaffWiseIncentiveDateText
        {
            get
            {
                return _staffWiseIncentiveFilter.ToStaffWiseIncentiveDateText;
            }

            set
            {
                if (value != _staffWiseIncentiveFilter.ToStaffWiseIncentiveDateText)
                {
                    // The date text is stored trimmed. A value that differs only by surrounding
                    // spaces still raises the change, but it is held without them.
                    _staffWiseIncentiveFilter.ToStaffWiseIncentiveDateText = value.Trim();
                    OnPropertyChanged("ToStaffWiseIncentiveDateText");
                }
            }
        }

        public String FromStaffWiseIncentiveDateText
        {
            get
            {
                return _staffWiseIncentiveFilter.FromStaffWiseIncentiveDateText;
            }

            set
            {
                if (value != _staffWiseIncentiveFilter.FromStaffWiseIncentiveDateText)
                {
                    _staffWiseIncentiveFilter.FromStaffWiseIncentiveDateText = value.Trim();
                    OnPropertyChanged("FromStaffWiseIncentiveDateText");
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
                return _staffWiseIncentiveFilter.CanEditStaff;
            }
        }

        public Boolean CanEditToStaffWiseIncentiveDate
        {
            get
            {
                return _staffWiseIncentiveFilter.CanEditToStaffWiseIncentiveDate;
            }
        }

        public Boolean CanEditFromStaffWiseIncentiveDate
        {
            get
            {
                return _staffWiseIncentiveFilter.CanEditFromStaffWiseIncentiveDate;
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

                // The staff ids are cleared on every set, so a null selection leaves the filter
                // with no staff.
                _staffWiseIncentiveFilter.StaffIds.Clear();

                if(SelectedStaff != null)
                {
                    // The "All" placeholder (name plus zero id) is expanded by querying the firm's
                    // staff, including the default staff, and replacing the filter's id list with
                    // their ids.
                    if (SelectedStaff.StaffName.Equals(StringResource.All) &&
                        SelectedStaff.StaffId == 0)
                    {
                        //Since SelectedStaff is All, add all staff ids
                        StaffFilter sf = new StaffFilter();
                        sf.FirmId = CurrentFirm.FirmId;
                        sf.IncludeDefaultStaff = true;

                        IList<Staff> staffs = _repositoryManager.StaffRepository.GetStaffs(sf);

                        _staffWiseIncentiveFilter.StaffIds = staffs.Select<Staff, Int64>(c => c.StaffId).ToList<Int64>();
                    }
                    else
                    {
                        // A real staff member contributes only its own id.
                        _staffWiseIncentiveFilter.StaffIds.Add(SelectedStaff.StaffId);
                    }
                }
            }
        }
        #region Private Helper Method(s)
        /// <summary>
        /// Reads the choice after ShowCategoryChoiceDialog returns. If the dialog reports a change
        /// but has no selection, that is taken as "All", represented by a new unsaved category with
        /// that name. UpdateItemList then expands it to the firm's top-level categories.
        /// </summary>
        private void ShowCategories()
        {
            CategoryChoiceViewModel categoryChoiceViewModel = new CategoryChoiceViewModel(_repositoryManager, ((StaffWiseIncentiveViewModel)ParentViewModel).CurrentFirm);
            categoryChoiceViewModel.ParentViewModel = this;
            categoryChoiceViewModel.IncludeDefault = true;
            categoryChoiceViewModel.IncludeAll = true;
            categoryChoiceViewModel.UpdateCategoryList();

            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceViewModel);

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

            // Raised even when the choice dialog changed nothing, so the view rereads the current
            // category either way.
            OnPropertyChanged("SelectedCategory");

            // Disposed only after its result has been read.
            categoryChoiceViewModel.Dispose();
        }

        private void Create()
        {
            List<String> reasons = new List<String>();

            // The dialog is closed before the parent reapplies the filter. Otherwise every
            // validation reason is shown together and the dialog stays open.
            if (_staffWiseIncentiveFilter.IsValid(ref reasons))
            {
                //Close and filter
                this.CloseCommand.Execute(null);
                ((StaffWiseIncentiveViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                //Show what all is wrong
                String message = "";

                // Joins all validation reasons into one message for a single error box.
                message = GlobalUtilities.CreateSingleString(reasons);

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_StaffWiseIncentiveFilterViewModel_CannotCreate, StringResource.Error_Errors, message, StringResource.Close);
            }
        }

        /// <summary>
        /// UpdateStaffList always inserts the "All" entry, so the list is non-empty here. Selecting
        /// index 0 therefore fills StaffIds with every staff id of the firm. Setting the "All"
        /// category then loads the items and their lots.
        /// </summary>
        public void SetDefaultValues()
        {
            this.UpdateStaffList();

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
            // Clearing the old collection empties anything still bound to it before the new
            // collection is announced.
            if (_staffs != null)
            {
                _staffs.Clear();
            }

            StaffFilter sf = new StaffFilter();
            sf.FirmId = CurrentFirm.FirmId;
            sf.IncludeDefaultStaff = true;

            // Loads the current firm's staff, including the default staff member.
            _staffs = new ObservableCollection<Staff>(_repositoryManager.StaffRepository.GetStaffs(sf));

            Staff allStaff = new Staff();
            allStaff.StaffName = StringResource.All;

            // The placeholder goes first so that SetDefaultValues selects it.
            _staffs.Insert(0, allStaff);

            this.OnPropertyChanged("StaffList");
        }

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

                // For "All", the item query covers every top-level category (ParentCategoryId 0),
                // including the default one. For a chosen category, it covers that category plus
                // the ids in its ChildrenCategoryIds.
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
                    itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);

                    IList<Int64> childrenCategoryIds = SelectedCategory.ChildrenCategoryIds;

                    foreach (Int64 childCategoryId in childrenCategoryIds)
                    {
                        itemFilter.CategoryIds.Add(childCategoryId);
                    }
                }

                // Items are fetched through the workspace's BackgroundWorker. With no selected
                // category, the cleared previous collection is kept and only receives the "All"
                // entry.
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));
            }

            // The list is sorted before "All" is inserted, so "All" stays at index 0 whatever the
            // sort order of its name.
            _items.BubbleSort<Item>();

            Item allItem = new Item();

            allItem.ItemName = StringResource.All;

            _items.Insert(0, allItem);

            // Selecting "All" fills the filter's lots from every item just loaded.
            this.SelectedItem = _items[0];

            this.OnPropertyChanged("SelectedItem");
            this.OnPropertyChanged("ItemList");
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Disposes the repository manager passed to the constructor, so the caller must not use
        /// that manager after this dialog is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            _repositoryManager.Dispose();
        }
        #endregion
    }
}
