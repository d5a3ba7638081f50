/*
 * Backs a dialog that edits an ItemFilter for the item list: name and short code text with search
 * options, purchase, selling and stock ranges, an item code, a category and a vendor. Most
 * properties read from and write straight into the filter object passed in, trimming text where
 * noted and raising change notifications. Choosing a category turns it into category ids plus the
 * ids of the considerable lots of their items, and choosing a vendor into at most one vendor id.
 * Firm and user come from the parent, which must be an ItemListViewModel assigned as
 * ParentViewModel before SetDefaultValues, category or vendor selection, or admin checks run.
 * Create validates the filter, closes the dialog and asks the parent to apply it.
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
    /// <summary>
    /// View model for the item filter dialog; its lifetime owns the repository manager and edits
    /// the caller's filter in place.
    /// </summary>
    public class ItemFilterViewModel : WorkspaceViewModel
    {
        #region Fields
        private RelayCommand _createCommand = null;
        private RelayCommand _selectCategoryCommand = null;

        private ObservableCollection<Vendor> _vendors = new ObservableCollection<Vendor>();

        /// <summary>
        /// The caller's filter object; category, lot and vendor id lists on it are cleared and
        /// rebuilt by the selection setters below.
        /// </summary>
        private ItemFilter _itemFilter;

        private readonly RepositoryManager _repositoryManager;

        private Category _selectedCategory = null;
        private Vendor _selectedVendor = null;

        /// <summary>
        /// Raw text of the item code box, kept separately because the filter only holds the numeric
        /// id parsed from it.
        /// </summary>
        private string _enteredItemCode = string.Empty;
        #endregion
        #region Constructor
        /// <summary>
        /// Both arguments are required and throw ArgumentNullException when null; the stored filter
        /// is the same object the caller holds.
        /// </summary>
        public ItemFilterViewModel(ref ItemFilter itemFilter, RepositoryManager repositoryManager)
        {
            if (itemFilter == null)
            {
                throw new ArgumentNullException("itemFilter");
            }

            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _itemFilter = itemFilter;
            _repositoryManager = repositoryManager;
        }
        #endregion

        #region Properties
        /// <summary>
        /// These length bounds are fixed values exposed for the view; nothing in this class checks
        /// ItemName or ItemShortCode against them.
        /// </summary>
        public Int32 MinItemNameLength
        {
            get { return 1; }
        }
        public Int32 MaxItemNameLength
        {
            get { return 64; }
        }

        public Int32 MinItemShortCodeLength
        {
            get { return 1; }
        }
        public Int32 MaxItemShortCodeLength
        {
            get { return 32; }
        }

        public String TitleName
        {
            get
            {
                return StringResource.ItemFilterTitle;
            }
        }
        
        public String ItemName
        {
            get
            {
                return _itemFilter.ItemName;
            }

            set
            {
                // The untrimmed value is compared with the stored trimmed one, so typing
                // surrounding spaces still writes and notifies; a null value throws when trimmed.
                if (value != _itemFilter.ItemName)
                {
                    _itemFilter.ItemName = value.Trim();
                    OnPropertyChanged("ItemName");
                }               
            }
        }

        public String ItemNameSearchOption
        {
            get
            {
                return _itemFilter.ItemNameSearchOption;
            }

            // The check is against the literal text All, not the localised StringResource.All, and
            // is done before trimming, so an option with surrounding spaces re-enables name
            // searching.
            set
            {
                if (value != _itemFilter.ItemNameSearchOption)
                {
                    //Can't search on the basis of item name when all option is selected
                    if (value.Equals("All"))
                    {
                        this.CanSearchOnItemName = false;
                    }
                    else
                    {
                        this.CanSearchOnItemName = true;
                    }

                    _itemFilter.ItemNameSearchOption = value.Trim();
                    OnPropertyChanged("ItemNameSearchOption");
                    OnPropertyChanged("CanSearchOnItemName");
                }
            }
        }

        /// <summary>
        /// Defaults to false and has no notification of its own; it only reaches the view through
        /// the ItemNameSearchOption setter, which raises its change.
        /// </summary>
        public Boolean CanSearchOnItemName { get; set; }

        public String ItemShortCode
        {
            get
            {
                return _itemFilter.ItemShortCode;
            }

            set
            {
                if (value != _itemFilter.ItemShortCode)
                {
                    _itemFilter.ItemShortCode = value.Trim();
                    OnPropertyChanged("ItemShortCode");
                }
            }
        }

        public String ItemShortCodeSearchOption
        {
            get
            {
                return _itemFilter.ItemShortCodeSearchOption;
            }

            set
            {
                if (value != _itemFilter.ItemShortCodeSearchOption)
                {
                    //Can't search on the basis of item short code when all option is selected
                    if (value.Equals("All"))
                    {
                        this.CanSearchOnItemShortCode = false;
                    }
                    else
                    {
                        this.CanSearchOnItemShortCode = true;
                    }

                    _itemFilter.ItemShortCodeSearchOption = value.Trim();
                    OnPropertyChanged("ItemShortCodeSearchOption");
                    OnPropertyChanged("CanSearchOnItemShortCode");
                }
            }
        }

        /// <summary>
        /// Same pattern as CanSearchOnItemName: false until a short code search option is set, and
        /// notified only through that option's setter.
        /// </summary>
        public Boolean CanSearchOnItemShortCode { get; set; }

        /// <summary>
        /// Flag setters write and notify only on a real change, so setting the current value is a
        /// no-op.
        /// </summary>
        public Boolean IsPurchasePriceRangeSpecified
        {
            get
            {
                return _itemFilter.IsPurchasePriceRangeSpecified;
            }

            set
            {
                if (this.IsPurchasePriceRangeSpecified != value)
                {
                    _itemFilter.IsPurchasePriceRangeSpecified = value;
                    OnPropertyChanged("IsPurchasePriceRangeSpecified");
                }
            }
        }

        public String ToPurchasePriceText
        {
            get
            {
                return _itemFilter.ToPurchasePriceText;
            }

            set
            {
                // The new text is compared with the numeric ToPurchasePrice turned to a string
                // rather than with the stored text, and is stored untrimmed; for example with a
                // price of 100, entering 100 skips the write.
                if (value != _itemFilter.ToPurchasePrice.ToString())
                {
                    _itemFilter.ToPurchasePriceText = value;
                    OnPropertyChanged("ToPurchasePriceText");
                }
            }
        }

        public String FromPurchasePriceText {
            get
            {
                return _itemFilter.FromPurchasePriceText;
            }

            set
            {
                if (value != _itemFilter.FromPurchasePrice.ToString())
                {
                    _itemFilter.FromPurchasePriceText = value;
                    OnPropertyChanged("FromPurchasePriceText");
                }
            }
        }
        
        /// <summary>
        /// Purchase price search is offered only to users with administrative rights; it reads
        /// CurrentUser, so the parent must already be set.
        /// </summary>
        public Boolean CanSearchOnPurchasePrice
        {
            get
            {
                if (CurrentUser.HasAdministrativeRights())
                {
                    return true;
                }

                return false;
            }
        }
        public Boolean IsItemCodeSpecified
        {
            get
            {
                return _itemFilter.IsItemCodeSpecified;
            }

            set
            {
                if (this.IsItemCodeSpecified != value)
                {
                    _itemFilter.IsItemCodeSpecified = value;
                    OnPropertyChanged("IsItemCodeSpecified");
                }
            }
        }

        public Boolean IsSellingPriceRangeSpecified
        {
            get
            {
                return _itemFilter.IsSellingPriceRangeSpecified;
            }

            set
            {
                if (this.IsSellingPriceRangeSpecified != value)
                {
                    _itemFilter.IsSellingPriceRangeSpecified = value;
                    OnPropertyChanged("IsSellingPriceRangeSpecified");
                }
            }
        }

        public String ToSellingPriceText
        {
            get
            {
                return _itemFilter.ToSellingPriceText;
            }

            set
            {
                if (value != _itemFilter.ToSellingPrice.ToString())
                {
                    _itemFilter.ToSellingPriceText = value;
                    OnPropertyChanged("ToSellingPriceText");
                }
            }
        }

        public String FromSellingPriceText
        {
            get
            {
                return _itemFilter.FromSellingPriceText;
            }

            set
            {
                if (value != _itemFilter.FromSellingPrice.ToString())
                {
                    _itemFilter.FromSellingPriceText = value;
                    OnPropertyChanged("FromSellingPriceText");
                }
            }
        }

        public Boolean IsQuantityInStockRangeSpecified
        {
            get
            {
                return _itemFilter.IsQuantityInStockRangeSpecified;
            }

            set
            {
                if (this.IsQuantityInStockRangeSpecified != value)
                {
                    _itemFilter.IsQuantityInStockRangeSpecified = value;
                    OnPropertyChanged("IsQuantityInStockRangeSpecified");
                }
            }
        }

        public String ToQuantityInStockText
        {
            get
            {
                return _itemFilter.ToQuantityInStockText;
            }

            set
            {
                if (value != _itemFilter.ToQuantityInStock.ToString())
                {
                    _itemFilter.ToQuantityInStockText = value;
                    OnPropertyChanged("ToQuantityInStockText");
                }
            }
        }

        public String FromQuantityInStockText
        {
            get
            {
                return _itemFilter.FromQuantityInStockText;
            }

            set
            {
                if (value != _itemFilter.FromQuantityInStock.ToString())
                {
                    _itemFilter.FromQuantityInStockText = value;
                    OnPropertyChanged("FromQuantityInStockText");
                }
            }
        }

        /// <summary>
        /// Each set parses the text into the filter's ItemVarietyDistributionDetailId: empty text
        /// gives 0, a number such as 123 gives 123, and text that fails to convert, such as 12a or
        /// a value too large for Int64, gives -1.
        /// </summary>
        public String EnteredItemCode
        {
            get
            {
                return _enteredItemCode;
            }

            set
            {
                _enteredItemCode = value;

                Int64 itemVarietyDistributionDetailId = 0;

                if(!_enteredItemCode.IsEmpty())
                {
                    try
                    {
                        itemVarietyDistributionDetailId = Convert.ToInt64(_enteredItemCode);
                    }
                    catch (Exception)
                    {
                        // Any conversion exception, format or overflow, is swallowed and marked
                        // with -1, which keeps it distinct from the 0 used for no code.
                        itemVarietyDistributionDetailId = -1;
                    }
                }

                // The id is written even when the text did not change, and before the change
                // notification.
                _itemFilter.ItemVarietyDistributionDetailId = itemVarietyDistributionDetailId;

                OnPropertyChanged("EnteredItemCode");
            }
        }

        /// <summary>
        /// Every assignment rebuilds both the filter's category ids and lot ids from scratch; a
        /// null category leaves both lists empty.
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
                OnPropertyChanged("SelectedCategory");

                _itemFilter.CategoryIds.Clear();
                _itemFilter.LotIds.Clear();

                if (SelectedCategory != null)
                {
                    // All is recognised by its name together with id 0, matching the All category
                    // built in ShowCategories and SetDefaultValues.
                    if (SelectedCategory.CategoryName.Equals(StringResource.All) &&
                        SelectedCategory.CategoryId == 0)
                    {
                        //Since SelectedCategory is All, add all category ids
                        CategoryFilter cf = new CategoryFilter();
                        cf.FirmId = CurrentFirm.FirmId;
                        cf.IncludeDefaultCategory = true;
                        cf.ParentCategoryId = 0;

                        IList<Category> categories = _repositoryManager.CategoryRepository.GetCategories(cf);

                        // For All the category id list is replaced by a new one holding the ids of
                        // the categories the repository returns for this firm with the default
                        // category included.
                        _itemFilter.CategoryIds = categories.Select<Category, Int64>(c => c.CategoryId).ToList<Int64>();
                    }
                    else
                    {
                        // A specific category contributes its own id followed by its
                        // ChildrenCategoryIds, so category 3 with children 5 and 7 gives 3, 5 and
                        // 7.
                        _itemFilter.CategoryIds.Add(SelectedCategory.CategoryId);

                        IList<Int64> childrenCategoryIds = SelectedCategory.ChildrenCategoryIds;

                        foreach (Int64 childCategoryId in childrenCategoryIds)
                        {
                            _itemFilter.CategoryIds.Add(childCategoryId);
                        }
                    }

                    //Add lot ids

                    foreach (Int64 categoryId in _itemFilter.CategoryIds)
                    {
                        // One repository lookup is made per category id, and ids that return no
                        // category are skipped without error.
                        Category currentCategory = _repositoryManager.CategoryRepository.GetCategory(categoryId);

                        if (currentCategory != null)
                        {
                            foreach (Item currentItem in currentCategory.Items)
                            {
                                foreach (Lot currentLot in currentItem.Lots)
                                {
                                    // Only lots flagged IsConsiderable are collected; for example
                                    // two items in a category with lots flagged true, false and
                                    // true add two lot ids.
                                    if (currentLot.IsConsiderable)
                                    {
                                        _itemFilter.LotIds.Add(currentLot.LotId);
                                    }
                                }
                            }
                        }
                    }
                }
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

        /// <summary>
        /// Every assignment first empties the filter's vendor ids, so only the current vendor is
        /// ever held.
        /// </summary>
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

                _itemFilter.VendorIds.Clear();

                if (SelectedVendor != null)
                {
                    // Both All and a null selection leave the vendor id list empty, and the early
                    // return skips the else branch only.
                    if (SelectedVendor.VendorName.Equals(StringResource.All) &&
                        SelectedVendor.VendorId == 0)
                    {
                        //Since SelectedVendor is All, no vendor id is added
                        return;
                    }
                    else
                    {
                        _itemFilter.VendorIds.Add(SelectedVendor.VendorId);
                    }
                }
            }
        }

        /// <summary>
        /// Casts the parent on every read, so an unset parent or one of another type fails here
        /// with a null reference or invalid cast.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                return ((ItemListViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((ItemListViewModel)ParentViewModel).CurrentUser;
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
        public Boolean CanEditVendor
        {
            get
            {
                return _itemFilter.CanEditVendor;
            }
        }

        public Boolean CanEditCategory
        {
            get
            {
                return _itemFilter.CanEditCategory;
            }
        }
        #endregion

        #region Private Helper Method(s)
        /// <summary>
        /// Opens the category chooser with default and All choices offered, then acts on its result
        /// once the dialog call returns.
        /// </summary>
        private void ShowCategories()
        {
            CategoryChoiceViewModel categoryChoiceViewModel = new CategoryChoiceViewModel(_repositoryManager, ((ItemListViewModel)ParentViewModel).CurrentFirm);
            categoryChoiceViewModel.ParentViewModel = this;
            categoryChoiceViewModel.IncludeDefault = true;
            categoryChoiceViewModel.IncludeAll = true;
            categoryChoiceViewModel.UpdateCategoryList();

            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceViewModel);

            // The selection changes only when the chooser reports a change; a change with no
            // chosen category falls back to a fresh All category with id 0, which triggers the
            // full category and lot rebuild.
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

            // Raised even when the chooser made no change, so the view always re-reads the
            // category after the dialog.
            OnPropertyChanged("SelectedCategory");

            // Disposed only after its selected category has been read.
            categoryChoiceViewModel.Dispose();
        }

        /// <summary>
        /// Reasons are gathered by the filter's own validation; on success the dialog is closed
        /// before the parent applies the filter, otherwise the joined reasons are shown and the
        /// dialog stays open.
        /// </summary>
        private void Create()
        {
            List<String> reasons = new List<String>();

            if (_itemFilter.IsValid(ref reasons))
            {
                //Close and filter
                this.CloseCommand.Execute(null);
                ((ItemListViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                //Show what all is wrong
                String message = "";

                message = GlobalUtilities.CreateSingleString(reasons);

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_ItemFilterViewModel_CannotCreate, StringResource.Error_Errors, message, StringResource.Close);
            }
        }

        /// <summary>
        /// Needs the parent set first, since both steps read CurrentFirm; the All category is set
        /// before vendors are loaded.
        /// </summary>
        public void SetDefaultValues()
        {
            Category allCategory = new Category();
            allCategory.CategoryName = StringResource.All;
            this.SelectedCategory = allCategory;

            this.UpdateVendorList();

            // UpdateVendorList always inserts the All entry, so this branch runs and selects All,
            // leaving the filter's vendor ids empty.
            if (_vendors.Count > 0)
            {
                this.SelectedVendor = _vendors[0];
                this.OnPropertyChanged("VendorList");
            }
        }

        /// <summary>
        /// Rebuilds the vendor list for the current firm, default vendor included, with an All
        /// entry in front.
        /// </summary>
        private void UpdateVendorList()
        {
            if (_vendors != null)
            {
                // The old collection is cleared before replacement, so a view still bound to it
                // shows an empty list until it rebinds on the VendorList notification.
                _vendors.Clear();
            }

            VendorFilter vf = new VendorFilter();
            vf.FirmId = CurrentFirm.FirmId;
            vf.IncludeDefaultVendor = true;

            // The inherited BackgroundWorker is passed to the repository by reference.
            _vendors = new ObservableCollection<Vendor>(_repositoryManager.VendorRepository.GetVendors(vf, ref BackgroundWorker));

            // Sorting runs before All is inserted, so All stays first; vendors X and Y after
            // sorting become All, X, Y.
            _vendors.BubbleSort<Vendor>();

            Vendor allVendor = new Vendor();
            allVendor.VendorName = StringResource.All;

            _vendors.Insert(0, allVendor);

            this.OnPropertyChanged("VendorList");
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Disposes the repository manager handed to the constructor, so the caller must not reuse
        /// it after this view model is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            _repositoryManager.Dispose();
        }
        #endregion
    }
}
