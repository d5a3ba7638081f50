/*
 * Holds the criteria for searching bills and turns them into LINQ expression predicates over Bill
 * and BillItemDetail. The text properties take raw input for bill numbers and dates and parse it
 * into the typed fields. When parsing fails they store GlobalUtilities.InvalidNumber or
 * InvalidDate, so validation can report the entry while the text getter still shows what was
 * typed. Predicates pairs the year, date-range and optional number-range conditions with the staff
 * conditions. IsValid runs GetValidationError over a fixed list of property names, and a list of
 * marker strings records which criteria may not be edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using System.Linq.Expressions;


namespace BelraRix.StoreAssistant.Core.Filter
{
    public class BillFilter : ModelBase
    {
        /// <summary>
        /// Reused backing list: the Predicates getter clears and refills this same instance on
        /// every read, so a list returned earlier changes on the next read.
        /// </summary>
        private List<Expression<Func<Bill, bool>>> _predicates = new List<Expression<Func<Bill, bool>>>();

        #region Public Properties

        /// <summary>
        /// Its FYInfoId restricts DefaultPredicate, and its Contains check bounds both dates in
        /// ValidateFromBillDate and ValidateToBillDate.
        /// </summary>
        public FYInfo FYInfo { get; set; }

        /// <summary>
        /// While false, DefaultPredicate leaves out the bill number bounds and GetValidationError
        /// skips validating them.
        /// </summary>
        private bool _isBillNumberRangeSpecified;

        /// <summary>
        /// Inclusive upper bound of the bill number range in DefaultPredicate; it holds
        /// GlobalUtilities.InvalidNumber after text that cannot be parsed is entered.
        /// </summary>
        private long _toBillNumber; public long ToBillNumber { get { return _toBillNumber; } set { _toBillNumber = value; } }
        /// <summary>
        /// Text view of ToBillNumber: while the number is valid the getter returns its digits,
        /// otherwise it returns the raw text last typed, so a bad entry stays visible.
        /// </summary>
        public string ToBillNumberText
        {
            get
            {
                if (ToBillNumber != GlobalUtilities.InvalidNumber)
                {
                    return ToBillNumber.ToString();
                }
                return _toBillNumberText;
            }
            set
            {
                // Re-entering text that already matches the stored number changes nothing, and the
                // stored raw text is left as it was.
                if (value == ToBillNumber.ToString())
                {
                    return;
                }

                // Convert.ToInt64 throws on non-numeric or out-of-range text. For example, "12a"
                // or a 20-digit value both leave ToBillNumber at InvalidNumber, while the getter
                // keeps returning that text.
                try
                {
                    ToBillNumber = Convert.ToInt64(value);
                }
                catch (Exception)
                {
                    ToBillNumber = GlobalUtilities.InvalidNumber;
                }

                // Stored after parsing whatever the outcome, so the getter can fall back to it
                // while the number is invalid.
                _toBillNumberText = value;
            }
        }
        private long _fromBillNumber;
        /// <summary>
        /// Inclusive lower bound of the bill number range in DefaultPredicate.
        /// </summary>
        public long FromBillNumber { get { return _fromBillNumber; } set { _fromBillNumber = value; } }
        
        /// <summary>
        /// Same parse-and-fallback scheme as ToBillNumberText, applied to FromBillNumber.
        /// </summary>
        public string FromBillNumberText
        {
            get
            {
                if (FromBillNumber != GlobalUtilities.InvalidNumber)
                {
                    return FromBillNumber.ToString();
                }
                return _fromBillNumberText;
            }
            set
            {
                if (value == FromBillNumber.ToString())
                {
                    return;
                }

                // A parse failure marks FromBillNumber with InvalidNumber, which
                // ValidateFromBillNumber then reports.
                try
                {
                    FromBillNumber = Convert.ToInt64(value);
                }
                catch (Exception)
                {
                    FromBillNumber = GlobalUtilities.InvalidNumber;
                }
                _fromBillNumberText = value;
            }
        }
        

        /// <summary>
        /// Inclusive upper bound for BillDate in DefaultPredicate; set to
        /// GlobalUtilities.InvalidDate when the date text cannot be read.
        /// </summary>
        DateTime _toBillDate = default(DateTime); public DateTime ToBillDate { get { return _toBillDate; } set { _toBillDate = value; } }
        /// <summary>
        /// The getter shows the date through ToStringInDDMMYYYYFormat while it is valid, else the
        /// raw text that failed to parse.
        /// </summary>
        public string ToBillDateText
        {
            get
            {
                if (_toBillDate.Equals(GlobalUtilities.InvalidDate))
                {
                    return _toBillDateText;
                }
                return _toBillDate.ToStringInDDMMYYYYFormat();
            }

            set
            {
                if (value == _toBillDate.ToString())
                {
                    return;
                }

                try
                {
                    // GetDateFromText gives null for text it cannot read; both null and any
                    // exception map to InvalidDate, which ValidateToBillDate then reports.
                    DateTime? date = GlobalUtilities.GetDateFromText(value);
                    if (date != null)
                    {
                        _toBillDate = date.Value;
                    }
                    else
                    {
                        _toBillDate = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _toBillDate = GlobalUtilities.InvalidDate;
                }

                // Kept for the getter, which returns it only while the date is invalid.
                _toBillDateText = value;
            }
        }


        /// <summary>
        /// Inclusive lower bound for BillDate in DefaultPredicate.
        /// </summary>
        DateTime _fromBillDate = default(DateTime); public DateTime FromBillDate { get { return _fromBillDate; } set { _fromBillDate = value; } }

        public string FromBillDateText
        {
            get
            {
                if (_fromBillDate.Equals(GlobalUtilities.InvalidDate))
                {
                    return _fromBillDateText;
                }
                return _fromBillDate.ToStringInDDMMYYYYFormat();
            }

            set
            {
                if (value == _fromBillDate.ToString())
                {
                    return;
                }

                // Here the raw text is stored before parsing, unlike the To side; the result is
                // the same because parse failures are caught.
                _fromBillDateText = value;

                try
                {
                    DateTime? date = GlobalUtilities.GetDateFromText(value);
                    if (date != null)
                    {
                        _fromBillDate = date.Value;
                    }
                    else
                    {
                        _fromBillDate = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _fromBillDate = GlobalUtilities.InvalidDate;
                }
            }
        }

        /// <summary>
        /// Raw texts last typed into the four text properties, returned only while the matching
        /// typed value is invalid.
        /// </summary>
        string _toBillDateText = "";
        string _fromBillDateText = "";
        string _toBillNumberText = String.Empty;
        string _fromBillNumberText = String.Empty;

        #region ItemSearchMode
        /// <summary>
        /// Whether an item search uses an item code; this class only stores the value and copies it
        /// in CloneFrom.
        /// </summary>
        public enum SearchMode
        {
            WithItemCode,
            WithoutItemCode
        }
        private SearchMode _searchMode = SearchMode.WithoutItemCode; public SearchMode ItemSearchMode { get { return _searchMode; } set { _searchMode = value; } }
        #endregion

        /// <summary>
        /// CloneFrom assigns the source's list reference, so a cloned filter shares the same List
        /// object.
        /// </summary>
        private List<Lot> _lots = new List<Lot>(); public List<Lot> Lots { get { return _lots; } set { _lots = value; } }

        /// <summary>
        /// Returns DefaultPredicate and StaffPredicate as two separate expressions, rebuilt on each
        /// read, rather than one combined expression.
        /// </summary>
        public List<Expression<Func<Bill, bool>>> Predicates
        {
            get
            {
                _predicates.Clear();

                _predicates.Add(DefaultPredicate);
                _predicates.Add(StaffPredicate);
                return _predicates;
            }
        }

        /// <summary>
        /// A zero ItemVarietyDistributionDetailId adds no id condition and leaves the predicate as
        /// PredicateBuilder.Make returns it; any other value restricts BillItemDetail rows to that
        /// id.
        /// </summary>
        public Expression<Func<BillItemDetail, bool>> BillItemDetailPredicate
        {
            get
            {
                Expression<Func<BillItemDetail, bool>> predicate = PredicateBuilder.Make<BillItemDetail>();

                if (ItemVarietyDistributionDetailId != 0)
                {
                    // The lambda reads the property through this filter instance, so the id used
                    // is the one held when the expression is evaluated, not when it is built.
                    predicate = PredicateBuilder.Make<BillItemDetail>(b => b.ItemVarietyDistributionDetailId == ItemVarietyDistributionDetailId);
                }

                return predicate;
            }
        }

        /// <summary>
        /// ANDs the financial-year match with an inclusive BillDate range, and adds an inclusive
        /// BillNumber range only when IsBillNumberRangeSpecified is set. For example, a range of
        /// 100 to 150 keeps bills numbered 100 through 150, both ends included.
        /// </summary>
        public Expression<Func<Bill, bool>> DefaultPredicate
        {
            get
            {
                // These lambdas reference this filter's properties, so later changes to the filter
                // are seen by an expression obtained earlier.
                Expression<Func<Bill, bool>> predicate = PredicateBuilder.Make<Bill>(b => b.FYInfoId == FYInfo.FYInfoId);
                predicate = predicate.And(l => l.BillDate >= FromBillDate);
                predicate = predicate.And(l => l.BillDate <= ToBillDate);

                if(_isBillNumberRangeSpecified)
                {
                    predicate = predicate.And(l => l.BillNumber >= FromBillNumber);
                    predicate = predicate.And(l => l.BillNumber <= ToBillNumber);
                }

                return predicate;
            }
        }
        
        private string _enteredItemCode = String.Empty; 
        /// <summary>
        /// Copied by CloneFrom, but not read by any predicate in this class.
        /// </summary>
        public string EnteredItemCode { get { return _enteredItemCode; } set { if (_enteredItemCode.Equals(value)) return; _enteredItemCode = value;} }

        /// <summary>
        /// Drives BillItemDetailPredicate; CloneFrom does not copy it.
        /// </summary>
        private long _itemVarietyDistributionDetailId; public long ItemVarietyDistributionDetailId { get { return _itemVarietyDistributionDetailId; } set { _itemVarietyDistributionDetailId = value; } }
        private BillItemDetail _billItemDetail; public BillItemDetail BillItemDetail { get { return _billItemDetail; } set { _billItemDetail = value; } }

        /// <summary>
        /// ORs one StaffId equality per entry in StaffIds, so a bill matches if it belongs to any
        /// listed staff id. For ids 3 and 7 the result is Make() OR StaffId == 3 OR StaffId == 7;
        /// with an empty list it is whatever PredicateBuilder.Make&lt;Bill&gt;() returns.
        /// </summary>
        public Expression<Func<Bill, bool>> StaffPredicate
        {
            get
            {
                Expression<Func<Bill, bool>> predicate = PredicateBuilder.Make<Bill>();
                foreach (var staffId in _staffIds)
                {
                    // Copying into a local gives each lambda its own captured value inside the
                    // expression tree.
                    long temp = staffId;
                    predicate = predicate.Or(i => i.StaffId == temp);
                }

                return predicate;
            }
        }

        /// <summary>
        /// The setter replaces the list reference; CloneFrom gives the clone the list that
        /// ItemWiseCopy returns.
        /// </summary>
        private List<long> _staffIds = new List<long>(); public List<long> StaffIds { get { return _staffIds; } set { _staffIds = value; } }
        
        #endregion Public Properties

        /// <summary>
        /// Copies the search criteria from the source. Lots and the marker list are shared by
        /// reference, so changing a CanEdit flag on either filter changes both, while StaffIds gets
        /// the list ItemWiseCopy returns. IsBillNumberRangeSpecified,
        /// ItemVarietyDistributionDetailId, BillItemDetail and the raw text fields are not copied,
        /// so the clone keeps its own values for them.
        /// </summary>
        public void CloneFrom(ref BillFilter srcBillFilter)
        {
            FYInfo = srcBillFilter.FYInfo;
            FromBillDate = srcBillFilter.FromBillDate;
            ToBillDate = srcBillFilter.ToBillDate;
            FromBillNumber = srcBillFilter.FromBillNumber;
            ToBillNumber = srcBillFilter.ToBillNumber;
            EnteredItemCode = srcBillFilter.EnteredItemCode;
            StaffIds = srcBillFilter.StaffIds.ItemWiseCopy();
            Lots = srcBillFilter.Lots;
            ItemSearchMode = srcBillFilter.ItemSearchMode;
            _nonEditableProperties = srcBillFilter._nonEditableProperties;
        }

        #region Private Functions
        /// <summary>
        /// Setting this brings the bill number bounds into DefaultPredicate and into validation.
        /// </summary>
        public bool IsBillNumberRangeSpecified
        {
            get
            {
                return _isBillNumberRangeSpecified;
            }
            set
            {
                _isBillNumberRangeSpecified = value;
            }
        }

        #region Validation
        /// <summary>
        /// Returns the to-number message when parsing failed, when the getter's text fails
        /// IsNumeric(true, false), or when the number is negative; null means valid. All three
        /// checks give the same message.
        /// </summary>
        string ValidateToBillNumber()
        {
            if (ToBillNumber == GlobalUtilities.InvalidNumber)
            {
                return (StringResource.Error_BillFilter_InvalidToBillNumber);
            }

            //Only numbers
            if (!ToBillNumberText.IsNumeric(true, false))
            {
                return (StringResource.Error_BillFilter_InvalidToBillNumber);
            }

            if (ToBillNumber < 0)
            {
                return (StringResource.Error_BillFilter_InvalidToBillNumber);
            }

            return null;
        }

        /// <summary>
        /// Same three checks as ValidateToBillNumber, applied to the lower bound and returning the
        /// from-number message.
        /// </summary>
        string ValidateFromBillNumber()
        {
            if (FromBillNumber == GlobalUtilities.InvalidNumber)
            {
                return (StringResource.Error_BillFilter_InvalidFromBillNumber);
            }

            //Only numbers
            if (!FromBillNumberText.IsNumeric(true, false))
            {
                return (StringResource.Error_BillFilter_InvalidFromBillNumber);
            }

            if (FromBillNumber < 0)
            {
                return (StringResource.Error_BillFilter_InvalidFromBillNumber);
            }

            return null;
        }

        /// <summary>
        /// Rejects an unparsed date first, then a date that FYInfo.Contains does not accept; null
        /// means valid.
        /// </summary>
        string ValidateToBillDate()
        {
            if(_toBillDate == GlobalUtilities.InvalidDate)
            {
                return(StringResource.Error_BillFilter_InvalidToBillDate);
            }

            //Date should be within the current FYInfo Period
            if(!FYInfo.Contains(_toBillDate))
            {
                return (StringResource.Error_BillFilter_ToBillDateOutOfCurrentFYInfo);
            }

            return null;
        }

        /// <summary>
        /// Same two checks for the lower date bound, with the from-date messages.
        /// </summary>
        string ValidateFromBillDate()
        {
            if (_fromBillDate == GlobalUtilities.InvalidDate)
            {
                return (StringResource.Error_BillFilter_InvalidFromBillDate);
            }

            //Date should be within the current FYInfo Period
            if (!FYInfo.Contains(_fromBillDate))
            {
                return (StringResource.Error_BillFilter_FromBillDateOutOfCurrentFYInfo);
            }

            return null;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Names that GetValidationError answers for; IsValid walks them in this order, so errors
        /// are listed as from-date, to-date, from-number, to-number.
        /// </summary>
        static readonly string[] ValidatedProperties = new string[] 
        { 
            "FromBillDate", 
            "ToBillDate", 
            "FromBillNumber", 
            "ToBillNumber"
        };

        /// <summary>
        /// Names outside ValidatedProperties give null, and so do the bill numbers while
        /// IsBillNumberRangeSpecified is false; null means no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string result = null;

            switch (propertyName)
            {
                case "ToBillDate":
                    result = ValidateToBillDate();
                    break;
                case "FromBillDate":
                    result = ValidateFromBillDate();
                    break;
                case "FromBillNumber":
                    if (_isBillNumberRangeSpecified)
                    {
                        result = ValidateFromBillNumber();
                    }
                    break;
                case "ToBillNumber":
                    if (_isBillNumberRangeSpecified)
                    {
                        result = ValidateToBillNumber();
                    }
                    break;
            }

            return result;

        }

        /// <summary>
        /// Clears the caller's list, which must not be null, then adds one message per failing
        /// property and returns true only when none failed; with the range flag off, only the two
        /// dates can fail.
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

        public void SetDefaultValues()
        {
        }

        #region CanEditItem
        /// <summary>
        /// Editability is stored as marker strings in _nonEditableProperties: setting false adds
        /// the key once, setting true removes every copy, and the getter is true while the key is
        /// absent.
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

        #region CanEditItemCode
        /// <summary>
        /// Same marker scheme, with the key ItemCode.
        /// </summary>
        public bool CanEditItemCode
        {
            get
            {
                return (!_nonEditableProperties.Contains("ItemCode"));
            }

            set
            {
                if (!value)
                {
                    string propetyName = "ItemCode";

                    if (!_nonEditableProperties.Contains(propetyName))
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }

                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals("ItemCode"));
                }
            }
        }
        #endregion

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

        #region CanEditBillNumber
        /// <summary>
        /// Same marker scheme, with the key BillNumber.
        /// </summary>
        public bool CanEditBillNumber
        {
            get
            {
                return (!_nonEditableProperties.Contains("BillNumber"));
            }

            set
            {
                if (!value)
                {
                    string propetyName = "BillNumber";

                    if (!_nonEditableProperties.Contains(propetyName))
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }

                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals("BillNumber"));
                }
            }
        }
        #endregion

        #region CanEditBillDate
        /// <summary>
        /// Same marker scheme, with the key BillDate.
        /// </summary>
        public bool CanEditBillDate
        {
            get
            {
                return (!_nonEditableProperties.Contains("BillDate"));
            }

            set
            {
                if (!value)
                {
                    string propetyName = "BillDate";

                    if (!_nonEditableProperties.Contains(propetyName))
                    {
                        _nonEditableProperties.Add(propetyName);
                    }
                }

                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals("BillDate"));
                }
            }
        }
        #endregion

        /// <summary>
        /// Keys of criteria that may not be edited; CloneFrom hands this same list object to the
        /// clone.
        /// </summary>
        List<string> _nonEditableProperties = new List<string>();

        #endregion
    }
    #endregion


}
