/*
 * Holds the lot, staff and financial-year criteria for month-wise sales, plus flags for which of
 * them may be edited, and builds no predicate itself. Its list of validated properties is empty,
 * so IsValid succeeds after clearing the caller's error list. CloneFrom takes the criteria from
 * another instance, sharing some lists and copying others.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;
using System.Linq.Expressions;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class MonthWiseSalesFilter : ModelBase
    {
        /// <summary>
        /// Lots and FYInfo are assigned from the source, so the Lots list is shared by reference,
        /// and StaffIds gets the list ItemWiseCopy returns. The marker list object is shared too,
        /// so changing a CanEdit flag on either instance changes both.
        /// </summary>
        public void CloneFrom(ref MonthWiseSalesFilter srcMonthWiseSalesFilter)
        {
            Lots = srcMonthWiseSalesFilter.Lots;
            StaffIds = srcMonthWiseSalesFilter.StaffIds.ItemWiseCopy();
            FYInfo = srcMonthWiseSalesFilter.FYInfo;
            _nonEditableProperties = srcMonthWiseSalesFilter._nonEditableProperties;
        }

        #region Public Properties
        public FYInfo FYInfo { get; set; }

        /// <summary>
        /// After CloneFrom this is the source's list object, since only the reference is assigned.
        /// </summary>
        private List<Lot> _lots = new List<Lot>(); public List<Lot> Lots { get { return _lots; } set { _lots = value; } }
        
        #region CanEditItem
        /// <summary>
        /// CanEdit flags keep marker strings in _nonEditableProperties: false adds the key once,
        /// true removes every copy, and the getter reports whether the key is absent.
        /// </summary>
        public bool CanEditItem
        {
            get
            {
                return (!_nonEditableProperties.Contains("ItemIds"));
            }

            set
            {
                if (!value)
                {
                    string propetyName = "ItemIds";

                    if (!_nonEditableProperties.Contains(propetyName))
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }

                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals("ItemIds"));
                }
            }
        }
        #endregion

        #region CanEditCategory
        /// <summary>
        /// Same marker scheme, with the key CategoryIds.
        /// </summary>
        public bool CanEditCategory
        {
            get
            {
                return (!_nonEditableProperties.Contains("CategoryIds"));
            }

            set
            {
                if (!value)
                {
                    string propetyName = "CategoryIds";

                    if (!_nonEditableProperties.Contains(propetyName))
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }

                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals("CategoryIds"));
                }
            }

        }
        #endregion

        /// <summary>
        /// Unlike Lots, CloneFrom gives this property the list ItemWiseCopy returns rather than the
        /// source's reference.
        /// </summary>
        private List<long> _staffIds = new List<long>(); public List<long> StaffIds { get { return _staffIds; } set { _staffIds = value; } }

        #region CanEditStaff
        /// <summary>
        /// Same marker scheme, with the key StaffIds.
        /// </summary>
        public bool CanEditStaff
        {
            get
            {
                return (!_nonEditableProperties.Contains("StaffIds"));
            }

            set
            {
                if (!value)
                {
                    string propetyName = "StaffIds";

                    if (!_nonEditableProperties.Contains(propetyName))
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }

                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals("StaffIds"));
                }
            }
        }
        #endregion

        #endregion Public Properties

        #region Private Variables
        private List<Expression<Func<MonthWiseSales, bool>>> _predicates = new List<Expression<Func<MonthWiseSales, bool>>>();
        #endregion Private Variables

        #region Constructors
        public MonthWiseSalesFilter()
        {
        }
        #endregion

        #region Validation
        /// <summary>
        /// Empty, so GetValidationError returns null for every name and the loop in IsValid does no
        /// work.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] 
        {
        };

        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string result = null;
            return result;
        }

        /// <summary>
        /// Clears the caller's list, which must not be null, and returns true, because no property
        /// is validated.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string validationError = null;

            //Validating properties
            foreach (string ValidatedProperty in ValidatedProperties)
            {
                validationError = this.GetValidationError(ValidatedProperty);
                if (validationError != null)
                {
                    errors.Add(validationError);
                }
            }

            //All is well if we didn't get any validation errors
            if (errors.Count > 0)
            { 
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keys of criteria that may not be edited; after CloneFrom it is the same list object as
        /// the source's.
        /// </summary>
        private List<string> _nonEditableProperties = new List<string>();
        #endregion

        public void SetDefaultValues()
        {
        }
    }
}
