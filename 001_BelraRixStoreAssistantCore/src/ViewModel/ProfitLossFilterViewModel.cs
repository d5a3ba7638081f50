/*
 * Edits a ProfitLossFilter for the profit and loss view, turning the chosen vendor, category, item
 * and date range into the filter's VendorIds and Lots. SetDefaultValues must run once the parent
 * ProfitLossViewModel is set. It loads the vendors and selects their leading "All" entry, then
 * assigns an "All" category, which cascades through UpdateItemList into SelectedItem and fills
 * Lots. Create validates the filter; on success it closes this workspace and asks the parent to
 * apply the filter, otherwise it shows the collected messages. The repository manager is disposed
 * together with this view model.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class ProfitLossFilterViewModel : WorkspaceViewModel
    {
        private ProfitLossFilter _profitLossFilter;
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        private Category _selectedCategory;
        private Item _selectedItem;
        private RelayCommand _createCommand;
        private RelayCommand _selectCategoryCommand;
        private readonly RepositoryManager _repositoryManager;
        private ObservableCollection<Vendor> _vendors = new ObservableCollection<Vendor>();
        private Vendor _selectedVendor;

        /// <summary>
        /// Both arguments are required. The filter is stored as the same instance, so every
        /// selection lands directly in the caller's object.
        /// </summary>
        public ProfitLossFilterViewModel(ref ProfitLossFilter profitLossFilter, RepositoryManager repositoryManager)
        {
            if (profitLossFilter == null)
            {
                throw new ArgumentNullException("profitLossFilter");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _profitLossFilter = profitLossFilter;
            _repositoryManager = repositoryManager;
        }

        public string TitleName
        {
            get
            {
                return StringResource.ProfitLossFilterTitle;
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
                // The item list is rebuilt before the notification, so listeners of
                // SelectedCategory already see the matching items and a reset SelectedItem.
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

                // Lots is cleared on every assignment, so a null item leaves the filter with no
                // lots and reselecting never duplicates entries.
                _profitLossFilter.Lots.Clear();

                if (SelectedItem != null)
                {
                    // The "All" placeholder is recognised by its name together with a zero ItemId.
                    // It gathers the lots of every other listed item whose IsConsiderable is true,
                    // skipping entries named All. For example, item A with two lots, one
                    // considerable, and item B with one considerable lot give two lots.
                    if (SelectedItem.ItemName.Equals(StringResource.All) && SelectedItem.ItemId == 0)
                    {
                        foreach (Item item in _items)
                        {
                            if (!item.ItemName.Equals(StringResource.All))
                            {
                                foreach (Lot lot in item.Lots)
                                {
                                    if (lot.IsConsiderable)
                                    {
                                        _profitLossFilter.Lots.Add(lot);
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
                                _profitLossFilter.Lots.Add(lot);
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
                // The parent is cast directly to ProfitLossViewModel, so this throws until
                // ParentViewModel is set to one; UpdateVendorList and UpdateItemList both rely on
                // CurrentFirm.
                return ((ProfitLossViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((ProfitLossViewModel)ParentViewModel).CurrentUser;
            }
        }

        public bool CanEditItem
        {
            get
            {
                // Which fields the view may change is decided by the filter; the CanEdit flags
                // only pass its values through.
                return _profitLossFilter.CanEditItem;
            }
        }

        public bool CanEditCategory
        {
            get
            {
                return _profitLossFilter.CanEditCategory;
            }
        }

        public string ToProfitLossDateText
        {
            get
            {
                return _profitLossFilter.ToProfitLossDateText;
            }
            set
            {
                // The incoming value is compared untrimmed but stored trimmed. So "  x " against a
                // stored "x" is not seen as equal: "x" is written again and the notification is
                // still raised.
                if (value == _profitLossFilter.ToProfitLossDateText)
                {
                    return;
                }
                _profitLossFilter.ToProfitLossDateText = value.Trim();
                OnPropertyChanged("ToProfitLossDateText");
            }
        }

        public string FromProfitLossDateText
        {
            get
            {
                return _profitLossFilter.FromProfitLossDateText;
            }
            set
            {
                if (value == _profitLossFilter.FromProfitLossDateText)
                {
                    return;
                }
                _profitLossFilter.FromProfitLossDateText = value.Trim();
                OnPropertyChanged("FromProfitLossDateText");
            }
        }

        public ObservableCollection<Vendor> VendorList
        {
            get
            {
                return _vendors;
            }
            set
            {
                _vendors = value;
                OnPropertyChanged("VendorList");
            }
        }

        public bool CanEditVendor
        {
            get
            {
                return _profitLossFilter.CanEditVendor;
            }
        }

        public bool CanEditToProfitLossDate
        {
            get
            {
                return _profitLossFilter.CanEditToProfitLossDate;
            }
        }

        public bool CanEditFromProfitLossDate
        {
            get
            {
                return _profitLossFilter.CanEditFromProfitLossDate;
            }
        }

        public Vendor SelectedVendor
        {
            get
            {
                IList<long> vendorIds;
                vendorIds = _profitLossFilter.VendorIds;
                return _selectedVendor;
            }
            set
            {
                _selectedVendor = value;
                OnPropertyChanged("SelectedVendor");

                // VendorIds is emptied first, so a null vendor leaves it empty.
                _profitLossFilter.VendorIds.Clear();

                if (SelectedVendor != null)
                {
                    // The "All" entry needs the name All and VendorId 0. For it, the firm's
                    // vendors including the default one are fetched again, and VendorIds is
                    // replaced by a new list of their ids. Any other vendor contributes only its
                    // own id.
                    if (SelectedVendor.VendorName.Equals(StringResource.All) && SelectedVendor.VendorId == 0)
                    {
                        VendorFilter vendorFilter = new VendorFilter
                        {
                            FirmId = CurrentFirm.FirmId,
                            IncludeDefaultVendor = true
                        };
                        IList<Vendor> vendors = _repositoryManager.VendorRepository.GetVendors(vendorFilter, ref BackgroundWorker);
                        _profitLossFilter.VendorIds = vendors.Select(c => c.VendorId).ToList<long>();
                    }
                    else
                    {
                        _profitLossFilter.VendorIds.Add(SelectedVendor.VendorId);
                    }
                }
            }
        }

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

        private void ShowCategories()
        {
            // The chooser is built for the current firm, offers the default category and an "All"
            // choice, and is populated before the dialog is shown.
            CategoryChoiceViewModel categoryChoiceListVM = new CategoryChoiceViewModel(_repositoryManager, ((ProfitLossViewModel)ParentViewModel).CurrentFirm);
            categoryChoiceListVM.ParentViewModel = this;
            categoryChoiceListVM.IncludeDefault = true;
            categoryChoiceListVM.IncludeAll = true;
            categoryChoiceListVM.UpdateCategoryList();
            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceListVM);
            // The selection is taken over only when the chooser reports StateChanged; a change
            // with no category picked maps to a new "All" category.
            if (categoryChoiceListVM.StateChanged)
            {
                if (categoryChoiceListVM.SelectedCategory != null)
                {
                    SelectedCategory = categoryChoiceListVM.SelectedCategory;
                }
                else
                {
                    SelectedCategory = new Category { CategoryName = StringResource.All };
                }
            }
            // SelectedCategory is raised even when nothing changed, and the chooser is disposed
            // only after its result has been read.
            OnPropertyChanged("SelectedCategory");
            categoryChoiceListVM.Dispose();
        }

        private void Create()
        {
            List<string> messages = new List<string>();
            // IsValid fills messages through the ref argument. On success the workspace closes
            // before the parent applies the filter; otherwise all messages are joined into one
            // text for the error box.
            if (_profitLossFilter.IsValid(ref messages))
            {
                CloseCommand.Execute(null);
                ((ProfitLossViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                string text = "";
                text = GlobalUtilities.CreateSingleString(messages);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_ProfitLossFilterViewModel_CannotCreate, StringResource.Error_Errors, text, StringResource.Close);
            }
        }

        public void SetDefaultValues()
        {
            // UpdateVendorList always inserts the "All" vendor at index 0, so the count check
            // passes and the placeholder is selected, filling VendorIds with every vendor returned
            // for the firm.
            UpdateVendorList();
            if (_vendors.Count > 0)
            {
                SelectedVendor = _vendors[0];
                OnPropertyChanged("VendorList");
            }
            SelectedCategory = new Category { CategoryName = StringResource.All };
        }

        private void UpdateVendorList()
        {
            if (_vendors != null)
            {
                // The old collection is cleared before the field is replaced, so a view still
                // bound to it is emptied before the VendorList notification arrives.
                _vendors.Clear();
            }

            VendorFilter vendorFilter = new VendorFilter();
            vendorFilter.FirmId = CurrentFirm.FirmId;
            vendorFilter.IncludeDefaultVendor = true;

            _vendors = new ObservableCollection<Vendor>(_repositoryManager.VendorRepository.GetVendors(vendorFilter, ref BackgroundWorker));
            // Sorting happens before the placeholder is inserted, so the "All" entry stays first
            // whatever the sort order.
            _vendors.BubbleSort();
            Vendor allVendor = new Vendor();
            allVendor.VendorName = StringResource.All;
            _vendors.Insert(0, allVendor);
            OnPropertyChanged("VendorList");
        }

        private void UpdateItemList()
        {
            if (_items != null)
            {
                _items.Clear();
            }

            // With no category selected, the cleared collection is kept, so the list holds only
            // the "All" placeholder afterwards.
            if (SelectedCategory != null)
            {
                ItemFilter itemFilter = new ItemFilter();
                itemFilter.FirmId = CurrentFirm.FirmId;
                // "All" takes the items of every category of the firm (parent id 0),
                // including the default category; otherwise the category and its child ids are
                // used.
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
                    // A specific category covers itself plus its ChildrenCategoryIds; category 7
                    // with children 8 and 9 gives the item filter ids 7, 8 and 9.
                    itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);
                    foreach (long categoryId in SelectedCategory.ChildrenCategoryIds)
                    {
                        itemFilter.CategoryIds.Add(categoryId);
                    }
                }
                // The field is assigned directly, bypassing the ItemList setter, which is why
                // ItemList is raised explicitly at the end.
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));
            }

            _items.BubbleSort();
            Item allItem = new Item();
            allItem.ItemName = StringResource.All;
            _items.Insert(0, allItem);
            // Assigning through the SelectedItem property runs its setter, so the filter's Lots
            // are rebuilt from the new list right away.
            SelectedItem = _items[0];
            OnPropertyChanged("SelectedItem");
            OnPropertyChanged("ItemList");
        }

        protected override void OnDispose()
        {
            // The repository manager received in the constructor is disposed here, so neither this
            // view model nor the caller can use it afterwards.
            _repositoryManager.Dispose();
        }
    }
}
