using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Filter for the bill item details sold from a set of variety distribution details.
    /// </summary>
    public class BillItemDetailFilter : ModelBase
    {
        #region Properties

        /// <summary>
        /// Variety distribution details whose bill item details are selected. An empty list
        /// selects nothing.
        /// </summary>
        public List<long> ItemVarietyDistributionDetailIds
        {
            get { return _itemVarietyDistributionDetailIds; }
            set { _itemVarietyDistributionDetailIds = value; }
        }

        /// <summary>
        /// The repository applies Predicates[0] and then every later entry that is not null, so the
        /// first entry is always set.
        /// </summary>
        public List<Expression<Func<BillItemDetail, bool>>> Predicates
        {
            get
            {
                _predicates.Clear();
                _predicates.Add(ItemVarietyDistributionDetailPredicate);
                return _predicates;
            }
        }

        /// <summary>
        /// Contains on the id list becomes an IN list in the query.
        /// </summary>
        public Expression<Func<BillItemDetail, bool>> ItemVarietyDistributionDetailPredicate
        {
            get
            {
                return PredicateBuilder.Make<BillItemDetail>(b => _itemVarietyDistributionDetailIds.Contains(b.ItemVarietyDistributionDetailId));
            }
        }

        #endregion

        #region Private Variables

        private List<long> _itemVarietyDistributionDetailIds = new List<long>();
        private List<Expression<Func<BillItemDetail, bool>>> _predicates = new List<Expression<Func<BillItemDetail, bool>>>();

        #endregion
    }
}
