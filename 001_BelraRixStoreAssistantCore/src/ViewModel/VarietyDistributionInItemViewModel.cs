using System;
using System.Collections.ObjectModel;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the dialog that shows how an item's stock is spread over its varieties: the
    /// quantities ordered, sold and in stock of each variety, summed over the item's lots.
    /// </summary>
    public class VarietyDistributionInItemViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Item _item;
        private ObservableCollection<VarietyDistributionInItem> _varietyDistributionInItems = new ObservableCollection<VarietyDistributionInItem>();

        #endregion

        #region Constructor

        public VarietyDistributionInItemViewModel(ref Item item, RepositoryManager repositoryManager)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _item = item;
            _repositoryManager = repositoryManager;
            UpdateVarietyDistributionInItemList();
        }

        #endregion

        #region Properties

        public override string TitleName
        {
            get
            {
                return StringResource.VarietyDistributionInItemTitle;
            }
        }

        public ObservableCollection<VarietyDistributionInItem> VarietyDistributionInItemList
        {
            get
            {
                return _varietyDistributionInItems;
            }
        }

        public double TotalQuantityOrdered { get; private set; }

        public double TotalQuantityInStock { get; private set; }

        public double TotalQuantitySold { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Counts each lot the way Lot does: its default row when that is the lot's only row,
        /// otherwise its variety rows; void rows add nothing to the stock. Rows of the same
        /// variety in different lots share one entry. Lots hidden by the ExcludeHidden option are
        /// left out.
        /// </summary>
        private void UpdateVarietyDistributionInItemList()
        {
            _varietyDistributionInItems.Clear();
            foreach (Lot lot in _item.Lots)
            {
                if (!lot.IsConsiderable)
                {
                    continue;
                }
                bool isDefaultOnly = lot.ItemVarietyDistributionDetails.Count == 1;
                foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
                {
                    if (itemVarietyDistributionDetail.IsDefault != isDefaultOnly)
                    {
                        continue;
                    }

                    VarietyDistributionInItem row = new VarietyDistributionInItem();
                    row.Variety = GetVarietyText(itemVarietyDistributionDetail);
                    int index = _varietyDistributionInItems.IndexOf(row);
                    if (index < 0)
                    {
                        _varietyDistributionInItems.Add(row);
                    }
                    else
                    {
                        row = _varietyDistributionInItems[index];
                    }

                    row.QuantityOrdered += itemVarietyDistributionDetail.QuantityOrdered;
                    row.QuantitySold += itemVarietyDistributionDetail.QuantitySold;
                    if (!itemVarietyDistributionDetail.IsVoid)
                    {
                        row.QuantityInStock += itemVarietyDistributionDetail.QuantityInStock;
                    }
                }
            }

            TotalQuantityOrdered = 0;
            TotalQuantityInStock = 0;
            TotalQuantitySold = 0;
            foreach (VarietyDistributionInItem row in _varietyDistributionInItems)
            {
                TotalQuantityOrdered += row.QuantityOrdered;
                TotalQuantityInStock += row.QuantityInStock;
                TotalQuantitySold += row.QuantitySold;
            }
        }

        /// <summary>
        /// Gives text such as "Size: M, Colour: NS" (default values shown by the short
        /// not-specified text), or the not-specified text for a default row.
        /// </summary>
        private string GetVarietyText(ItemVarietyDistributionDetail itemVarietyDistributionDetail)
        {
            if (itemVarietyDistributionDetail.IsDefault)
            {
                return StringResource.NotSpecified;
            }

            string varietyText = string.Empty;
            VarietyDistribution varietyDistribution = GlobalUtilities.ItemVarietyDistributionDetailToVarietyDistribution(itemVarietyDistributionDetail, _repositoryManager);
            foreach (VarietyValue varietyValue in varietyDistribution.VarietyValueList)
            {
                if (varietyText.Length > 0)
                {
                    varietyText += GlobalUtilities.Comma + GlobalUtilities.Space.ToString();
                }
                varietyText += varietyValue.VarietyFeature.VarietyFeatureName + GlobalUtilities.Colon + GlobalUtilities.Space;
                if (varietyValue.IsDefault)
                {
                    varietyText += StringResource.NotSpecifiedShort;
                }
                else
                {
                    varietyText += varietyValue.VarietyValueName;
                }
            }
            return varietyText;
        }

        #endregion
    }
}
