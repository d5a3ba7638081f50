using System;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Filter for the variety distribution details of one lot.
    /// </summary>
    public class ItemVarietyDistributionDetailFilter : ModelBase
    {
        #region Properties

        /// <summary>
        /// Lot whose details are selected.
        /// </summary>
        public long LotId { get; set; }

        /// <summary>
        /// Null selects every detail of the lot, true only the default detail and false only the
        /// details that have a variety combination.
        /// </summary>
        public bool? IsDefault { get; set; }

        #endregion

        #region Predicate

        /// <summary>
        /// The default detail is the one whose VarietyDistribution is null, the same test as
        /// ItemVarietyDistributionDetail.IsDefault, written on the column so it runs in the query.
        /// </summary>
        public Expression<Func<ItemVarietyDistributionDetail, bool>> Predicate
        {
            get
            {
                Expression<Func<ItemVarietyDistributionDetail, bool>> predicate = PredicateBuilder.Make<ItemVarietyDistributionDetail>(d => d.LotId == LotId);

                if (IsDefault == true)
                {
                    predicate = predicate.And(d => d.VarietyDistribution == null);
                }
                else if (IsDefault == false)
                {
                    predicate = predicate.And(d => d.VarietyDistribution != null);
                }

                return predicate;
            }
        }

        #endregion
    }
}
