using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the lot details dialog. It adds a new lot of an item or updates an existing
    /// one, together with the lot's variety distribution: the default row, which always holds the
    /// lot's whole quantity, and one row per variety when the item's category has variety
    /// features. The rows are edited in memory and stored when the lot is saved.
    /// </summary>
    public class LotViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Lot _lot;
        private ObservableCollection<Vendor> _vendors = new ObservableCollection<Vendor>();
        /// <summary>
        /// Every row of the lot's variety distribution, as edited so far.
        /// </summary>
        private List<ItemVarietyDistributionDetail> _itemVarietyDistributionDetails = new List<ItemVarietyDistributionDetail>();
        /// <summary>
        /// The rows shown, in the order of VarietyDistributionList.
        /// </summary>
        private List<ItemVarietyDistributionDetail> _shownItemVarietyDistributionDetails = new List<ItemVarietyDistributionDetail>();
        private ObservableCollection<VarietyDistribution> _varietyDistributions = new ObservableCollection<VarietyDistribution>();
        private bool _canDistributeVarieties;
        private RelayCommand _saveCommand;
        private RelayCommand _newItemVarietyDistributionCommand;
        private RelayCommand _editItemVarietyDistributionCommand;
        private RelayCommand _advanceLotDetailsCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's lot itself; a new lot comes with its item and financial
        /// year already set. Call SetDefaultValues after ParentViewModel is set.
        /// </summary>
        public LotViewModel(ref Lot lot, RepositoryManager repositoryManager)
        {
            if (lot == null)
            {
                throw new ArgumentNullException("lot");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _lot = lot;
            _repositoryManager = repositoryManager;
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => this.Save());
                }
                return _saveCommand;
            }
        }

        public ICommand NewItemVarietyDistributionCommand
        {
            get
            {
                if (_newItemVarietyDistributionCommand == null)
                {
                    _newItemVarietyDistributionCommand = new RelayCommand(param => this.NewItemVarietyDistribution(),
                                                                          param => this.CanDistributeVarieties);
                }
                return _newItemVarietyDistributionCommand;
            }
        }

        /// <summary>
        /// Takes the grid's selected items; exactly one has to be selected.
        /// </summary>
        public ICommand EditItemVarietyDistributionCommand
        {
            get
            {
                if (_editItemVarietyDistributionCommand == null)
                {
                    _editItemVarietyDistributionCommand = new RelayCommand(param => this.EditItemVarietyDistribution((IList)param));
                }
                return _editItemVarietyDistributionCommand;
            }
        }

        public ICommand AdvanceLotDetailsCommand
        {
            get
            {
                if (_advanceLotDetailsCommand == null)
                {
                    _advanceLotDetailsCommand = new RelayCommand(param => this.ShowAdvanceLotDetails());
                }
                return _advanceLotDetailsCommand;
            }
        }

        #endregion

        #region Common Properties

        public override string TitleName
        {
            get
            {
                return StringResource.LotDetailsTitle;
            }
        }

        /// <summary>
        /// True until the lot is stored: a stored lot has an id.
        /// </summary>
        public bool IsNewLot
        {
            get
            {
                return _lot.LotId == 0;
            }
        }

        /// <summary>
        /// Only a LotListViewModel parent is recognised; any other parent throws.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "LotListViewModel":
                        return ((LotListViewModel)ParentViewModel).CurrentFirm;
                }
                throw new ArgumentNullException("CurrentFirm");
            }
        }

        /// <summary>
        /// The lot's own item, so it is known whichever screen opened the lot list.
        /// </summary>
        public Item CurrentItem
        {
            get
            {
                return _lot.Item;
            }
        }

        #endregion

        #region Lot Properties

        /// <summary>
        /// The current firm's vendors, the default vendor included, as loaded by SetDefaultValues.
        /// </summary>
        public ObservableCollection<Vendor> VendorList
        {
            get
            {
                return _vendors;
            }
        }

        /// <summary>
        /// The entry of VendorList that is the lot's vendor; null while none is chosen.
        /// </summary>
        public Vendor SelectedVendor
        {
            get
            {
                return _vendors.FirstOrDefault(v => v.VendorId == _lot.VendorId);
            }
            set
            {
                if (value == null || value.VendorId == _lot.VendorId)
                {
                    return;
                }
                _lot.Vendor = value;
                OnPropertyChanged("SelectedVendor");
            }
        }

        public DateTime LotDate
        {
            get
            {
                return _lot.LotDate;
            }
            set
            {
                if (value == _lot.LotDate)
                {
                    return;
                }
                _lot.LotDate = value;
                OnPropertyChanged("LotDate");
            }
        }

        /// <summary>
        /// The quantity ordered as typed; text that is not a number is kept and reported by
        /// validation. The window calls HandleQuaniityEnteredEvent once it is entered.
        /// </summary>
        public string QuantityOrderedText
        {
            get
            {
                return _lot.QuantityOrderedText;
            }
            set
            {
                if (value == _lot.QuantityOrderedText)
                {
                    return;
                }
                _lot.QuantityOrderedText = value;
                OnPropertyChanged("QuantityOrderedText");
            }
        }

        public string PurchasePriceText
        {
            get
            {
                return _lot.PurchasePriceText;
            }
            set
            {
                if (value == _lot.PurchasePriceText)
                {
                    return;
                }
                _lot.PurchasePriceText = value;
                OnPropertyChanged("PurchasePriceText");
            }
        }

        public string SellingPriceText
        {
            get
            {
                return _lot.SellingPriceText;
            }
            set
            {
                if (value == _lot.SellingPriceText)
                {
                    return;
                }
                _lot.SellingPriceText = value;
                OnPropertyChanged("SellingPriceText");
            }
        }

        /// <summary>
        /// A special lot pays its own incentive, flat or gross, instead of the staff's rate.
        /// </summary>
        public bool IsSpecial
        {
            get
            {
                return _lot.IsSpecial;
            }
            set
            {
                if (value == _lot.IsSpecial)
                {
                    return;
                }
                _lot.IsSpecial = value;
                OnPropertyChanged("IsSpecial");
            }
        }

        public bool IsFlatIncentive
        {
            get
            {
                return _lot.IsFlatIncentive;
            }
            set
            {
                if (value == _lot.IsFlatIncentive)
                {
                    return;
                }
                _lot.IsFlatIncentive = value;
                OnPropertyChanged("IsFlatIncentive");
            }
        }

        public bool IsGrossIncentive
        {
            get
            {
                return _lot.IsGrossIncentive;
            }
            set
            {
                if (value == _lot.IsGrossIncentive)
                {
                    return;
                }
                _lot.IsGrossIncentive = value;
                OnPropertyChanged("IsGrossIncentive");
            }
        }

        public string FlatIncentiveAmountText
        {
            get
            {
                return _lot.FlatIncentiveAmountText;
            }
            set
            {
                if (value == _lot.FlatIncentiveAmountText)
                {
                    return;
                }
                _lot.FlatIncentiveAmountText = value;
                OnPropertyChanged("FlatIncentiveAmountText");
            }
        }

        public string GrossIncentiveRateText
        {
            get
            {
                return _lot.GrossIncentiveRateText;
            }
            set
            {
                if (value == _lot.GrossIncentiveRateText)
                {
                    return;
                }
                _lot.GrossIncentiveRateText = value;
                OnPropertyChanged("GrossIncentiveRateText");
            }
        }

        public string Notes
        {
            get
            {
                return _lot.Notes;
            }
            set
            {
                if (value == _lot.Notes)
                {
                    return;
                }
                _lot.Notes = value;
                OnPropertyChanged("Notes");
            }
        }

        /// <summary>
        /// Shown by the advance lot details dialog, which shares this view model; it is stored
        /// with the lot.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return _lot.IsHidden;
            }
            set
            {
                if (value == _lot.IsHidden)
                {
                    return;
                }
                _lot.IsHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// Null until the lot is stored; the timestamps of an unsaved lot are not shown.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get
            {
                if (IsNewLot)
                {
                    return null;
                }
                return _lot.CreationDateTime;
            }
        }

        public DateTime? EditionDateTime
        {
            get
            {
                if (IsNewLot)
                {
                    return null;
                }
                return _lot.EditionDateTime;
            }
        }

        #endregion

        #region Variety Distribution Properties

        /// <summary>
        /// True when the item's category has a variety feature other than the default one, so the
        /// lot's quantity can be split over varieties. Worked out by SetDefaultValues.
        /// </summary>
        public bool CanDistributeVarieties
        {
            get
            {
                return _canDistributeVarieties;
            }
        }

        /// <summary>
        /// The rows shown in the grid: the default row when it is the lot's only row, otherwise
        /// the variety rows. Each one's variety values are in value-id order; the grid takes each
        /// feature's value by the feature's id.
        /// </summary>
        public ObservableCollection<VarietyDistribution> VarietyDistributionList
        {
            get
            {
                return _varietyDistributions;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The variety features of the item's category in feature name order; null when the
        /// category is missing.
        /// </summary>
        public List<VarietyFeature> GetVarietyFeatureList()
        {
            Category category = _repositoryManager.CategoryRepository.GetCategory(CurrentItem.CategoryId);
            if (category == null)
            {
                return null;
            }
            List<VarietyFeature> varietyFeatures = category.VarietyFeatures.ToList();
            varietyFeatures.BubbleSort();
            return varietyFeatures;
        }

        /// <summary>
        /// Loads the vendors and the lot's variety rows. A new lot gets its default row and, when
        /// the category has variety features, a row for the combination of each feature's default
        /// value; both take the lot's quantity.
        /// </summary>
        public void SetDefaultValues()
        {
            VendorFilter vendorFilter = new VendorFilter();
            vendorFilter.FirmId = CurrentFirm.FirmId;
            vendorFilter.IncludeDefaultVendor = true;
            AdvBackgroundWorker backgroundWorker = null;
            _vendors = new ObservableCollection<Vendor>(_repositoryManager.VendorRepository.GetVendors(vendorFilter, ref backgroundWorker));
            _vendors.BubbleSort();
            OnPropertyChanged("VendorList");
            OnPropertyChanged("SelectedVendor");

            List<VarietyFeature> varietyFeatures = GetVarietyFeatureList();
            _canDistributeVarieties = varietyFeatures != null
                                      && varietyFeatures.Any(f => f.VarietyFeatureName != StringResource.DefaultVarietyFeature);
            OnPropertyChanged("CanDistributeVarieties");

            _itemVarietyDistributionDetails.Clear();
            if (IsNewLot)
            {
                ItemVarietyDistributionDetail defaultRow = new ItemVarietyDistributionDetail();
                defaultRow.IsVoid = false;
                defaultRow.QuantityOrdered = _lot.QuantityOrdered;
                _itemVarietyDistributionDetails.Add(defaultRow);

                List<long> defaultCombination = GetDefaultVarietyValueCombination(varietyFeatures);
                if (defaultCombination.Count > 0)
                {
                    ItemVarietyDistributionDetail varietyRow = new ItemVarietyDistributionDetail();
                    varietyRow.IsVoid = false;
                    varietyRow.VarietyValueCombination = defaultCombination;
                    varietyRow.QuantityOrdered = _lot.QuantityOrdered;
                    _itemVarietyDistributionDetails.Add(varietyRow);
                }
            }
            else
            {
                ItemVarietyDistributionDetailFilter filter = new ItemVarietyDistributionDetailFilter();
                filter.LotId = _lot.LotId;
                IList<ItemVarietyDistributionDetail> rows = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetails(filter);
                if (rows != null)
                {
                    _itemVarietyDistributionDetails.AddRange(rows);
                }
            }
            UpdateVarietyDistributionList();
        }

        /// <summary>
        /// Called by the window when a quantity has been entered. The default row takes the lot's
        /// quantity, and so does the variety row when there is only one; several variety rows keep
        /// their own quantities, which have to add up to the lot's when it is saved.
        /// </summary>
        public void HandleQuaniityEnteredEvent()
        {
            if (_lot.QuantityOrdered == GlobalUtilities.InvalidNumber)
            {
                return;
            }
            int varietyRowCount = _itemVarietyDistributionDetails.Count(r => !r.IsDefault);
            foreach (ItemVarietyDistributionDetail row in _itemVarietyDistributionDetails)
            {
                if (row.IsDefault || varietyRowCount == 1)
                {
                    row.QuantityOrdered = _lot.QuantityOrdered;
                }
            }
            UpdateVarietyDistributionList();
        }

        /// <summary>
        /// Validates the lot and the split of its quantity, adds or updates the lot, then stores
        /// its variety rows. The dialog closes only when all of it was stored; validation errors
        /// are shown here and the repositories report their own failures.
        /// </summary>
        public void Save()
        {
            HandleQuaniityEnteredEvent();

            List<string> errors = new List<string>();
            _lot.IsValid(ref errors);
            List<ItemVarietyDistributionDetail> varietyRows = _itemVarietyDistributionDetails.Where(r => !r.IsDefault).ToList();
            if (varietyRows.Count > 1 && _lot.QuantityOrdered != GlobalUtilities.InvalidNumber
                && Math.Round(varietyRows.Sum(r => r.QuantityOrdered), 2) != Math.Round(_lot.QuantityOrdered, 2))
            {
                errors.Add(StringResource.Error_Lot_VarietyQuantitiesDoNotMatch);
            }
            if (errors.Count > 0)
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_LotViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewLot)
            {
                isSaved = _repositoryManager.LotRepository.AddLot(ref _lot);
            }
            else
            {
                isSaved = _repositoryManager.LotRepository.UpdateLot(_lot);
            }
            if (!isSaved)
            {
                return;
            }

            foreach (ItemVarietyDistributionDetail row in _itemVarietyDistributionDetails)
            {
                ItemVarietyDistributionDetail rowToSave = row;
                if (rowToSave.ItemVarietyDistributionDetailId == 0)
                {
                    rowToSave.LotId = _lot.LotId;
                    isSaved = _repositoryManager.ItemVarietyDistributionDetailRepository.AddItemVarietyDistributionDetail(ref rowToSave) && isSaved;
                }
                else
                {
                    isSaved = _repositoryManager.ItemVarietyDistributionDetailRepository.UpdateItemVarietyDistributionDetail(rowToSave) && isSaved;
                }
            }

            // The lot list heard of the lot before its rows were stored; the stored lot is told
            // again, so the list counts the rows' stock.
            if (isSaved)
            {
                isSaved = _repositoryManager.LotRepository.UpdateLot(_repositoryManager.LotRepository.GetLot(_lot.LotId));
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Opens the variety dialog for a new row holding each feature's default value; the row
        /// joins the lot only if the dialog accepted it.
        /// </summary>
        public void NewItemVarietyDistribution()
        {
            ItemVarietyDistributionDetail newRow = new ItemVarietyDistributionDetail();
            newRow.LotId = _lot.LotId;
            newRow.IsVoid = false;
            newRow.VarietyValueCombination = GetDefaultVarietyValueCombination(GetVarietyFeatureList());

            ItemVarietyDistributionViewModel itemVarietyDistributionViewModel = new ItemVarietyDistributionViewModel(ref newRow, _repositoryManager);
            itemVarietyDistributionViewModel.ParentViewModel = this;
            itemVarietyDistributionViewModel.SetDefaultValues();
            NavigationActions.ShowItemVarietyDistributionDetailsDialog(itemVarietyDistributionViewModel);

            if (itemVarietyDistributionViewModel.IsItemVarietyDistributionUpdated)
            {
                _itemVarietyDistributionDetails.Add(newRow);
                UpdateVarietyDistributionList();
            }
            itemVarietyDistributionViewModel.Dispose();
        }

        /// <summary>
        /// Opens the variety dialog for the one selected row of the grid.
        /// </summary>
        public void EditItemVarietyDistribution(IList obj)
        {
            if (obj == null || obj.Count != 1)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_SelectOneVariety, StringResource.Close);
                return;
            }
            int index = _varietyDistributions.IndexOf(obj[0] as VarietyDistribution);
            if (index < 0)
            {
                return;
            }

            ItemVarietyDistributionDetail row = _shownItemVarietyDistributionDetails[index];
            ItemVarietyDistributionViewModel itemVarietyDistributionViewModel = new ItemVarietyDistributionViewModel(ref row, _repositoryManager);
            itemVarietyDistributionViewModel.ParentViewModel = this;
            itemVarietyDistributionViewModel.SetDefaultValues();
            NavigationActions.ShowItemVarietyDistributionDetailsDialog(itemVarietyDistributionViewModel);

            if (itemVarietyDistributionViewModel.IsItemVarietyDistributionUpdated)
            {
                UpdateVarietyDistributionList();
            }
            itemVarietyDistributionViewModel.Dispose();
        }

        /// <summary>
        /// The advance lot details dialog shares this view model and shows IsHidden.
        /// </summary>
        public void ShowAdvanceLotDetails()
        {
            NavigationActions.ShowAdvanceLotDetailsDialog(this);
        }

        /// <summary>
        /// A new lot that was not saved is taken off the year and the item it was given, so their
        /// lots hold only stored ones.
        /// </summary>
        protected override void OnDispose()
        {
            if (IsNewLot)
            {
                _lot.FYInfo = null;
                _lot.Item = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The first default value of each feature, in the features' order.
        /// </summary>
        private static List<long> GetDefaultVarietyValueCombination(List<VarietyFeature> varietyFeatures)
        {
            List<long> combination = new List<long>();
            if (varietyFeatures != null)
            {
                foreach (VarietyFeature varietyFeature in varietyFeatures)
                {
                    VarietyValue defaultVarietyValue = varietyFeature.VarietyValues.FirstOrDefault(v => v.IsDefault);
                    if (defaultVarietyValue != null)
                    {
                        combination.Add(defaultVarietyValue.VarietyValueId);
                    }
                }
            }
            return combination;
        }

        /// <summary>
        /// Rebuilds the shown rows in place, so a grid bound to the list follows the changes.
        /// </summary>
        private void UpdateVarietyDistributionList()
        {
            _shownItemVarietyDistributionDetails.Clear();
            _varietyDistributions.Clear();
            bool isDefaultOnly = _itemVarietyDistributionDetails.Count == 1;
            foreach (ItemVarietyDistributionDetail row in _itemVarietyDistributionDetails)
            {
                if (row.IsDefault == isDefaultOnly)
                {
                    _shownItemVarietyDistributionDetails.Add(row);
                    VarietyDistribution varietyDistribution = GlobalUtilities.ItemVarietyDistributionDetailToVarietyDistribution(row, _repositoryManager);
                    varietyDistribution.QuantityOrdered = row.QuantityOrdered;
                    _varietyDistributions.Add(varietyDistribution);
                }
            }
            OnPropertyChanged("VarietyDistributionList");
        }

        #endregion
    }
}
