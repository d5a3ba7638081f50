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
    /// View model of the item variety distribution details dialog. It edits one variety row of a
    /// lot: one variety value per variety feature of the item's category, and the quantity
    /// ordered. The row is stored by the lot's view model when the lot is saved, so this dialog
    /// only checks the row and hands it back.
    /// </summary>
    public class ItemVarietyDistributionViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private ItemVarietyDistributionDetail _itemVarietyDistributionDetail;
        private ObservableCollection<VarietyFeatureValueSelection> _varietyFeatureValueSelections = new ObservableCollection<VarietyFeatureValueSelection>();
        private string _quantityOrderedText;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The row is changed only by a successful Save, so a cancelled dialog leaves it as it
        /// was. Call SetDefaultValues after ParentViewModel is set.
        /// </summary>
        public ItemVarietyDistributionViewModel(ref ItemVarietyDistributionDetail itemVarietyDistributionDetail, RepositoryManager repositoryManager)
        {
            if (itemVarietyDistributionDetail == null)
            {
                throw new ArgumentNullException("itemVarietyDistributionDetail");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _itemVarietyDistributionDetail = itemVarietyDistributionDetail;
            _repositoryManager = repositoryManager;
            _quantityOrderedText = itemVarietyDistributionDetail.QuantityOrderedText;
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
                return StringResource.ItemVarietyDistributionDetailsTitle;
            }
        }

        /// <summary>
        /// The item of the lot; only a LotViewModel parent is recognised.
        /// </summary>
        public Item CurrentItem
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "LotViewModel":
                        return ((LotViewModel)ParentViewModel).CurrentItem;
                }
                throw new ArgumentNullException("CurrentItem");
            }
        }

        /// <summary>
        /// The row's id, which is also the item code printed on its barcodes; 0 until stored.
        /// </summary>
        public long ItemCode
        {
            get
            {
                return _itemVarietyDistributionDetail.ItemVarietyDistributionDetailId;
            }
        }

        public string QuantityOrderedText
        {
            get
            {
                return _quantityOrderedText;
            }
            set
            {
                if (value == _quantityOrderedText)
                {
                    return;
                }
                _quantityOrderedText = value;
                OnPropertyChanged("QuantityOrderedText");
            }
        }

        /// <summary>
        /// The variety values can be chosen only for a variety row that nothing has been sold
        /// from; the default row has no variety values at all.
        /// </summary>
        public bool CanSelectVarietyValue
        {
            get
            {
                return !_itemVarietyDistributionDetail.IsDefault && _itemVarietyDistributionDetail.QuantitySold == 0;
            }
        }

        /// <summary>
        /// One entry per variety feature of the item's category, in feature name order, each with
        /// the feature's values and the value chosen for this row.
        /// </summary>
        public ObservableCollection<VarietyFeatureValueSelection> VarietyFeatureValueSelectionList
        {
            get
            {
                return _varietyFeatureValueSelections;
            }
        }

        /// <summary>
        /// Set by a successful Save; the lot's view model reads it after the dialog closes.
        /// </summary>
        public bool IsItemVarietyDistributionUpdated { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the feature list from the category of the lot's item. A feature whose value is
        /// not in the row's combination shows its default value.
        /// </summary>
        public void SetDefaultValues()
        {
            _varietyFeatureValueSelections.Clear();
            Category category = _repositoryManager.CategoryRepository.GetCategory(CurrentItem.CategoryId);
            if (category != null)
            {
                List<long> varietyValueIds = _itemVarietyDistributionDetail.VarietyValueCombination;
                List<VarietyFeature> varietyFeatures = category.VarietyFeatures.ToList();
                varietyFeatures.BubbleSort();
                foreach (VarietyFeature varietyFeature in varietyFeatures)
                {
                    VarietyFeatureValueSelection selection = new VarietyFeatureValueSelection();
                    selection.VarietyFeature = varietyFeature;
                    List<VarietyValue> varietyValues = varietyFeature.VarietyValues.ToList();
                    varietyValues.BubbleSort();
                    selection.VarietyValueList = new ObservableCollection<VarietyValue>(varietyValues);
                    selection.SelectedVarietyValue = varietyValues.FirstOrDefault(v => varietyValueIds.Contains(v.VarietyValueId))
                                                     ?? varietyValues.FirstOrDefault(v => v.IsDefault);
                    _varietyFeatureValueSelections.Add(selection);
                }
            }
            OnPropertyChanged("VarietyFeatureValueSelectionList");
        }

        /// <summary>
        /// Puts the chosen values and quantity into the row and validates it. An invalid row gets
        /// its old values back and the dialog stays open; a valid one closes the dialog.
        /// </summary>
        public void Save()
        {
            string oldVarietyDistribution = _itemVarietyDistributionDetail.VarietyDistribution;
            double oldQuantityOrdered = _itemVarietyDistributionDetail.QuantityOrdered;

            if (CanSelectVarietyValue)
            {
                _itemVarietyDistributionDetail.VarietyValueCombination = _varietyFeatureValueSelections
                    .Where(s => s.SelectedVarietyValue != null)
                    .Select(s => s.SelectedVarietyValue.VarietyValueId)
                    .ToList();
            }
            _itemVarietyDistributionDetail.QuantityOrderedText = _quantityOrderedText;

            List<string> errors = new List<string>();
            if (!_itemVarietyDistributionDetail.IsValid(ref errors))
            {
                _itemVarietyDistributionDetail.VarietyDistribution = oldVarietyDistribution;
                _itemVarietyDistributionDetail.QuantityOrdered = oldQuantityOrdered;
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_ItemVarietyDistributionViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            IsItemVarietyDistributionUpdated = true;
            CloseCommand.Execute(null);
        }

        #endregion
    }
}
