/*
 * Holds the criteria for a day-wise incentive query: a from/to date range, lots, selected staff
 * ids and the FYInfo that the dates must fall within, plus flags that lock individual fields
 * against editing. Dates can be set directly or as text; the text setters parse through
 * GlobalUtilities.GetDateFromText and store GlobalUtilities.InvalidDate when parsing yields
 * nothing or throws, and the validators then report that date as invalid. GetValidationError
 * handles the two date property names, and IsValid collects both results in ValidatedProperties
 * order. Any date other than InvalidDate is range-checked through FYInfo.Contains, so FYInfo
 * should hold the year to check against before validation.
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

    public class DayWiseIncentiveFilter : ModelBase
    {
        #region members
        private List<Lot> _lots = new List<Lot>();
        private List<Expression<Func<DayWiseIncentive, bool>>> _predicates = new List<Expression<Func<DayWiseIncentive, bool>>>();
        /// <summary>
        /// Names of the properties that are currently locked; a name absent from the list means
        /// editable, so an empty list leaves everything editable. The CanEdit setters keep at most
        /// one copy of each name.
        /// </summary>
        private List<String> _nonEditableProperties = new List<String>();
        /// <summary>
        /// Only these two names are validated, and IsValid walks them in this order, so a From-date
        /// error is listed before a To-date error.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "FromDayWiseIncentiveDate", "ToDayWiseIncentiveDate" };
        
        private DateTime _toDayWiseIncentiveDate = default(DateTime);
        private DateTime _fromDayWiseIncentiveDate = default(DateTime);
        private string _toDayWiseIncentiveDateText = "";
        private string _fromDayWiseIncentiveDateText = "";

        private List<long> _staffIds = new List<long>();
        #endregion

        #region functions

        /// <summary>
        /// Copies filter state from the source. Lots, FYInfo and the lock list are assigned by
        /// reference, so later changes to the source's lot list or its CanEdit flags also appear
        /// here; StaffIds goes through ItemWiseCopy instead. Each date is assigned and then its
        /// text setter re-parses the source's formatted text, so that parse decides the final date
        /// unless the setter's early-return check matches.
        /// </summary>
        public void CloneFrom(ref DayWiseIncentiveFilter srcDayWiseIncentiveFilter)
        {
            this.Lots = srcDayWiseIncentiveFilter.Lots;
            this.StaffIds = srcDayWiseIncentiveFilter.StaffIds.ItemWiseCopy<long>();
            this.FYInfo = srcDayWiseIncentiveFilter.FYInfo;
            this.ToDayWiseIncentiveDate = srcDayWiseIncentiveFilter.ToDayWiseIncentiveDate;
            this.ToDayWiseIncentiveDateText = srcDayWiseIncentiveFilter.ToDayWiseIncentiveDateText;
            this.FromDayWiseIncentiveDate = srcDayWiseIncentiveFilter.FromDayWiseIncentiveDate;
            this.FromDayWiseIncentiveDateText = srcDayWiseIncentiveFilter.FromDayWiseIncentiveDateText;
            // Both filters now hold the same list object, so toggling a CanEdit flag on either one
            // changes both.
            this._nonEditableProperties = srcDayWiseIncentiveFilter._nonEditableProperties;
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
        /// occurrence; setting false adds the name once and returns early if it is already present,
        /// so duplicates never build up.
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
        public DateTime ToDayWiseIncentiveDate
        {
            get { return _toDayWiseIncentiveDate; }
            set
            {
                _toDayWiseIncentiveDate = value;
            }
        }
        /// <summary>
        /// Always formats the DateTime field, so after unparsable input this returns the formatted
        /// InvalidDate rather than the text that was entered.
        /// </summary>
        public string ToDayWiseIncentiveDateText
        {
            get
            {
                return _toDayWiseIncentiveDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                // Compares against DateTime.ToString(), the culture-default form, not the DDMMYYYY
                // form the getter returns, so this early return fires only when the text matches
                // that default form exactly.
                if (value == _toDayWiseIncentiveDate.ToString())
                {
                    return;
                }
                try
                {
                    // A null result and a thrown exception both leave InvalidDate in the field,
                    // which ValidateToDayWiseIncentiveDate then turns into the invalid-date
                    // message.
                    DateTime? todayWiseIncentiveDate = GlobalUtilities.GetDateFromText(value);

                    if (todayWiseIncentiveDate.HasValue)
                    {
                        _toDayWiseIncentiveDate = todayWiseIncentiveDate.Value;
                    }
                    else
                    {
                        _toDayWiseIncentiveDate = GlobalUtilities.InvalidDate;
                    }

                }
                catch (Exception)
                {
                    _toDayWiseIncentiveDate = GlobalUtilities.InvalidDate;
                }
                // The text is stored whether or not the parse succeeded.
                _toDayWiseIncentiveDateText = value;
            }
        }
        public DateTime FromDayWiseIncentiveDate
        {
            get { return _fromDayWiseIncentiveDate; }
            set
            {
                _fromDayWiseIncentiveDate = value;
            }
        }
        /// <summary>
        /// Same parse and fallback rules as ToDayWiseIncentiveDateText, applied to the from date.
        /// </summary>
        public string FromDayWiseIncentiveDateText
        {
            get
            {
                return _fromDayWiseIncentiveDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                if (value == _fromDayWiseIncentiveDate.ToString())
                {
                    return;
                }
                try
                {
                    DateTime? fromDayWiseIncentiveDate = GlobalUtilities.GetDateFromText(value);

                    if (fromDayWiseIncentiveDate.HasValue)
                    {
                        _fromDayWiseIncentiveDate = fromDayWiseIncentiveDate.Value;
                    }
                    else
                    {
                        _fromDayWiseIncentiveDate = GlobalUtilities.InvalidDate;
                    }

                }
                catch (Exception)
                {
                    _fromDayWiseIncentiveDate = GlobalUtilities.InvalidDate;
                }
                _fromDayWiseIncentiveDateText = value;
            }
        }
        /// <summary>
        /// The setter replaces the list reference, and the new list object is used as it is given.
        /// </summary>
        public List<long> StaffIds 
        {
            get { return _staffIds; }
            set { _staffIds = value; }
        }
        /// <summary>
        /// Same lock-list rule as CanEditItem, keyed on "StaffIds".
        /// </summary>
        public Boolean CanEditStaff
        {
            get
            {
                return !_nonEditableProperties.Contains("StaffIds");
            }
            set
            {
                string propetyName = "StaffIds";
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
        /// Same lock-list rule, keyed on "ToDayWiseIncentiveDate", which matches the name used in
        /// ValidatedProperties.
        /// </summary>
        public Boolean CanEditToDayWiseIncentiveDate
        {
            get
            {
                return !_nonEditableProperties.Contains("ToDayWiseIncentiveDate");
            }
            set
            {
                string propetyName = "ToDayWiseIncentiveDate";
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
        /// Same lock-list rule, keyed on "FromDayWiseIncentiveDate".
        /// </summary>
        public Boolean CanEditFromDayWiseIncentiveDate
        {
            get
            {
                return !_nonEditableProperties.Contains("FromDayWiseIncentiveDate");
            }
            set
            {
                string propetyName = "FromDayWiseIncentiveDate";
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
        /// consulting FYInfo; any other date goes to FYInfo.Contains, and a date outside the year
        /// gives the out-of-year message. Example: text that fails to parse leaves InvalidDate and
        /// so yields the invalid-date message.
        /// </summary>
        private string ValidateToDayWiseIncentiveDate()
        { 
            if (_toDayWiseIncentiveDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_toDayWiseIncentiveDate))
                {
                    return null;
                }
                else
                {
                    return StringResource.Error_DayWiseIncentiveFilter_ToDayWiseIncentiveDateOutOfCurrentFYInfo;
                }
            }
            return StringResource.Error_DayWiseIncentiveFilter_InvalidToDayWiseIncentiveDate;
        }
        /// <summary>
        /// Mirrors ValidateToDayWiseIncentiveDate for the from date. Each date is checked on its
        /// own; neither this method nor IsValid compares From with To.
        /// </summary>
        private string ValidateFromDayWiseIncentiveDate()
        {
            if (_fromDayWiseIncentiveDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_fromDayWiseIncentiveDate))
                {
                    return null;
                }
                else
                {
                    return StringResource.Error_DayWiseIncentiveFilter_FromDayWiseIncentiveDateOutOfCurrentFYInfo;
                }
            }
            return StringResource.Error_DayWiseIncentiveFilter_InvalidFromDayWiseIncentiveDate;
        }
        
        #endregion

        #region CompleteClassValidator
        /// <summary>
        /// Names outside ValidatedProperties return null at once, which means no error; the switch
        /// then sends each validated name to its own validator.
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
                case "ToDayWiseIncentiveDate":
                    {
                        validationResult = ValidateToDayWiseIncentiveDate();
                        break;
                    }
                case "FromDayWiseIncentiveDate":
                    {
                        validationResult = ValidateFromDayWiseIncentiveDate();
                        break;
                    }
            }
            return validationResult;
        }
        /// <summary>
        /// The list must not be null. It is cleared first, so it holds only this run's messages,
        /// and one message is added for each failing date. Example: unparsable From text and a To
        /// date outside FYInfo give two messages, From first, and the result is false.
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
