namespace BelraRix.StoreAssistant.Core.Helper
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using BelraRix.StoreAssistant.Core.Model;

    /// <summary>
    /// A variety distribution of a lot in readable form: the lot and one variety value per
    /// variety feature, e.g. Size M and Colour Red.
    /// </summary>
    public class VarietyDistribution
    {
        public Lot Lot { get; set; }

        public ObservableCollection<VarietyValue> VarietyValueList { get; set; }

        /// <summary>
        /// The variety's value of the feature, as the variety grids show it under that feature:
        /// VarietyValueList is in value-id order, not in the order of the features.
        /// </summary>
        public VarietyValue this[long varietyFeatureId]
        {
            get { return this.VarietyValueList.FirstOrDefault(v => v.VarietyFeatureId == varietyFeatureId); }
        }

        /// <summary>
        /// The quantity ordered of the variety, as shown in the lot details grid.
        /// </summary>
        public double QuantityOrdered { get; set; }

        /// <summary>
        /// The quantity in stock of the variety, as shown in the bill item details grid.
        /// </summary>
        public double QuantityInStock { get; set; }

        /// <summary>
        /// Gives a new, unsaved detail holding the lot's id, when a lot is set, and the ids of the
        /// variety values as its combination.
        /// </summary>
        public ItemVarietyDistributionDetail ToItemVarietyDistributionDetail()
        {
            ItemVarietyDistributionDetail itemVarietyDistributionDetail = new ItemVarietyDistributionDetail();

            if (this.Lot != null)
            {
                itemVarietyDistributionDetail.LotId = this.Lot.LotId;
            }

            itemVarietyDistributionDetail.VarietyValueCombination = this.VarietyValueList.Select(v => v.VarietyValueId).ToList();

            return itemVarietyDistributionDetail;
        }
    }
}
