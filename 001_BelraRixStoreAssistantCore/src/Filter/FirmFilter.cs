/*
 This class is used for filtering Firm entity.
*/
using System;
using System.Collections.Generic;
using System.Linq;

using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;

using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Holds a firm-name search text and a search-mode string, turns them into a LINQ expression
    /// that filters Firm records, and checks the name only when a mode other than "All" is chosen.
    /// Callers set FirmName and FirmNameSearchOption, can call IsValid to collect error messages,
    /// and then read Predicate to filter firms. IsValid drives the overridden GetValidationError
    /// once for each entry in ValidatedProperties, and that method in turn calls ValidateFirmName.
    /// CloneFrom copies one filter's settings into another.
    /// </summary>
    public class FirmFilter : ModelBase
    {
        # region "Constructors"
        public FirmFilter()
        {

        }
        #endregion 

        #region "FirmFilter specific Methods"
        public void CloneFrom(ref FirmFilter srcFirmFilter)
        {
            // Both values pass through the property setters, so they are trimmed again. The
            // assignment of _nonEditableProperties below makes both filters share one list object
            // rather than each holding a copy.
            this.FirmName = srcFirmFilter.FirmName;
            this.FirmNameSearchOption = srcFirmFilter.FirmNameSearchOption;

            this._nonEditableProperties = srcFirmFilter._nonEditableProperties;
        }
        #endregion

        #region "FirmFilter properties"
        private string _firmName = string.Empty;
        /// <summary>
        /// Gets or sets FirmName.
        /// </summary>
        public string FirmName { 
            get { 
                return _firmName; 
            }
            set
            {
                // The check compares against the stored, already trimmed text. For example, "
                // Acme" differs from a stored "Acme", so it is trimmed and stored as "Acme" again.
                if (value == _firmName)
                    return;

                _firmName = value.Trim();
            }
        }

        private string _firmNameSearchOption = "All";
        /// <summary>
        /// Gets or sets FirmNameSearchOption.
        /// </summary>
        public string FirmNameSearchOption
        {
            get
            {
                return _firmNameSearchOption;
            }
            set
            {
                if (value == _firmNameSearchOption)
                    return;

                _firmNameSearchOption = value.Trim();
            }
        }

        /// <summary>
        /// Gets Predicate based on which Firm Filter Results would be provided.
        /// </summary>
        public Expression<Func<Firm, bool>> Predicate
        {
            get
            {
                Expression<Func<Firm, bool>> predicate = PredicateBuilder.Make<Firm>();

                // The comparison is case-sensitive, so only the exact text "All" takes this
                // branch. The FirmId > 0 condition then admits every firm with a positive id,
                // whatever its name.
                if (_firmNameSearchOption.Equals("All"))
                {
                    // No condition needs to be checked
                    predicate = predicate.And(v => v.FirmId > 0);
                }
                else
                {
                    // Any other text, such as "starts with" in lower case, matches no case. The
                    // predicate then stays exactly as PredicateBuilder.Make returned it.
                    switch (_firmNameSearchOption)
                    {
                        case "Starts with":
                            // The lambda reads the FirmName property through this filter instance.
                            // The name is therefore taken when the expression is evaluated, not
                            // when Predicate is read.
                            predicate = predicate.And(v => v.FirmName.StartsWith(FirmName));
                            break;
                        case "Exactly matches with":
                            predicate = predicate.And(v => v.FirmName.Equals(FirmName));
                            break;
                        case "Contains":
                            predicate = predicate.And(v => v.FirmName.Contains(FirmName));
                            break;
                        case "Ends with":
                            predicate = predicate.And(v => v.FirmName.EndsWith(FirmName));
                            break;
                    }
                }

                return predicate;               
            }
        }

        /// <summary>
        /// These bounds, 1 to 128, are the limits that ValidateFirmName passes to ValidateLength.
        /// </summary>
        public int MinFirmNameLength
        {
            get { return 1; }
        }

        public int MaxFirmNameLength
        {
            get { return 128; }
        }
        // Validating Firm Name
        private string ValidateFirmName()
        {
            // Cannot be Empty
            if (this.FirmName.IsEmpty() )
                return StringResource.Error_Firm_FirmName_Empty;

            // Check if it is within bounds
            string error = ValidateLength(StringResource.Name, this.FirmName.Length, MinFirmNameLength, MaxFirmNameLength);
            // The checks run in order: empty, then length, then symbols. Only the first failure is
            // reported.
            if (error != null)
                return error;

            // Cannot contain ' ', '*', '?'
            List<char> invalidChars = new List<char>();
            invalidChars.Add(GlobalUtilities.Space);
            invalidChars.Add(GlobalUtilities.AsterikChar);
            invalidChars.Add(GlobalUtilities.QuestionChar);

            // A single space, asterisk or question mark anywhere rejects the name. For example,
            // "Acme Co" fails because of its space.
            if (this.FirmName.ContainsSymbol(invalidChars))
                return StringResource.Error_Firm_FirmName_SymbolsPresent;

            return null;               
        }

        #endregion

        #region "Firm error checking functions & properties"
        /// <summary>
        /// A property name missing from ValidatedProperties gets null, which IsValid treats as no
        /// error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            // ensure that the property being checked is valid
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "FirmName" :
                    
                    // Under "All" the name plays no part in the predicate. An empty or odd name is
                    // therefore accepted in that mode.
                    if (!_firmNameSearchOption.Equals("All"))
                        error = ValidateFirmName();
                    break;
            }

            return error;
           
        }

        // have validation only on these properties
        private static readonly string[] ValidatedProperties =
        {
            "FirmName"
        };

        private List<string> _nonEditableProperties = new List<string>();

        #region IDataErrorInfo Members

        /// <summary>
        /// The caller's list is cleared first and then gets one message per failing property. The
        /// method returns true only when that list ends up empty.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string error = null;

            foreach (string propertyName in ValidatedProperties)
            {
                error = GetValidationError(propertyName);
                if (error != null)
                    errors.Add(error);
            }

            if (errors.Count > 0)
                return false;

            return true;
        }


        public void SetDefaultValues()
        {
        }

        #endregion

        #endregion
    }
}
