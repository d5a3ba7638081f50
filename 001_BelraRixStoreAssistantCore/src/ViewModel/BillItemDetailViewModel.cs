using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the bill item details dialog, opened by the bill's Add Item command. The user
    /// picks an item, one of its lots and one variety of that lot; the chosen variety is put into
    /// the caller's bill item, and the bill then adds it as if its item code had been entered.
    /// </summary>
    public class BillItemDetailViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private BillItemDetail _billItemDetail;
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        private ObservableCollection<Lot> _lots = new ObservableCollection<Lot>();
        private ObservableCollection<VarietyDistribution> _varietyDistributions = new ObservableCollection<VarietyDistribution>();
        /// <summary>
        /// The variety rows of the selected lot, in the order of VarietyDistributionList.
        /// </summary>
        private List<ItemVarietyDistributionDetail> _itemVarietyDistributionDetails = new List<ItemVarietyDistributionDetail>();
        private Item _selectedItem;
        private Lot _selectedLot;
        private VarietyDistribution _selectedVarietyDistribution;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Call SetDefaultValues after ParentViewModel is set; it loads the item list.
        /// </summary>
        public BillItemDetailViewModel(ref BillItemDetail billItemDetail, RepositoryManager repositoryManager)
        {
            if (billItemDetail == null)
            {
                throw new ArgumentNullException("billItemDetail");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _billItemDetail = billItemDetail;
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

        #endregion

        #region Properties

        public override string TitleName
        {
            get
            {
                return StringResource.BillItemDetailsTitle;
            }
        }

        /// <summary>
        /// Only a BillViewModel parent is recognised; any other parent throws.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "BillViewModel":
                        return ((BillViewModel)ParentViewModel).CurrentFirm;
                }
                throw new ArgumentNullException("CurrentFirm");
            }
        }

        /// <summary>
        /// Set once a variety has been chosen and put into the bill item; the bill reads it after
        /// the dialog closes.
        /// </summary>
        public bool IsItemAddedOrUpdated { get; private set; }

        public ObservableCollection<Item> ItemList
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Choosing an item reloads its lots and clears the variety rows.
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
                UpdateLotList();
            }
        }

        public ObservableCollection<Lot> LotList
        {
            get
            {
                return _lots;
            }
        }

        /// <summary>
        /// Choosing a lot reloads the variety rows that can be sold from it.
        /// </summary>
        public Lot SelectedLot
        {
            get
            {
                return _selectedLot;
            }
            set
            {
                _selectedLot = value;
                OnPropertyChanged("SelectedLot");
                UpdateVarietyDistributionList();
            }
        }

        public ObservableCollection<VarietyDistribution> VarietyDistributionList
        {
            get
            {
                return _varietyDistributions;
            }
        }

        public VarietyDistribution SelectedVarietyDistribution
        {
            get
            {
                return _selectedVarietyDistribution;
            }
            set
            {
                _selectedVarietyDistribution = value;
                OnPropertyChanged("SelectedVarietyDistribution");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The variety features of the selected item's category in feature name order, the order
        /// of the grid's columns; null when no item is selected or its category is missing.
        /// </summary>
        public List<VarietyFeature> GetVarietyFeatureList()
        {
            if (_selectedItem == null)
            {
                return null;
            }
            Category category = _repositoryManager.CategoryRepository.GetCategory(_selectedItem.CategoryId);
            if (category == null)
            {
                return null;
            }
            List<VarietyFeature> varietyFeatures = category.VarietyFeatures.ToList();
            varietyFeatures.BubbleSort();
            return varietyFeatures;
        }

        /// <summary>
        /// Loads the items of every category of the current firm, sorted.
        /// </summary>
        public void SetDefaultValues()
        {
            _items.Clear();
            Firm firm = _repositoryManager.FirmRepository.GetFirm(CurrentFirm.FirmId);
            if (firm != null)
            {
                List<Item> items = new List<Item>();
                foreach (Category category in firm.Categories)
                {
                    items.AddRange(category.Items);
                }
                items.BubbleSort();
                _items = new ObservableCollection<Item>(items);
            }
            OnPropertyChanged("ItemList");
        }

        /// <summary>
        /// The lots of the selected item that the ExcludeHidden option does not hide, newest
        /// first.
        /// </summary>
        private void UpdateLotList()
        {
            List<Lot> lots = new List<Lot>();
            if (_selectedItem != null)
            {
                lots = _selectedItem.Lots.Where(l => l.IsConsiderable).ToList();
                lots.BubbleSort();
            }
            _lots = new ObservableCollection<Lot>(lots);
            OnPropertyChanged("LotList");
            SelectedLot = null;
        }

        /// <summary>
        /// The rows the bill accepts: a lot's default row only when it is the lot's only row,
        /// otherwise its variety rows.
        /// </summary>
        private void UpdateVarietyDistributionList()
        {
            _itemVarietyDistributionDetails.Clear();
            _varietyDistributions = new ObservableCollection<VarietyDistribution>();
            if (_selectedLot != null)
            {
                bool isDefaultOnly = _selectedLot.ItemVarietyDistributionDetails.Count == 1;
                foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in _selectedLot.ItemVarietyDistributionDetails)
                {
                    if (itemVarietyDistributionDetail.IsDefault == isDefaultOnly)
                    {
                        _itemVarietyDistributionDetails.Add(itemVarietyDistributionDetail);
                        VarietyDistribution varietyDistribution = GlobalUtilities.ItemVarietyDistributionDetailToVarietyDistribution(itemVarietyDistributionDetail, _repositoryManager);
                        varietyDistribution.QuantityInStock = itemVarietyDistributionDetail.QuantityInStock;
                        _varietyDistributions.Add(varietyDistribution);
                    }
                }
            }
            OnPropertyChanged("VarietyDistributionList");
            SelectedVarietyDistribution = null;
        }

        /// <summary>
        /// Puts the chosen variety into the bill item and closes the dialog; without a chosen
        /// variety an error is shown and the dialog stays open.
        /// </summary>
        public void Save()
        {
            int index = _varietyDistributions.IndexOf(_selectedVarietyDistribution);
            if (_selectedVarietyDistribution == null || index < 0)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_BillItemDetailViewModel_NoVarietySelected, StringResource.Close);
                return;
            }

            ItemVarietyDistributionDetail itemVarietyDistributionDetail = _itemVarietyDistributionDetails[index];
            _billItemDetail.UpdateItemVarietyDistributionDetail(itemVarietyDistributionDetail);
            IsItemAddedOrUpdated = true;
            CloseCommand.Execute(null);
        }

        #endregion
    }
}
