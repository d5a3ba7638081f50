/*
 * Holds the staff search a user enters for one firm, checks it, and turns it into an expression
 * over Staff. A caller sets StaffSearchMode, then either StaffName with StaffNameSearchOption or
 * StaffCodeText, calls IsValid, and only then reads Predicate. The mode decides both which field
 * is validated and which condition is added to the query. StaffCodeText parses the text into
 * StaffCode and keeps the raw text when parsing fails, so the bad entry can be shown again and
 * reported. The lambdas in Predicate refer to this object's properties, so the values used are the
 * ones held when the expression is evaluated.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class StaffFilter : ModelBase
    {
        #region Private Methods

        // Validate the inputs fields

        private string ValidateStaffName()
        {
            // An empty name fails before any length check. After that, ValidateLength checks the
            // length against 1 and 128, and the symbol check runs only when that passes (null), so
            // at most one message comes back.
            if (StaffName.IsEmpty())
            {
                return StringResource.Error_Staff_StaffName_Empty;
            }
            string result = ValidateLength(StringResource.Name, StaffName.Length,
                                           MinStaffNameLength,
                                           MaxStaffNameLength);
            if (result == null)
            {
                // ContainsSymbol is given a list that holds only GlobalUtilities.Space; when it
                // returns true, the symbols error is returned instead of null.
                var invalidchars = new List<char>();
                invalidchars.Add(GlobalUtilities.Space);
                if (StaffName.ContainsSymbol(invalidchars))
                {
                    return StringResource.Error_Staff_StaffName_SymbolsPresent;
                }
                return null;
            }
            return result;
        }

        private string ValidateStaffCode()
        {
            // StaffCode holds InvalidNumber when StaffCodeText could not be parsed, so that case
            // is reported without looking at the text. Otherwise the text must be numeric and the
            // code above zero: '12' goes on to ValidateValue with 1, while '-5' parses but fails
            // the > 0 test and gets the invalid code error.
            if (StaffCode == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_Staff_InvalidStaffCode;
            }

            if (StaffCodeText.IsNumeric())
            {
                if (StaffCode > 0)
                {
                    return ValidateValue(StringResource.StaffCode, StaffCode, 1);
                }
                return StringResource.Error_Staff_InvalidStaffCode;
            }
            return StringResource.Error_Staff_InvalidStaffCode;
        }

        /// <summary>
        /// Any name not in ValidatedProperties gives null. The name is checked only in Name mode
        /// and only when the option is not 'All', and the code is checked only in Code mode, so a
        /// filter in Code mode with an empty name still passes.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (System.Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string validationResult = null;

            switch (propertyName)
            {
                case "StaffName":
                    if ((StaffSearchMode == SearchMode.Name) &&
                        !(_staffNameSearchOption.Equals("All")))
                    {
                        validationResult = ValidateStaffName();
                    }
                    break;
                case "StaffCode":
                    if (StaffSearchMode == SearchMode.Code)
                    {
                        validationResult = ValidateStaffCode();
                    }
                    break;
            }
            return validationResult;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies every search setting from the source. The non-editable list is assigned rather
        /// than copied, so both filters then share one list.
        /// </summary>
        public void CloneFrom(ref StaffFilter srcStaffFilter)
        {
            FirmId = srcStaffFilter.FirmId;
            StaffName = srcStaffFilter.StaffName;
            StaffCode = srcStaffFilter.StaffCode;
            StaffNameSearchOption = srcStaffFilter.StaffNameSearchOption;
            IncludeDefaultStaff = srcStaffFilter.IncludeDefaultStaff;
            StaffCodeText = srcStaffFilter.StaffCodeText;
            StaffNameSearchOption = srcStaffFilter.StaffNameSearchOption;
            StaffSearchMode = srcStaffFilter.StaffSearchMode;
            _nonEditableProperties = srcStaffFilter._nonEditableProperties;
        }

        /// <summary>
        /// errors must be a non-null list. It is cleared first and then gets one message for each
        /// failing property, in ValidatedProperties order (name, then code). Returns true only when
        /// nothing was added.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string validationResult = null;
            foreach (var property in ValidatedProperties)
            {
                validationResult = GetValidationError(property);
                if (validationResult != null)
                {
                    errors.Add(validationResult);
                }
            }
            if (errors.Count != 0)
            {
                return false;
            }
            return true;
        }

        public void SetDefaultValues()
        {
            // No Defaults
        }

        #endregion

        #region Public Properties

        public long FirmId { get; set; }

        public string StaffName
        {
            get { return _staffName; }

            // A value equal to the stored one is ignored; any other value is trimmed, so '  Ann '
            // is stored as 'Ann'.
            set
            {
                if (value == _staffName)
                {
                    return;
                }
                _staffName = value.Trim();
            }
        }

        public int StaffCode { get; set; }

        public string StaffNameSearchOption
        {
            get { return _staffNameSearchOption; }

            set
            {
                if (value == _staffNameSearchOption)
                {
                    return;
                }
                _staffNameSearchOption = value.Trim();
            }
        }

        public bool IncludeDefaultStaff
        {
            get { return _includeDefaultStaff; }

            set { _includeDefaultStaff = value; }
        }

        /// <summary>
        /// While StaffCode is valid, the text is rebuilt from it, so '007' reads back as '7'. After
        /// a failed parse, the raw text is returned so the user's entry stays visible.
        /// </summary>
        public string StaffCodeText
        {
            get
            {
                if (StaffCode != GlobalUtilities.InvalidNumber)
                {
                    return StaffCode.ToString();
                }
                return _staffCodeText;
            }

            set
            {
                // Convert.ToInt16 accepts only whole numbers from -32768 to 32767: 'abc' throws
                // FormatException and '40000' throws OverflowException, and either one sets
                // StaffCode to InvalidNumber. The raw text is kept in every case.
                if (value == StaffCode.ToString())
                {
                    return;
                }
                try
                {
                    StaffCode = Convert.ToInt16(value);
                }
                catch (Exception)
                {
                    StaffCode = GlobalUtilities.InvalidNumber;
                }
                _staffCodeText = value;
            }
        }

        public SearchMode StaffSearchMode
        {
            get { return _searchMode; }

            set { _searchMode = value; }
        }

        public int MinStaffNameLength
        {
            get { return 1; }
        }

        public int MaxStaffNameLength
        {
            get { return 128; }
        }

        public Expression<Func<Staff, bool>> Predicate
        {
            get
            {
                // Every query is limited to FirmId. The conditions below are added with And, so
                // each one narrows the result further.
                Expression<Func<Staff, bool>> predicate = PredicateBuilder.Make<Staff>(s => s.FirmId == FirmId);
                // DEFAULT STAFF CHECK

                if (!_includeDefaultStaff)
                {
                    predicate = predicate.And<Staff>(s => s.StaffName !=
                                                          StringResource.DefaultStaffName);
                }

                // BY STAFF NAME CHECK

                if (_searchMode == SearchMode.Name)
                {
                    // 'All' adds only StaffId > 0. An option string that matches no case in the
                    // switch adds nothing, which leaves only the firm and default-staff
                    // conditions.
                    if (_staffNameSearchOption.Equals("All"))
                    {
                        predicate = predicate.And<Staff>(v => v.StaffId > 0);
                    }
                    else
                    {
                        switch (_staffNameSearchOption)
                        {
                            case "Exactly matches with":
                                predicate = predicate.And<Staff>(v => v.StaffName.Equals(StaffName));
                                break;
                            case "Starts with":
                                predicate = predicate.And<Staff>(v => v.StaffName.StartsWith(StaffName));
                                break;
                            case "Contains":
                                predicate = predicate.And<Staff>(v => v.StaffName.Contains(StaffName));
                                break;
                            case "Ends with":
                                predicate = predicate.And<Staff>(v => v.StaffName.EndsWith(StaffName));
                                break;
                        }
                    }
                }

                else if (_searchMode == SearchMode.Code)
                {
                    // Code mode compares StaffCode for equality; StaffName and the search option
                    // play no part.
                    predicate = predicate.And<Staff>(v => v.StaffCode == StaffCode);
                }
                return predicate;
            }
        }

        #endregion

        #region Constructors

        public StaffFilter()
        {
        }

        #endregion

        #region Private Variables

        private string _staffName = string.Empty;
        private string _staffCodeText = string.Empty;
        private SearchMode _searchMode;
        /// <summary>
        /// The option starts at 'All', and Name is the first SearchMode member. A new filter
        /// therefore validates nothing and matches every staff member of the firm with StaffId
        /// above zero, except the default one.
        /// </summary>
        private string _staffNameSearchOption = "All";
        private bool _includeDefaultStaff;
        private List<string> _nonEditableProperties = new List<string>();

        #endregion

        #region Private Constants

        /// <summary>
        /// The order of this array sets the order in which IsValid reports errors; a property left
        /// out here is never validated.
        /// </summary>
        private static readonly string[] ValidatedProperties = new[] {"StaffName", "StaffCode"};

        #endregion

        public enum SearchMode
        {
            Name,
            Code
        } ;
    }
}
