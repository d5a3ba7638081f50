/*
 * Builds the expression that selects incentive rates for one financial year and one staff member
 * by matching both FYInfoId and StaffId.
 */
using System;
using System.Collections.Generic;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;
using System.Linq.Expressions;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class IncentiveRateFilter
    {
        /// <summary>
        /// Copies both ids and shares the source's marker list object rather than copying it.
        /// </summary>
        public void CloneFrom(ref IncentiveRateFilter srcIncentiveRateFilter)
        {
            FYInfoId = srcIncentiveRateFilter.FYInfoId;
            StaffId = srcIncentiveRateFilter.StaffId;
            _nonEditableProperties = srcIncentiveRateFilter._nonEditableProperties;
        }

        #region Public Properties
        public long FYInfoId { get; set; }
        public long StaffId { get; set; }
        /// <summary>
        /// ANDs both equalities, and reads this filter's ids when the expression is evaluated; an
        /// unset id of zero matches only rows whose id is zero.
        /// </summary>
        public Expression<Func<IncentiveRate, bool>> Predicate
        {
            get
            {

                Expression<Func<IncentiveRate, bool>> predicate = PredicateBuilder.Make<IncentiveRate>(i => i.FYInfoId == FYInfoId);
                predicate = predicate.And(i => i.StaffId == StaffId);
                return predicate;
            }
        }

        #endregion Public Properties

        #region Constructors
        public IncentiveRateFilter()
        {
        }
        #endregion

        private List<string> _nonEditableProperties = new List<string>();
    }
}
