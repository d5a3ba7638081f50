/*
 * Holds filter criteria for ProfitLoss records: a from/to date range, lots, selected vendor ids
 * and the FYInfo that the dates must fall within, plus flags that lock individual fields against
 * editing. Dates can be set directly or as text; the text setters keep the raw text, parse it
 * through GlobalUtilities.GetDateFromText and fall back to GlobalUtilities.InvalidDate on a null
 * result or an exception. When a date is InvalidDate, its text getter returns the raw text, so the
 * entry stays visible for correction. GetValidationError and IsValid check both dates against
 * InvalidDate and FYInfo in ValidatedProperties order.
 */
namespace BelraRix.StoreAssistant.Core.Filter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using BelraRix.StoreAssistant.Core.Model;
    using BelraRix.StoreAssistant.Core.BLL;
    using BelraRix.StoreAssistant.Core.Properties;

    public class ProfitLossFilter : ModelBase
    {
        #region members
        private List<Lot> _lots = new List<Lot>();
        private List<Expression<Func<ProfitLoss, bool>>> _predicates = new List<Expression<Func<ProfitLoss, bool>>>();
        /// <summary>
        /// Names of the properties that are currently locked; absence means editable, so an empty
        /// list leaves everything editable, and the CanEdit setters keep at most one copy of each
        /// name.
        /// </summary>
        private List<String> _nonEditableProperties = new List<String>();
        /// <summary>
        /// IsValid walks these names in this order, so a From-date error comes before a To-date
        /// error; other names are never validated.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "FromProfitLossDate", "ToProfitLossDate" };
        
        private DateTime _toProfitLossDate = default(DateTime);
        private DateTime _fromProfitLossDate = default(DateTime);
        private string _toProfitLossDateText = "";
        private string _fromProfitLossDateText = "";

        private List<long> _vendorIds = new List<long>();
        #endregion

        #region functions

        /// <summary>
        /// Copies filter state from the source. Lots, VendorIds, FYInfo and the lock list are all
        /// assigned by reference, so later changes to any of those lists, or to CanEdit flags,
        /// appear on both filters. Each date is assigned and then its text setter re-parses the
        /// source's text, so that parse decides the final date unless the setter's early-return
        /// check matches.
        /// </summary>
        public void CloneFrom(ref ProfitLossFilter srcProfitLossFilter)
        {
            this.Lots = srcProfitLossFilter.Lots;
            this.VendorIds = srcProfitLossFilter.VendorIds;
            this.FYInfo = srcProfitLossFilter.FYInfo;
            this.ToProfitLossDate = srcProfitLossFilter.ToProfitLossDate;
            this.ToProfitLossDateText = srcProfitLossFilter.ToProfitLossDateText;
            this.FromProfitLossDate = srcProfitLossFilter.FromProfitLossDate;
            this.FromProfitLossDateText = srcProfitLossFilter.FromProfitLossDateText;
            // Both filters now hold the same list object, so toggling a CanEdit flag on either one
            // changes both.
            this._nonEditableProperties = srcProfitLossFilter._nonEditableProperties;
        }
        
        #endregion 

        #region Properties and related functions
        public FYInfo FYInfo { get; set; }
        public List<Lot> Lots 
        {
            get { return _lots; }
            set { _lots = value; }
        }
        /// <summary>
        /// True while "ItemIds" is absent from the lock list. Setting true removes every
        /// occurrence; setting false adds the name once and returns early if it is already present.
        /// </summary>
        public Boolean CanEditItem
        { 
           get
           {
               return !_nonEditableProperties.Contains("ItemIds");
           } 
            set
            {
                string propetyName = "ItemIds";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    else
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }
            }
        }
        /// <summary>
        /// Same lock-list rule as CanEditItem, keyed on "CategoryIds".
        /// </summary>
        public Boolean CanEditCategory
        {
            get
            {
                return !_nonEditableProperties.Contains("CategoryIds");
            }
            set
            {
                string propetyName = "CategoryIds";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    else
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }
            }
        }
        public DateTime ToProfitLossDate
        {
            get { return _toProfitLossDate; }
            set
            {
                _toProfitLossDate = value;
            }
        }
        /// <summary>
        /// When the date is InvalidDate, this returns the stored text as typed; otherwise it
        /// returns the date in DDMMYYYY form. Example: a failed parse of some input leaves
        /// InvalidDate, and the getter returns that input unchanged.
        /// </summary>
        public string ToProfitLossDateText
        {
            get
            {
                if (_toProfitLossDate.Equals(GlobalUtilities.InvalidDate))
                {
                    return _toProfitLossDateText;
                }
                return _toProfitLossDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                // Compares against DateTime.ToString(), the culture-default form, not the DDMMYYYY
                // form the getter returns, so this early return fires only on an exact match with
                // that default form.
                if (value == _toProfitLossDate.ToString())
                {
                    return;
                }
                // Stored before parsing, so the raw text survives even when the parse throws, and
                // the getter above can return it.
                _toProfitLossDateText = value;
                try
                {
                    // A null result and a thrown exception both leave InvalidDate, which
                    // ValidateToProfitLossDate reports as the invalid-date message.
                    DateTime? toProfitLossDate = GlobalUtilities.GetDateFromText(value);

                    if (toProfitLossDate.HasValue)
                    {
                        _toProfitLossDate = toProfitLossDate.Value;
                    }
                    else
                    {
                        _toProfitLossDate = GlobalUtilities.InvalidDate;
                    }

                }
                catch (Exception)
                {
                    _toProfitLossDate = GlobalUtilities.InvalidDate;
                }
            }
        }
        public DateTime FromProfitLossDate
        {
            get { return _fromProfitLossDate; }
            set
            {
                _fromProfitLossDate = value;
            }
        }
        /// <summary>
        /// Same display rule and parse fallback as ToProfitLossDateText, applied to the from date.
        /// </summary>
        public string FromProfitLossDateText
        {
            get
            {
                if (_fromProfitLossDate.Equals(GlobalUtilities.InvalidDate))
                {
                    return _fromProfitLossDateText;
                }
                return _fromProfitLossDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                if (value == _fromProfitLossDate.ToString())
                {
                    return;
                }
                _fromProfitLossDateText = value;
                try
                {
                    DateTime? fromProfitLossDate = GlobalUtilities.GetDateFromText(value);

                    if (fromProfitLossDate.HasValue)
                    {
                        _fromProfitLossDate = fromProfitLossDate.Value;
                    }
                    else
                    {
                        _fromProfitLossDate = GlobalUtilities.InvalidDate;
                    }

                }
                catch (Exception)
                {
                    _fromProfitLossDate = GlobalUtilities.InvalidDate;
                }
            }
        }
        
        /// <summary>
        /// The setter replaces the list reference, and CloneFrom uses it to share the source's
        /// list.
        /// </summary>
        public List<long> VendorIds 
        {
            get { return _vendorIds; }
            set { _vendorIds = value; }
        }
        /// <summary>
        /// Same lock-list rule as CanEditItem, keyed on "VendorIds".
        /// </summary>
        public Boolean CanEditVendor
        {
            get
            {
                return !_nonEditableProperties.Contains("VendorIds");
            }
            set
            {
                string propetyName = "VendorIds";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    else
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }
            }
        }
        /// <summary>
        /// Same lock-list rule, keyed on "ToProfitLossDate", the name also used in
        /// ValidatedProperties.
        /// </summary>
        public Boolean CanEditToProfitLossDate
        {
            get
            {
                return !_nonEditableProperties.Contains("ToProfitLossDate");
            }
            set
            {
                string propetyName = "ToProfitLossDate";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    else
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }
            }
        }
        /// <summary>
        /// Same lock-list rule, keyed on "FromProfitLossDate".
        /// </summary>
        public Boolean CanEditFromProfitLossDate
        {
            get
            {
                return !_nonEditableProperties.Contains("FromProfitLossDate");
            }
            set
            {
                string propetyName = "FromProfitLossDate";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    else
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }
            }
        }

        #endregion

        #region PropertyLevelValidation
        /// <summary>
        /// Returns null for an acceptable date. InvalidDate gives the invalid-date message without
        /// consulting FYInfo; any other date is checked with FYInfo.Contains, and a date outside
        /// the year gives the out-of-year message.
        /// </summary>
        private string ValidateToProfitLossDate()
        { 
            if (_toProfitLossDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_toProfitLossDate))
                {
                    return null;
                }
                else
                {
                    return StringResource.Error_ProfitLossFilter_ToProfitLossDateOutOfCurrentFYInfo;
                }
            }
            return StringResource.Error_ProfitLossFilter_InvalidToProfitLossDate;
        }
        /// <summary>
        /// Mirrors ValidateToProfitLossDate for the from date. Each date is checked on its own, and
        /// no From-versus-To comparison is made here or in IsValid.
        /// </summary>
        private string ValidateFromProfitLossDate()
        {
            if (_fromProfitLossDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_fromProfitLossDate))
                {
                    return null;
                }
                else
                {
                    return StringResource.Error_ProfitLossFilter_FromProfitLossDateOutOfCurrentFYInfo;
                }
            }
            return StringResource.Error_ProfitLossFilter_InvalidFromProfitLossDate;
        }
        
        #endregion

        #region CompleteClassValidator
        /// <summary>
        /// Names outside ValidatedProperties return null at once, meaning no error; the switch
        /// sends each validated name to its own validator.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string validationResult = null;

            switch (propertyName)
            {
                case "ToProfitLossDate":
                    {
                        validationResult = ValidateToProfitLossDate();
                        break;
                    }
                case "FromProfitLossDate":
                    {
                        validationResult = ValidateFromProfitLossDate();
                        break;
                    }
            }
            return validationResult;
        }
        /// <summary>
        /// The list must not be null. It is cleared first and then gets one message for each
        /// failing date. Example: both dates InvalidDate give two invalid-date messages, From
        /// first, and the result is false.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string errorMessage = null;
            foreach (var property in ValidatedProperties)
            {
                errorMessage = this.GetValidationError(property);
                if (errorMessage != null)
                {
                    errors.Add(errorMessage);
                }
            }
            if (errors.Count != 0)
            { 
                return false;
            }
            return true;
        }

        #endregion
        
        #region Common Functions
        public void SetDefaultValues()
        { 
        
        }
        
        #endregion
    }
}
