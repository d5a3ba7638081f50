/*
 * Gathers the vendor, category, item and purchase date range for the purchase report and turns
 * each choice into ids or lots stored in the shared PurchaseFilter. Choosing a category reloads
 * the item list, which reselects its All entry and so refills the filter's lots. Choosing a vendor
 * refills the vendor ids, querying every vendor of the firm when All is chosen. The parent view
 * model must be a PurchaseViewModel and must be set before SetDefaultValues or any category or
 * vendor choice, since the firm comes from it. Create validates the filter, closes the dialog and
 * asks the parent to apply it.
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
    /// <summary>
    /// Collects the vendor, category, item and date range for the purchase report and writes
    /// them straight into the shared filter object.
    /// </summary>
    public class PurchaseFilterViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// This is the caller's filter object itself. The setters here write into it directly, so
        /// the filter changes as the user picks, before Create is pressed.
        /// </summary>
        private PurchaseFilter _purchaseFilter;
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        private Category _selectedCategory;
        private Item _selectedItem;
        private RelayCommand _createCommand;
        private RelayCommand _selectCategoryCommand;
        /// <summary>
        /// Owned by this view model: OnDispose disposes it.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;
        private ObservableCollection<Vendor> _vendors = new ObservableCollection<Vendor>();
        private Vendor _selectedVendor;

        /// <summary>
        /// Nothing is loaded here. SetDefaultValues fills the lists once ParentViewModel is set,
        /// because both lists need the current firm.
        /// </summary>
        public PurchaseFilterViewModel(ref PurchaseFilter purchaseFilter, RepositoryManager repositoryManager)
        {
            if (purchaseFilter == null)
            {
                throw new ArgumentNullException("purchaseFilter");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _purchaseFilter = purchaseFilter;
            _repositoryManager = repositoryManager;
        }

        public override string TitleName
        {
            get
            {
                return StringResource.PurchaseFilterTitle;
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
                // Setting the category reloads ItemList at once. That reload sets SelectedItem to
                // the All entry and rebuilds the filter's lots, and the category notification is
                // raised only after all of it.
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

                // Lots are cleared first so the filter holds only the current selection; a null
                // item leaves them empty.
                _purchaseFilter.Lots.Clear();

                if (SelectedItem != null)
                {
                    // The All entry is recognised by its name and an id of 0 together, so a real
                    // item with that name but a nonzero id counts as a single item. For All, the
                    // lots of every other item in the list are gathered. For example, items with 2
                    // and 3 considerable lots give 5 lots in the filter.
                    if (SelectedItem.ItemName.Equals(StringResource.All) && SelectedItem.ItemId == 0)
                    {
                        foreach (Item item in _items)
                        {
                            if (!item.ItemName.Equals(StringResource.All))
                            {
                                foreach (Lot lot in item.Lots)
                                {
                                    // Only lots flagged IsConsiderable go into the filter, in both
                                    // branches.
                                    if (lot.IsConsiderable)
                                    {
                                        _purchaseFilter.Lots.Add(lot);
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
                                _purchaseFilter.Lots.Add(lot);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assumes the parent is always a PurchaseViewModel; any other parent makes the cast
        /// throw.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                return ((PurchaseViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                // Uses the same cast as CurrentFirm, with the same requirement on the parent.
                return ((PurchaseViewModel)ParentViewModel).CurrentUser;
            }
        }

        /// <summary>
        /// The CanEdit flags are read straight from the filter. Nothing here raises change
        /// notifications for them.
        /// </summary>
        public bool CanEditItem
        {
            get
            {
                return _purchaseFilter.CanEditItem;
            }
        }

        public bool CanEditCategory
        {
            get
            {
                return _purchaseFilter.CanEditCategory;
            }
        }

        public string ToPurchaseDateText
        {
            get
            {
                return _purchaseFilter.ToPurchaseDateText;
            }
            set
            {
                // The untrimmed input is compared with the stored trimmed text. Typing a trailing
                // space after the stored text therefore stores the same value again but still
                // raises the notification.
                if (value == _purchaseFilter.ToPurchaseDateText)
                {
                    return;
                }
                _purchaseFilter.ToPurchaseDateText = value.Trim();
                OnPropertyChanged("ToPurchaseDateText");
            }
        }

        public string FromPurchaseDateText
        {
            get
            {
                return _purchaseFilter.FromPurchaseDateText;
            }
            set
            {
                if (value == _purchaseFilter.FromPurchaseDateText)
                {
                    return;
                }
                _purchaseFilter.FromPurchaseDateText = value.Trim();
                OnPropertyChanged("FromPurchaseDateText");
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
                return _purchaseFilter.CanEditVendor;
            }
        }

        public bool CanEditToPurchaseDate
        {
            get
            {
                return _purchaseFilter.CanEditToPurchaseDate;
            }
        }

        public bool CanEditFromPurchaseDate
        {
            get
            {
                return _purchaseFilter.CanEditFromPurchaseDate;
            }
        }

        public Vendor SelectedVendor
        {
            get
            {
                return _selectedVendor;
            }
            set
            {
                _selectedVendor = value;
                OnPropertyChanged("SelectedVendor");

                // Cleared so that only the new choice remains; a null vendor leaves the list
                // empty.
                _purchaseFilter.VendorIds.Clear();

                if (SelectedVendor != null)
                {
                    // For the All vendor, every vendor of the current firm is fetched, the default
                    // vendor included. VendorIds is then replaced by a new list of their ids
                    // rather than filled in place.
                    if (SelectedVendor.VendorName.Equals(StringResource.All) && SelectedVendor.VendorId == 0)
                    {
                        VendorFilter vendorFilter = new VendorFilter
                        {
                            FirmId = CurrentFirm.FirmId,
                            IncludeDefaultVendor = true
                        };
                        IList<Vendor> vendors = _repositoryManager.VendorRepository.GetVendors(vendorFilter, ref BackgroundWorker);
                        _purchaseFilter.VendorIds = vendors.Select(c => c.VendorId).ToList<long>();
                    }
                    else
                    {
                        _purchaseFilter.VendorIds.Add(SelectedVendor.VendorId);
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
            // The chooser is built for the parent's firm and offers both the default category and
            // an All entry. Its list is loaded before the dialog is shown.
            CategoryChoiceViewModel categoryChoiceListVM = new CategoryChoiceViewModel(_repositoryManager, ((PurchaseViewModel)ParentViewModel).CurrentFirm);
            categoryChoiceListVM.ParentViewModel = this;
            categoryChoiceListVM.IncludeDefault = true;
            categoryChoiceListVM.IncludeAll = true;
            categoryChoiceListVM.UpdateCategoryList();
            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceListVM);
            // The choice is read after ShowCategoryChoiceDialog returns. A changed state with no
            // selected category becomes a new category carrying the All name, which UpdateItemList
            // treats as All only if its CategoryId is 0. With no change, the previous category
            // stays.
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
            // Raised whether or not anything changed, in addition to the setter's own notification
            // when it did.
            OnPropertyChanged("SelectedCategory");
            // The chooser is disposed once its choice has been taken.
            categoryChoiceListVM.Dispose();
        }

        private void Create()
        {
            List<string> messages = new List<string>();
            // Only validation remains: the filter already holds every choice, because the setters
            // wrote into it as the user picked.
            if (_purchaseFilter.IsValid(ref messages))
            {
                // The dialog closes before the parent applies the filter. On failure it stays
                // open, and the messages are joined into one error text.
                CloseCommand.Execute(null);
                ((PurchaseViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                string text = "";
                text = GlobalUtilities.CreateSingleString(messages);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_PurchaseFilterViewModel_CannotCreate, StringResource.Error_Errors, text, StringResource.Close);
            }
        }

        /// <summary>
        /// Call this after ParentViewModel is set. UpdateVendorList always puts the All entry at
        /// index 0, so the first vendor selected is All, which loads every vendor id of the firm.
        /// The All category then loads the items and, through SelectedItem, all considerable lots.
        /// </summary>
        public void SetDefaultValues()
        {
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
            // The old collection is emptied before being replaced by a new one. A view still
            // holding the old collection shows nothing until VendorList is raised below.
            if (_vendors != null)
            {
                _vendors.Clear();
            }

            VendorFilter vendorFilter = new VendorFilter();
            vendorFilter.FirmId = CurrentFirm.FirmId;
            vendorFilter.IncludeDefaultVendor = true;

            _vendors = new ObservableCollection<Vendor>(_repositoryManager.VendorRepository.GetVendors(vendorFilter, ref BackgroundWorker));
            // Sorting happens before the All entry is inserted, so All stays first whatever the
            // sort order.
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

            // With no category, the emptied old collection is kept, so the list ends up holding
            // only the All entry.
            if (SelectedCategory != null)
            {
                ItemFilter itemFilter = new ItemFilter();
                itemFilter.FirmId = CurrentFirm.FirmId;
                // For the All category, the item filter takes the ids of the categories the
                // repository returns for parent id 0, default category included. For any other
                // category it takes that category and its ChildrenCategoryIds.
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
                    foreach (long categoryId in SelectedCategory.ChildrenCategoryIds)
                    {
                        itemFilter.CategoryIds.Add(categoryId);
                    }
                }
                _items = new ObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));
            }

            _items.BubbleSort();
            Item allItem = new Item();
            allItem.ItemName = StringResource.All;
            _items.Insert(0, allItem);
            // Selecting the All item runs the SelectedItem setter, so every category change
            // rebuilds the filter's lots.
            SelectedItem = _items[0];
            OnPropertyChanged("SelectedItem");
            OnPropertyChanged("ItemList");
        }

        /// <summary>
        /// Disposes the repository manager passed to the constructor. After this, the view model
        /// can no longer rely on it to load vendors or items.
        /// </summary>
        protected override void OnDispose()
        {
            _repositoryManager.Dispose();
        }
    }
}
