/*
 * Holds the bill id used as a criterion for extra charges, and lets one filter take its values
 * from another through CloneFrom.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class ExtraChargeFilter
    {
        #region Constructors
        public ExtraChargeFilter()
        {

        }
        #endregion

        #region Functions
        public void CloneFrom(ref ExtraChargeFilter srcExtraChargeFilter)
        {
            BillId = srcExtraChargeFilter.BillId;

            // The list is assigned by reference, not copied, so after cloning both filters share
            // one list and a change through either shows in the other.
            _nonEditableProperties = srcExtraChargeFilter._nonEditableProperties;
        }
        #endregion

        #region Properties
        public long BillId { get; set; }

        public Expression<Func<ExtraCharge, bool>> Predicate
        {
            get
            {
                return null;
            }
        }

        private List<string> _nonEditableProperties = new List<string>();
        #endregion
    }
}
