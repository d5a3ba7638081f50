/*
 * Backs the lot filter dialog of a lot list. Each property reads from and writes to the LotFilter
 * passed in, so the caller's filter object holds every choice as soon as it is made.
 * SetDefaultValues loads the firm's vendors with an "All" entry in front, then picks an entry from
 * the filter's vendor ids; choosing a vendor rebuilds the filter's vendor id list. CurrentFirm and
 * CurrentUser cast ParentViewModel to LotListViewModel, so the parent must be set to one before
 * SetDefaultValues is called or a vendor is chosen. Create validates the filter; if it is valid,
 * the dialog closes and the parent applies the filter, otherwise the reasons are shown.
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
    /// View model for the lot filter of an item's lot list: the lot date range, the vendor and the
    /// purchase price, selling price and quantity ranges. Every choice is written straight into the
    /// LotFilter it was given.
    /// </summary>
    public class LotFilterViewModel : WorkspaceViewModel
    {
        #region Fields
        /// <summary>
        /// Built on the first read of CreateCommand and reused after that.
        /// </summary>
        private RelayCommand _createCommand = null;

        /// <summary>
        /// Starts empty; UpdateVendorList swaps in a new collection, so a view bound earlier learns
        /// of the swap only through the VendorList change notice.
        /// </summary>
        private ObservableCollection<Vendor> _vendors = new ObservableCollection<Vendor>();

        /// <summary>
        /// The caller's own filter object: setters write into it directly, so edits stay in it even
        /// if the dialog is closed without Create.
        /// </summary>
        private LotFilter _lotFilter;
        /// <summary>
        /// Disposed in OnDispose, so it belongs to this view model once passed in.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;

        /// <summary>
        /// Kept here because the filter stores only vendor ids, not the chosen entry.
        /// </summary>
        private Vendor _selectedVendor = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Only the reference is copied into _lotFilter and the parameter is never assigned, so the
        /// ref gives the caller nothing back.
        /// </summary>
        public LotFilterViewModel(ref LotFilter lotFilter, RepositoryManager repositoryManager)
        {
            if (lotFilter == null)
            {
                throw new ArgumentNullException("lotFilter");
            }

            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _lotFilter = lotFilter;
            _repositoryManager = repositoryManager;
        }
        #endregion

        #region Properties
        public override string TitleName
        {
            get
            {
                return StringResource.LotFilterTitle;
            }
        }

        public String FromLotDateText
        {
            get
            {
                return _lotFilter.FromLotDateText;
            }
            set
            {
                // The untrimmed value is compared but the trimmed one is stored, so "abc " differs
                // from a stored "abc" and is written again. The value must not be null, because
                // Trim is called on it.
                if (value != _lotFilter.FromLotDateText)
                {
                    _lotFilter.FromLotDateText = value.Trim();
                    OnPropertyChanged("FromLotDateText");
                }
            }
        }

        public String ToLotDateText
        {
            get
            {
                return _lotFilter.ToLotDateText;
            }
            set
            {
                if (value != _lotFilter.ToLotDateText)
                {
                    _lotFilter.ToLotDateText = value.Trim();
                    OnPropertyChanged("ToLotDateText");
                }
            }
        }

        /// <summary>
        /// Read-only here; the filter decides this, and SetDefaultValues raises the change notices
        /// for both edit flags.
        /// </summary>
        public Boolean CanEditFromLotDate
        {
            get
            {
                return _lotFilter.CanEditFromLotDate;
            }
        }

        public Boolean CanEditToLotDate
        {
            get
            {
                return _lotFilter.CanEditToLotDate;
            }
        }

        public Boolean IsPurchasePriceRangeSpecified
        {
            get
            {
                return _lotFilter.IsPurchasePriceRangeSpecified;
            }
            set
            {
                // Only the flag is written; the From/To texts are not touched by this setter.
                if (this.IsPurchasePriceRangeSpecified != value)
                {
                    _lotFilter.IsPurchasePriceRangeSpecified = value;
                    OnPropertyChanged("IsPurchasePriceRangeSpecified");
                }
            }
        }

        public String FromPurchasePriceText
        {
            get
            {
                return _lotFilter.FromPurchasePriceText;
            }
            set
            {
                // The new text is compared with FromPurchasePrice.ToString(), not with the stored
                // text. Text matching that string is skipped even when the stored text differs,
                // and any other spelling of the same number is written.
                if (value != _lotFilter.FromPurchasePrice.ToString())
                {
                    _lotFilter.FromPurchasePriceText = value;
                    OnPropertyChanged("FromPurchasePriceText");
                }
            }
        }

        public String ToPurchasePriceText
        {
            get
            {
                return _lotFilter.ToPurchasePriceText;
            }
            set
            {
                if (value != _lotFilter.ToPurchasePrice.ToString())
                {
                    _lotFilter.ToPurchasePriceText = value;
                    OnPropertyChanged("ToPurchasePriceText");
                }
            }
        }

        public Boolean IsSellingPriceRangeSpecified
        {
            get
            {
                return _lotFilter.IsSellingPriceRangeSpecified;
            }
            set
            {
                if (this.IsSellingPriceRangeSpecified != value)
                {
                    _lotFilter.IsSellingPriceRangeSpecified = value;
                    OnPropertyChanged("IsSellingPriceRangeSpecified");
                }
            }
        }

        public String FromSellingPriceText
        {
            get
            {
                return _lotFilter.FromSellingPriceText;
            }
            set
            {
                // Same check as the purchase price: the text is compared with the parsed
                // FromSellingPrice's string form.
                if (value != _lotFilter.FromSellingPrice.ToString())
                {
                    _lotFilter.FromSellingPriceText = value;
                    OnPropertyChanged("FromSellingPriceText");
                }
            }
        }

        public String ToSellingPriceText
        {
            get
            {
                return _lotFilter.ToSellingPriceText;
            }
            set
            {
                if (value != _lotFilter.ToSellingPrice.ToString())
                {
                    _lotFilter.ToSellingPriceText = value;
                    OnPropertyChanged("ToSellingPriceText");
                }
            }
        }

        public Boolean IsQuantityRangeSpecified
        {
            get
            {
                return _lotFilter.IsQuantityRangeSpecified;
            }
            set
            {
                if (this.IsQuantityRangeSpecified != value)
                {
                    _lotFilter.IsQuantityRangeSpecified = value;
                    OnPropertyChanged("IsQuantityRangeSpecified");
                }
            }
        }

        public String FromQuantityText
        {
            get
            {
                return _lotFilter.FromQuantityText;
            }
            set
            {
                // Compared with the parsed FromQuantity's string form, not with FromQuantityText.
                if (value != _lotFilter.FromQuantity.ToString())
                {
                    _lotFilter.FromQuantityText = value;
                    OnPropertyChanged("FromQuantityText");
                }
            }
        }

        public String ToQuantityText
        {
            get
            {
                return _lotFilter.ToQuantityText;
            }
            set
            {
                if (value != _lotFilter.ToQuantity.ToString())
                {
                    _lotFilter.ToQuantityText = value;
                    OnPropertyChanged("ToQuantityText");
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
                // Replacing the list changes neither SelectedVendor nor the filter's vendor ids.
                _vendors = value;
                OnPropertyChanged("VendorList");
            }
        }

        /// <summary>
        /// Setting a vendor gives the filter a new vendor id list; "All" (name plus id 0) becomes
        /// every vendor of the current firm, including the default vendor. A new list is made
        /// rather than clearing the old one, because a caller may have handed the filter a list
        /// it still uses (PurchaseViewModel passes its own purchase filter's vendor ids).
        /// </summary>
        public Vendor SelectedVendor
        {
            get
            {
                return _selectedVendor;
            }
            set
            {
                // There is no equality check, so setting the same vendor again still raises the
                // notice and rebuilds the id list.
                _selectedVendor = value;
                OnPropertyChanged("SelectedVendor");

                // When the vendor is null this stays empty, and the filter gets an empty id list.
                List<long> vendorIds = new List<long>();

                if (SelectedVendor != null)
                {
                    // Both the name and id 0 must match, so a stored vendor that happens to share
                    // the All text but has a non-zero id counts as a single vendor.
                    if (SelectedVendor.VendorName.Equals(StringResource.All) &&
                        SelectedVendor.VendorId == 0)
                    {
                        //Since SelectedVendor is All, add all vendor ids
                        VendorFilter vf = new VendorFilter();
                        vf.FirmId = CurrentFirm.FirmId;
                        vf.IncludeDefaultVendor = true;

                        // The repository is queried again instead of reading _vendors, so the ids
                        // include the default vendor and leave out the All entry.
                        IList<Vendor> vendors = _repositoryManager.VendorRepository.GetVendors(vf, ref BackgroundWorker);
                        vendorIds = vendors.Select(c => c.VendorId).ToList();
                    }
                    else
                    {
                        vendorIds.Add(SelectedVendor.VendorId);
                    }
                }

                // Assigned in every branch, including a null vendor.
                _lotFilter.VendorIds = vendorIds;
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Throws an InvalidCastException if the parent is another type, and a
                // NullReferenceException if no parent is set.
                return ((LotListViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((LotListViewModel)ParentViewModel).CurrentUser;
            }
        }
        #endregion

        #region Command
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

        #region Private Helper Method(s)
        private void Create()
        {
            List<String> reasons = new List<String>();

            // IsValid may add several messages to reasons, one for each failed check.
            if (_lotFilter.IsValid(ref reasons))
            {
                //Close and filter
                this.CloseCommand.Execute(null);
                ((LotListViewModel)ParentViewModel).ApplyFilter();
            }
            else
            {
                //Show what all is wrong
                String message = GlobalUtilities.CreateSingleString(reasons);

                // The reasons are joined into one string and shown as the error details; the
                // dialog stays open so they can be corrected.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_LotFilterViewModel_CannotCreate, StringResource.Error_Errors, message, StringResource.Close);
            }
        }

        /// <summary>
        /// Loads the vendors and selects the one the filter already names, when it names exactly
        /// one; otherwise "All". Call this once the parent is set, because CurrentFirm is read
        /// through it.
        /// </summary>
        public void SetDefaultValues()
        {
            this.UpdateVendorList();

            // Index 0 is always the All entry that UpdateVendorList inserts, so All is the
            // fallback. VendorIds must not be null.
            Vendor vendor = _vendors[0];
            // Only one id picks a specific vendor. Zero ids, or several ids such as the full list
            // All produced, keep All.
            if (_lotFilter.VendorIds.Count == 1)
            {
                foreach (Vendor currentVendor in _vendors)
                {
                    // There is no break, so if ids repeat in _vendors the last match wins.
                    if (currentVendor.VendorId == _lotFilter.VendorIds[0])
                    {
                        vendor = currentVendor;
                    }
                }
            }
            // Going through the property rewrites the filter's ids. For example, ids {7} with
            // vendor 7 listed stay {7}, but if vendor 7 is not listed, All is chosen and the ids
            // become every vendor id of the firm.
            this.SelectedVendor = vendor;

            // The filter may have been filled before the dialog opened, so the view is told to
            // read these four values again.
            OnPropertyChanged("FromLotDateText");
            OnPropertyChanged("ToLotDateText");
            OnPropertyChanged("CanEditFromLotDate");
            OnPropertyChanged("CanEditToLotDate");
        }

        private void UpdateVendorList()
        {
            // The old collection is emptied before it is replaced, so a view still bound to it
            // shows no vendors.
            if (_vendors != null)
            {
                _vendors.Clear();
            }

            VendorFilter vf = new VendorFilter();
            vf.FirmId = CurrentFirm.FirmId;
            vf.IncludeDefaultVendor = true;

            _vendors = new ObservableCollection<Vendor>(_repositoryManager.VendorRepository.GetVendors(vf, ref BackgroundWorker));

            // Sorting happens before All is inserted, so All stays first whatever order the sort
            // gives.
            _vendors.BubbleSort();

            // Only the name is set; SelectedVendor recognises this entry by that name together
            // with id 0.
            Vendor allVendor = new Vendor();
            allVendor.VendorName = StringResource.All;

            _vendors.Insert(0, allVendor);

            this.OnPropertyChanged("VendorList");
        }
        #endregion

        #region IDisposable Members
        protected override void OnDispose()
        {
            // Disposes the RepositoryManager given to the constructor, so the caller must not use
            // it after this view model is disposed.
            _repositoryManager.Dispose();
        }
        #endregion
    }
}
