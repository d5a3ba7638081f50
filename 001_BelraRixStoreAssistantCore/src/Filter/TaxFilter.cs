/*
 * Holds the criteria for listing taxes: the firm, a name and code, and whether the default tax is
 * included. The Predicate property turns the firm and default-tax settings into an expression over
 * Tax. The code also has a text form for UI input, which parses into TaxCode and falls back to
 * GlobalUtilities.InvalidNumber. ValidatedProperties is empty, so IsValid always clears the list
 * and returns true.
 */
using System;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.Model;
using Microsoft.SqlServer.Management.Common;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;
using System.Linq.Expressions;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class TaxFilter : ModelBase
    {
        #region Fields
        string _taxName = string.Empty;
        string _taxCodeText = string.Empty;
        /// <summary>
        /// Default search option; the setter stores new values trimmed.
        /// </summary>
        private string _taxNameSearchOption = "All";



        List<string> _nonEditableProperties = new List<string>();
        #endregion

        #region Validation Support
        static readonly string[] ValidatedProperties = new string[] {
     
      };
        #endregion
        
        #region Defaultvalue
        private bool _includeDefaultTax;
        #endregion
        
        /// <summary>
        /// Copies the source's fields into this instance, while TaxNameSearchOption keeps this
        /// instance's own value. The non-editable list is assigned by reference, so both filters
        /// share it afterwards.
        /// </summary>
        public void CloneFrom(ref TaxFilter srcTaxFilter)
        {
            this.FirmId = srcTaxFilter.FirmId;
            this.TaxName = srcTaxFilter.TaxName;
            this.TaxCode = srcTaxFilter.TaxCode;
            // Runs after TaxCode, so the text setter may re-parse the source's text and overwrite
            // the code just copied. If the text equals the code's string form, the setter returns
            // without changing anything.
            this.TaxCodeText = srcTaxFilter.TaxCodeText;
            this.IncludeDefaultTax = srcTaxFilter.IncludeDefaultTax;
 
           
            this._nonEditableProperties = srcTaxFilter._nonEditableProperties;
        }
      
        
       
        public long FirmId { get; set; }
        public string TaxName
        {
            get
            {
                return _taxName;
            }
            set
            {
                if (value == _taxName)
                    return;


                // The value must not be null: unless it equals the stored name, Trim is called on
                // it. The stored value is trimmed, so " Sales " becomes "Sales".
                _taxName = value.Trim();
            }
        }
        public int TaxCode { get; set; }
        public string TaxNameSearchOption
        {
            get
            {
                return _taxNameSearchOption;
            }
            set
            {
                if (value == _taxNameSearchOption)
                    return;
                _taxNameSearchOption = value.Trim();
            }
        }
        public string TaxCodeText
        {
            get
            {
                // Shows the number while the code is valid, and the raw typed text once parsing
                // has set the code to InvalidNumber.
                if (TaxCode != GlobalUtilities.InvalidNumber)
                {
                    return TaxCode.ToString();
                }
                else return _taxCodeText;
            }
            set
            {
                // If the text matches the current code, for example TaxCode 5 and "5", nothing
                // changes, not even the stored text.
                if (value == TaxCode.ToString())
                    return;
                try
                {
                    // Convert.ToInt16 throws for non-numeric text and for values outside the Int16
                    // range, such as "40000". Both are caught and turned into InvalidNumber.
                    TaxCode = Convert.ToInt16(value);
                }
                catch (Exception )
                {
                    TaxCode = GlobalUtilities.InvalidNumber;
                }
                // Saved after parsing in every case, so the getter can echo it back when the code
                // is invalid.
                _taxCodeText = value;
            }
        }
        public int MinTaxNameLength
        {
            get { return 1; }
        }
        public int MaxTaxNameLength
        {
            get { return 32; }
        }
        public bool IncludeDefaultTax
        {
            get { return _includeDefaultTax; }
            set { _includeDefaultTax = value; }
        }

        public Expression<Func<Tax, bool>> Predicate
        {
            get
            {
                // The lambda reads FirmId through this instance, so it uses the value current when
                // the expression is evaluated, not when Predicate was read.
                var predicate = PredicateBuilder.Make<Tax>(s => (s.FirmId == FirmId));

                if (!_includeDefaultTax)
                    predicate = predicate.And(s => s.TaxName != StringResource.DefaultTaxName);

                return predicate;
            }
        }
        #region Validation
        private string ValidateTaxName()
        {
            // The first failing check wins: an empty name, then a length outside 1 to 32, then any
            // symbol other than a space.
            if (TaxName.IsEmpty())
                return StringResource.Error_Tax_TaxName_Empty;

            string validationResult = ValidateLength(StringResource.Name, TaxName.Length, MinTaxNameLength, MaxTaxNameLength);

            if (validationResult == null)
            {
                List<char> charsAllowed = new List<char>();
                charsAllowed.Add(GlobalUtilities.Space);
                if (TaxName.ContainsSymbol(charsAllowed))
                    return StringResource.Error_Tax_TaxName_SymbolsPresent;

                return null;
            }
            return validationResult;            
        }

        private string ValidateTaxCode()
        {
            // InvalidNumber means the text did not parse. Otherwise the text must be numeric and
            // the code positive, and ValidateValue then applies a minimum of 1 with a null
            // maximum.
            if (TaxCode == GlobalUtilities.InvalidNumber)
                return StringResource.Error_Tax_InvalidTaxCode;

            if (TaxCodeText.IsNumeric())
            {
                if (TaxCode > 0)
                {

                    string validationResult = ValidateValue(StringResource.TaxCode, TaxCode, 1, null);
                    return validationResult;
                }
                else
                    return StringResource.Error_Tax_InvalidTaxCode;
            }
            else
                return StringResource.Error_Tax_InvalidTaxCode;
        }
        #endregion      
        #region Overrided methods
        protected override string GetValidationError(string propertyName)
        {

            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            
            string result = null;

            return result;
        }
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
        #region enums
        public enum SearchMode
        {
            Name,
            Code
        }
        #endregion
        #region Methods
        public void SetDefaultValues()
        {

        }
        #endregion
    }
}
