/*
 * Holds the selection used to filter month-wise incentives: lots, staff ids and financial-year
 * info, plus per-field edit locks. The CanEdit flags are stored inversely, as property names in a
 * list of locked names. CloneFrom copies all of this state from another filter. Validation follows
 * the ModelBase pattern of checking each name listed in ValidatedProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class MonthWiseIncentiveFilter : ModelBase
    {
        public void CloneFrom(ref MonthWiseIncentiveFilter srcMonthWiseIncentiveFilter)
        {
            // Lots, FYInfo and the lock list are assigned by reference, so the clone and the
            // source share those lists and a later change to one shows in the other. Only StaffIds
            // goes through ItemWiseCopy.
            this.Lots = srcMonthWiseIncentiveFilter.Lots;
            this.StaffIds = srcMonthWiseIncentiveFilter.StaffIds.ItemWiseCopy<long>();
            this.FYInfo = srcMonthWiseIncentiveFilter.FYInfo;
            this._nonEditableProperties = srcMonthWiseIncentiveFilter._nonEditableProperties;
        }
        #region Model properties
        private List<Lot>_lots=new List<Lot>();
        private List<Expression<Func<MonthWiseIncentive, bool>>> _predicates = new List<Expression<Func<MonthWiseIncentive, bool>>>();
        public FYInfo FYInfo { get; set; }
        /// <summary>
        /// Names of properties locked against editing. The setters below check before adding, so
        /// each name appears at most once.
        /// </summary>
        private List<string> _nonEditableProperties = new List<string>();
        private List<long> _staffIds = new List<long>();
        #endregion
        #region Public properties
        public List<Lot> Lots
        {
            get
            {
                return this._lots;
            }
            set
            {
                this._lots = value;
            }
        }
        /// <summary>
        /// Reads true unless "ItemIds" is locked. Setting false adds the name only if it is absent,
        /// and setting true removes every occurrence, so false, false, true leaves the item
        /// editable again.
        /// </summary>
        public bool CanEditItem
        {
            get
            {
                return !_nonEditableProperties.Contains("ItemIds");
            }
            set
            {
                string propetyName = "ItemIds";
                if (!value)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;
                    _nonEditableProperties.Add(propetyName);
                }
                else
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));

            }
        }
        /// <summary>
        /// Same lock scheme as CanEditItem, keyed on "CategoryIds".
        /// </summary>
        public bool CanEditCategory
        {
            get
            {
                return !_nonEditableProperties.Contains("CategoryIds");
            }
            set
            {
                string propetyName = "CategoryIds";
                if (!value)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;
                    _nonEditableProperties.Add(propetyName);
                }
                else
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));

            }
        }
        public List<long> StaffIds
        {
            get
            {
                return _staffIds;
            }
            set
            {
                _staffIds = value;
            }
        }

        /// <summary>
        /// Same lock scheme, keyed on "StaffIds", the name of the list property above.
        /// </summary>
        public bool CanEditStaff
        {
            get
            {
                return !_nonEditableProperties.Contains("StaffIds");
            }
            set
            {
                string propetyName = "StaffIds";
                if (!value)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;
                    _nonEditableProperties.Add(propetyName);
                }
                else
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));

            }
        }
        #endregion
        #region Validation
        static readonly string[] ValidatedProperties = 
        {
           
        };

        /// <summary>
        /// Returns null straight away for a name outside ValidatedProperties; for a listed name the
        /// error stays null.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = null;
            if (System.Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            return error;
        }
        /// <summary>
        /// errors must not be null, since it is cleared first. Each property's non-null message is
        /// collected, and the result is true only when none was added. With the empty
        /// ValidatedProperties array the loop does not run and the result is true.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string errorMessage = null;
            foreach (string propertyName in ValidatedProperties)
            {
                errorMessage = GetValidationError(propertyName);
                if (errorMessage != null)
                    errors.Add(errorMessage);
            }
            if (errors.Count != 0)
                return false;
            return true;
        }
        #endregion
        public void SetDefaultValues()
        {

        }

        
    }
}
