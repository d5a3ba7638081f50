/*
 * Holds the date range and lots for a tax calculation query, and checks that both dates parse and
 * fall inside the financial year given by FYInfo. Each date is kept twice: a DateTime used for
 * validation, and a text form that the UI edits. Setting the text parses it, and the date becomes
 * GlobalUtilities.InvalidDate when parsing fails. A list of property names records which fields
 * are locked and is read and written through the CanEdit flags. IsValid runs the per-property
 * checks through GetValidationError, and CloneFrom copies one filter's state into another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;
using System.Linq.Expressions;
using Microsoft.Win32;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class TaxCalculationFilter:ModelBase
    {
        #region Fields

        private List<Lot> _lots = new List<Lot>();

        private List<Expression<Func<TaxCalculation, bool>>> _predicates = new List<Expression<Func<TaxCalculation, bool>>>();

        #endregion
        #region validation support
        /// <summary>
        /// Only these two names are validated. IsValid checks them in this order, so a From error,
        /// if there is one, is listed before a To error.
        /// </summary>
        static readonly string[] ValidatedProperties = new string[]
        {
        "FromTaxCalculationDate",
        "ToTaxCalculationDate"
        };
        #endregion
        #region Properties
        /// <summary>
        /// Names of properties the UI must not edit. The list starts empty, so every CanEdit flag
        /// starts true. Setting a flag false adds its name only if absent, and setting it true
        /// removes every match, so each name appears at most once.
        /// </summary>
        private List<string> _nonEditableProperties = new List<string>();

        public bool CanEditItem
        {
            get
            {
                return !(_nonEditableProperties.Contains("ItemIds"));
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
        public bool CanEditCategory
        {
            get
            {
                return !(_nonEditableProperties.Contains("CategoryIds"));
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
        public List<Lot> Lots
        {
            get { return _lots; }
            set
            {
                _lots = value;
            }
        }
        
        public FYInfo FYInfo { get; set; }
        
        
        DateTime _toTaxCalculationDate = default(DateTime);
        public DateTime ToTaxCalculationDate
        {
            get { return _toTaxCalculationDate; }

            set
            {
                _toTaxCalculationDate = value;
            }

        }
        string _toTaxCalculationDateText = "";
        /// <summary>
        /// While the date is invalid the raw typed text is returned, so the user's entry is not
        /// lost. Otherwise the date is shown in day-month-year form by ToStringInDDMMYYYYFormat.
        /// </summary>
        public string ToTaxCalculationDateText
        {
            get
            {
                if (_toTaxCalculationDate.Equals(GlobalUtilities.InvalidDate))
                    return _toTaxCalculationDateText;
                else
                    return _toTaxCalculationDate.ToStringInDDMMYYYYFormat();

            }
            set
            {
                // Returns early when the text equals the stored date's ToString() output, leaving
                // both fields unchanged.
                if (value == _toTaxCalculationDate.ToString())
                    return;
                // The raw text is kept even if parsing fails, so the getter can echo it back while
                // the date is invalid.
                _toTaxCalculationDateText = value;
                try
                {
                    // A null result and an exception from the parser both end in InvalidDate,
                    // which the validator then reports as an invalid date rather than one outside
                    // the year.
                    DateTime? lotDate = GlobalUtilities.GetDateFromText(value);
                    if (lotDate != null)
                        _toTaxCalculationDate = lotDate.Value;
                    else
                        _toTaxCalculationDate = GlobalUtilities.InvalidDate;
                }
                catch (Exception )
                {
                    _toTaxCalculationDate = GlobalUtilities.InvalidDate;
                }

            }
        }
        DateTime _fromTaxCalculationDate = default(DateTime);
        public DateTime FromTaxCalculationDate
        {
            get { return _fromTaxCalculationDate; }

            set
            {
                _fromTaxCalculationDate = value;

            }

        }

        string _fromTaxCalculationDateText = "";
        public string FromTaxCalculationDateText
        {
            get
            {
                if (_fromTaxCalculationDate.Equals(GlobalUtilities.InvalidDate))
                    return _fromTaxCalculationDateText;
                else
                    return _fromTaxCalculationDate.ToStringInDDMMYYYYFormat();

            }
            // Works like ToTaxCalculationDateText: the raw text is stored, then parsed, and the
            // date becomes InvalidDate on a null result or an exception.
            set
            {
                if (value == _fromTaxCalculationDate.ToString())
                    return;
                _fromTaxCalculationDateText = value;
                try
                {
                    DateTime? lotDate = GlobalUtilities.GetDateFromText(value);
                    if (lotDate != null)
                        _fromTaxCalculationDate = lotDate.Value;
                    else
                        _fromTaxCalculationDate = GlobalUtilities.InvalidDate;
                }
                catch (Exception )
                {
                    _fromTaxCalculationDate = GlobalUtilities.InvalidDate;
                }

            }
        }
        
        public bool CanEditToTaxCalculationDate
        {
            get
            {
                return !(_nonEditableProperties.Contains("ToTaxCalculationDate"));
            }
            set
            {
                string propetyName = "ToTaxCalculationDate";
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
        public bool CanEditFromTaxCalculationDate
        {
            get
            {
                return !(_nonEditableProperties.Contains("FromTaxCalculationDate"));
            }
            set
            {
                string propetyName = "FromTaxCalculationDate";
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
        private string ValidateToTaxCalculationDate()
        {

            // InvalidDate is checked first, so the range test never runs on an unparsed date.
            // FYInfo must be set by this point, because Contains is called on it directly.
            if (_toTaxCalculationDate != GlobalUtilities.InvalidDate)
            {
                // Null means valid; any non-null string is a message that IsValid collects.
                if (FYInfo.Contains(_toTaxCalculationDate))
                    return null;
                else
                {
                    return  StringResource.Error_TaxCalculationFilter_ToTaxCalculationDateOutOfCurrentFYInfo;
                }
            }
            else
                return StringResource.Error_TaxCalculationFilter_InvalidToTaxCalculationDate;


        }
        private string ValidateFromTaxCalculationDate()
        {

            // The same two-stage check as for the To date. Each date is checked on its own, and
            // nothing here compares From with To.
            if (_fromTaxCalculationDate != GlobalUtilities.InvalidDate)
            {

                if (FYInfo.Contains(_fromTaxCalculationDate))
                    return null;
                else
                {
                    return StringResource.Error_TaxCalculationFilter_FromTaxCalculationDateOutOfCurrentFYInfo;
                }
            }
            else
                return StringResource.Error_TaxCalculationFilter_InvalidFromTaxCalculationDate;


        }
        #endregion
        #region Overrides Methods
        /// <summary>
        /// Names outside ValidatedProperties return null at once, so Lots, FYInfo and the CanEdit
        /// flags are never checked here.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {

            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string result = null;
            switch (propertyName)
            {
                case "ToTaxCalculationDate":
                    result = ValidateToTaxCalculationDate();
                    break;
                case "FromTaxCalculationDate":
                    result = ValidateFromTaxCalculationDate(); 
                    break;
                default:
                    break;
            }

            return result;
        }
        /// <summary>
        /// The caller's list is cleared first, so it must not be null, and any earlier messages are
        /// discarded. Example: an unparsable From date plus a To date outside the year give two
        /// messages, From first, and the method returns false.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();

            string validationError = null;
            foreach (string property in ValidatedProperties)
            {
                validationError = GetValidationError(property);
                if (validationError != null)
                    errors.Add(validationError);
            }

            if (errors.Count > 0)
                return false;

            return true;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Lots, FYInfo and the non-editable list are assigned by reference, so afterwards both
        /// filters share them, and a lock set on one shows on the other.
        /// </summary>
        public void CloneFrom(ref TaxCalculationFilter srcTaxCalculationFilter)
        {
            this.Lots = srcTaxCalculationFilter.Lots;
            this.FYInfo = srcTaxCalculationFilter.FYInfo;
            this.ToTaxCalculationDate = srcTaxCalculationFilter.ToTaxCalculationDate;
            // Assigning the text after the date runs the text setter. Unless the text equals the
            // date's ToString(), the setter re-parses the source's displayed text, and that result
            // replaces the date just copied.
            this.ToTaxCalculationDateText = srcTaxCalculationFilter.ToTaxCalculationDateText;
            this.FromTaxCalculationDate = srcTaxCalculationFilter.FromTaxCalculationDate;
            this.FromTaxCalculationDateText = srcTaxCalculationFilter.FromTaxCalculationDateText;
            this._nonEditableProperties = srcTaxCalculationFilter._nonEditableProperties;
        }
        public void SetDefaultValues()
        {

        }
        #endregion
    }
}
