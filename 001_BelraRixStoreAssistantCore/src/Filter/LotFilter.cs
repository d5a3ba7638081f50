/*
 * Holds the search criteria for lots and turns them into LINQ expression predicates over Lot.
 * Numeric and date bounds arrive as text through the *Text properties, which parse into the typed
 * fields and fall back to GlobalUtilities.InvalidNumber or InvalidDate on bad input while keeping
 * the raw text for display. Predicates pairs an item-and-range expression with a vendor OR
 * expression; price and quantity bounds apply only while their Is…RangeSpecified flag is true, and
 * date bounds whenever they are not InvalidDate. IsValid runs GetValidationError over the fixed
 * ValidatedProperties list, and the date checks go through FYInfo, so it must be assigned before
 * validating.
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
    /// State set through the *Text setters and range flags is read by Predicates and IsValid;
    /// CloneFrom copies that state from another instance.
    /// </summary>
    public class LotFilter : ModelBase
    {
        private bool _isItemCodeSpecified = false;
        /// <summary>
        /// Each Is…RangeSpecified flag gates both its pair of bounds in DefaultPredicate and their
        /// checks in GetValidationError; the three flags start false, so the bounds below, 0.0 by
        /// default, are ignored until a flag is set.
        /// </summary>
        private bool _isPurchasePriceRangeSpecified = false;
        private double _toPurchasePrice = 0.0;
        private double _fromPurchasePrice = 0.0;
        private bool _isSellingPriceRangeSpecified = false;
        private double _toSellingPrice = 0.0;
        private double _fromSellingPrice = 0.0;
        private bool _isQuantityRangeSpecified = false;
        private double _toQuantity = 0.0;
        private double _fromQuantity = 0.0;
        /// <summary>
        /// Raw user text for each bound, returned by the matching *Text getter only while the
        /// numeric value holds GlobalUtilities.InvalidNumber.
        /// </summary>
        private String _toPurchasePriceText = String.Empty;        
        private String _fromPurchasePriceText = String.Empty;
        private String _toSellingPriceText = String.Empty;        
        private String _fromSellingPriceText = String.Empty;        
        /// <summary>
        /// A single list reused by the Predicates getter, which clears and refills it on every
        /// read.
        /// </summary>
        private List<Expression<Func<Lot, bool>>> _predicates = new List<Expression<Func<Lot, bool>>>();
        private List<long> _vendorIds = new List<Int64>();
        /// <summary>
        /// Lot date bounds start as default(DateTime); the predicate and validators compare them
        /// with GlobalUtilities.InvalidDate rather than with this default.
        /// </summary>
        private DateTime _toLotDate = default(DateTime);
        private DateTime _fromLotDate = default(DateTime);
        private long _itemVarietyDistributionDetailId;
        private String _toLotDateText = "";
        private String _fromLotDateText = "";
        private String _toQuantityText = string.Empty;
        private String _fromQuantityText = string.Empty;
        private bool _excludeHidden = false;
        // new in lot partitioning enhancement.
        private string _enteredItemCode = String.Empty;
        /// <summary>
        /// Names of properties marked non-editable; each CanEdit* property is true exactly when its
        /// own name is absent from this list.
        /// </summary>
        private List<string> _nonEditableProperties = new List<string>();

        public LotFilter(bool excludeHidden)
        {
            ExcludeHidden = excludeHidden;
        }

        /// <summary>
        /// Copies filter state from srcLotFilter onto this instance, setting each numeric value
        /// before its text so that the text setter finds a matching value and returns early instead
        /// of parsing again.
        /// </summary>
        public void CloneFrom(ref LotFilter srcLotFilter)
        {
            FYInfo = srcLotFilter.FYInfo;
            ItemId = srcLotFilter.ItemId;

            // Example: a source with ToPurchasePrice 12.5 yields the text "12.5", which already
            // matches the copied value, so nothing is parsed; a source holding InvalidNumber with
            // raw text "abc" parses "abc" again, fails again and keeps "abc".
            IsPurchasePriceRangeSpecified = srcLotFilter.IsPurchasePriceRangeSpecified;
            ToPurchasePrice = srcLotFilter.ToPurchasePrice;
            ToPurchasePriceText = srcLotFilter.ToPurchasePriceText;
            FromPurchasePrice = srcLotFilter.FromPurchasePrice; 
            FromPurchasePriceText = srcLotFilter.FromPurchasePriceText;
            

            IsSellingPriceRangeSpecified = srcLotFilter.IsSellingPriceRangeSpecified;
            ToSellingPrice = srcLotFilter.ToSellingPrice;
            ToSellingPriceText = srcLotFilter.ToSellingPriceText;
            FromSellingPrice = srcLotFilter.FromSellingPrice;
            FromSellingPriceText = srcLotFilter.FromSellingPriceText;


            IsQuantityRangeSpecified = srcLotFilter.IsQuantityRangeSpecified;            
            ToQuantity = srcLotFilter.ToQuantity;
            ToQuantityText = srcLotFilter.ToQuantityText;
            FromQuantity = srcLotFilter.FromQuantity;            
            FromQuantityText = srcLotFilter.FromQuantityText;

            // VendorIds receives the source's list object itself, so afterwards both filters share
            // one vendor list and an id added through either shows in both.
            VendorIds = srcLotFilter.VendorIds;
            ToLotDate = srcLotFilter.ToLotDate;
            ToLotDateText = srcLotFilter.ToLotDateText;
            FromLotDate = srcLotFilter.FromLotDate;
            FromLotDateText = srcLotFilter.FromLotDateText;

            ExcludeHidden = srcLotFilter.ExcludeHidden;

            EnteredItemCode = srcLotFilter.EnteredItemCode;
            IsItemCodeSpecified = srcLotFilter.IsItemCodeSpecified;

            EnteredItemCode = srcLotFilter.EnteredItemCode;
            // The non-editable list is shared the same way, so setting CanEditFromLotDate or
            // CanEditToLotDate on one filter also changes the other.
            _nonEditableProperties = srcLotFilter._nonEditableProperties;
        }

        #region Properties
        #region FilterColdProperties
        /// <summary>
        /// Read by the lot date validators through FYInfo.Contains; CloneFrom also copies it.
        /// </summary>
        public FYInfo FYInfo { get; set; }
        /// <summary>
        /// Every expression built by DefaultPredicate requires Lot.ItemId to equal this value.
        /// </summary>
        public Int64 ItemId { get; set; }
        public bool IsItemCodeSpecified
        {
            get { return _isItemCodeSpecified; }
            set { _isItemCodeSpecified = value; }
        }

        public bool IsPurchasePriceRangeSpecified
        {
            get { return _isPurchasePriceRangeSpecified; }
            set { _isPurchasePriceRangeSpecified = value; }
        }
        public double ToPurchasePrice
        {
            get { return _toPurchasePrice; }
            set { _toPurchasePrice = value; }
        }
        /// <summary>
        /// Text view of ToPurchasePrice: the getter shows the parsed number while it is valid and
        /// the raw text otherwise, so a bad entry stays visible for correction.
        /// </summary>
        public String ToPurchasePriceText
        {
            get
            {
                if (ToPurchasePrice != GlobalUtilities.InvalidNumber)
                    return ToPurchasePrice.ToString();
                else return _toPurchasePriceText;
            }
            set
            {
                // Skips parsing when the text already equals the current number's string form; the
                // raw-text field then keeps its old content, which the getter does not show while
                // the number is valid.
                if (value == ToPurchasePrice.ToString()) return;
                try
                {
                    ToPurchasePrice = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    // Marks the bound invalid instead of throwing, so the problem is reported
                    // later by ValidateToPurchasePrice.
                    ToPurchasePrice = GlobalUtilities.InvalidNumber;
                }

                // Stored after parsing whether or not it succeeded, so the getter can show it
                // while the value is InvalidNumber.
                _toPurchasePriceText = value;
            }
        }
        public double FromPurchasePrice
        {
            get { return _fromPurchasePrice; }
            set { _fromPurchasePrice = value; }
        }
        /// <summary>
        /// Same parse-and-fallback pattern as ToPurchasePriceText, for the lower purchase-price
        /// bound.
        /// </summary>
        public String FromPurchasePriceText
        {
            get
            {
                if (FromPurchasePrice != GlobalUtilities.InvalidNumber)
                    return FromPurchasePrice.ToString();
                else return _fromPurchasePriceText;
            }
            set
            {
                if (value == FromPurchasePrice.ToString()) return;
                try
                {
                    FromPurchasePrice = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    FromPurchasePrice = GlobalUtilities.InvalidNumber;
                }

                _fromPurchasePriceText = value;
            }
        }




        public bool IsSellingPriceRangeSpecified
        {
            get { return _isSellingPriceRangeSpecified; }
            set { _isSellingPriceRangeSpecified = value; }
        }
        public double ToSellingPrice
        {
            get { return _toSellingPrice; }
            set { _toSellingPrice = value; }
        }
        /// <summary>
        /// Same parse-and-fallback pattern as ToPurchasePriceText, for the upper selling-price
        /// bound.
        /// </summary>
        public String ToSellingPriceText
        {
            get
            {
                if (ToSellingPrice != GlobalUtilities.InvalidNumber)
                    return ToSellingPrice.ToString();
                else return _toSellingPriceText;
            }
            set
            {
                if (value == ToSellingPrice.ToString()) return;
                try
                {
                    ToSellingPrice = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    ToSellingPrice = GlobalUtilities.InvalidNumber;
                }

                _toSellingPriceText = value;
            }
        }
        public double FromSellingPrice
        {
            get { return _fromSellingPrice; }
            set { _fromSellingPrice = value; }
        }
        /// <summary>
        /// Same parse-and-fallback pattern as ToPurchasePriceText, for the lower selling-price
        /// bound.
        /// </summary>
        public String FromSellingPriceText
        {
            get
            {
                if (FromSellingPrice != GlobalUtilities.InvalidNumber)
                    return FromSellingPrice.ToString();
                else return _fromSellingPriceText;
            }
            set
            {
                if (value == FromSellingPrice.ToString()) return;
                try
                {
                    FromSellingPrice = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    FromSellingPrice = GlobalUtilities.InvalidNumber;
                }

                _fromSellingPriceText = value;
            }
        }



        public bool IsQuantityRangeSpecified
        {
            get { return _isQuantityRangeSpecified; }
            set { _isQuantityRangeSpecified = value; }
        }
        public double ToQuantity
        {
            get { return _toQuantity; }
            set { _toQuantity = value; }
        }
        /// <summary>
        /// Same parse-and-fallback pattern as ToPurchasePriceText, for the upper quantity bound.
        /// </summary>
        public String ToQuantityText
        {
            get
            {
                if (ToQuantity != GlobalUtilities.InvalidNumber)
                    return ToQuantity.ToString();
                else return _toQuantityText;
            }
            set
            {
                if (value == ToQuantity.ToString()) return;
                try
                {
                    ToQuantity = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    ToQuantity = GlobalUtilities.InvalidNumber;
                }

                _toQuantityText = value;
            }
        }
        public double FromQuantity
        {
            get { return _fromQuantity; }
            set { _fromQuantity = value; }
        }
        /// <summary>
        /// Same parse-and-fallback pattern as ToPurchasePriceText, for the lower quantity bound.
        /// </summary>
        public String FromQuantityText
        {
            get
            {
                if (FromQuantity != GlobalUtilities.InvalidNumber)
                    return FromQuantity.ToString();
                else return _fromQuantityText;
            }
            set
            {
                if (value == FromQuantity.ToString()) return;
                try
                {
                    FromQuantity = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    FromQuantity = GlobalUtilities.InvalidNumber;
                }

                _fromQuantityText = value;
            }
        }


        /// <summary>
        /// The setter replaces the list reference outright; VendorPredicate reads whichever list is
        /// current when it is built.
        /// </summary>
        public List<Int64> VendorIds
        {
            get { return _vendorIds; }
            set { _vendorIds = value; }
        }

        public DateTime ToLotDate
        {
            get { return _toLotDate; }
            set { _toLotDate = value; }
        }

        /// <summary>
        /// While the date is InvalidDate the getter returns the raw text, so an unparsable entry
        /// stays visible; a parsed date is shown through ToStringInDDMMYYYYFormat.
        /// </summary>
        public String ToLotDateText
        {
            get
            {
                if (_toLotDate.Equals(GlobalUtilities.InvalidDate)) return _toLotDateText;
                else return _toLotDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                if (value == _toLotDate.ToString()) return;

                // Raw text is saved before parsing so it is kept even when parsing fails or
                // throws.
                _toLotDateText = value;
                try
                {
                    // A null result from GetDateFromText and an exception both set InvalidDate,
                    // which the getter and ValidateToLotDate treat as unparsed input.
                    Nullable<DateTime> testDate = GlobalUtilities.GetDateFromText(value);
                    if (testDate.HasValue)
                    {
                        _toLotDate = (DateTime)testDate;
                    }
                    else
                        _toLotDate = GlobalUtilities.InvalidDate;
                }
                catch (Exception)
                {
                    _toLotDate = GlobalUtilities.InvalidDate;
                }
            }
        }

        public DateTime FromLotDate
        {
            get { return _fromLotDate; }
            set { _fromLotDate = value; }
        }

        /// <summary>
        /// Same save-then-parse pattern as ToLotDateText, for the lower lot date bound.
        /// </summary>
        public String FromLotDateText
        {
            get
            {
                if (_fromLotDate.Equals(GlobalUtilities.InvalidDate)) return _fromLotDateText;
                else return _fromLotDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                if (value == _fromLotDate.ToString()) return;

                _fromLotDateText = value;               
                try
                {
                    Nullable<DateTime> testDate = GlobalUtilities.GetDateFromText(value);
                    if (testDate.HasValue)
                    {
                        _fromLotDate = (DateTime)testDate;
                    }
                    else
                        _fromLotDate = GlobalUtilities.InvalidDate;
                }
                catch (Exception)
                {
                    _fromLotDate = GlobalUtilities.InvalidDate;
                }
            }
        }

        /// <summary>
        /// When true, DefaultPredicate adds an IsHidden == false condition; the constructor sets
        /// it.
        /// </summary>
        public bool ExcludeHidden
        {
            get { return _excludeHidden; }
            set { _excludeHidden = value; }
        }

        #region New in Lot Partitioning Enhancement
        /// <summary>
        /// The assignment is skipped when the new value equals the current code.
        /// </summary>
        public string EnteredItemCode
        {
            get { return _enteredItemCode; }
            set
            {
            if (_enteredItemCode.Equals(value)) return;               
            _enteredItemCode = value;               
            }
        }
        public Int64 ItemVarietyDistributionDetailId
        {
            get { return _itemVarietyDistributionDetailId; }
            set
            {
                _itemVarietyDistributionDetailId = value;                
            }
        }
        #endregion New in Lot Partitioning
        #endregion        

        #region WhereClause
        /// <summary>
        /// Returns two expressions in fixed order, DefaultPredicate then VendorPredicate; the same
        /// list instance comes back on each read, so a list obtained earlier is cleared and rebuilt
        /// by the next read.
        /// </summary>
        public List<Expression<Func<Lot, bool>>> Predicates
        {
            get
            {
                _predicates.Clear();
                _predicates.Add(DefaultPredicate);
                _predicates.Add(VendorPredicate);
                return _predicates;
            }
        }

        /// <summary>
        /// Builds an AND chain that starts from the ItemId match and adds each active bound in
        /// turn.
        /// </summary>
        private Expression<Func<Lot, bool>> DefaultPredicate
        {
            get
            {
                // The lambdas capture this instance, so the expression refers to the filter's
                // properties instead of holding copies of their current values.
                Expression<Func<Lot, bool>> query = PredicateBuilder.Make<Lot>(i =>
                       (i.ItemId == ItemId)                        
                    );
                // Each date bound is applied on its own whenever it is not InvalidDate, with no
                // flag involved, and both bounds are inclusive.
                if (FromLotDate != GlobalUtilities.InvalidDate)
                    query = PredicateBuilder.And<Lot>(query, l => l.LotDate >= FromLotDate);
                if (ToLotDate != GlobalUtilities.InvalidDate)
                    query = PredicateBuilder.And<Lot>(query, l => l.LotDate <= ToLotDate);
                // Both ends are inclusive: with From 10 and To 20, lots priced 10, 15 or 20 match
                // and 9.99 does not; with From 20 and To 10 no lot can satisfy both conditions.
                if (_isPurchasePriceRangeSpecified)
                {
                    query = PredicateBuilder.And<Lot>(query, l => l.PurchasePrice >= FromPurchasePrice);
                    query = PredicateBuilder.And<Lot>(query, l => l.PurchasePrice <= ToPurchasePrice);
                }
                if (_isSellingPriceRangeSpecified)
                {
                    query = PredicateBuilder.And<Lot>(query, l => l.SellingPrice >= FromSellingPrice);
                    query = PredicateBuilder.And<Lot>(query, l => l.SellingPrice <= ToSellingPrice);
                }
                // The quantity range is tested against QuantityOrdered.
                if (_isQuantityRangeSpecified)
                {
                    query = PredicateBuilder.And<Lot>(query, l => l.QuantityOrdered >= FromQuantity);
                    query = PredicateBuilder.And<Lot>(query, l => l.QuantityOrdered <= ToQuantity);
                }
                if (ExcludeHidden)
                    query = PredicateBuilder.And<Lot>(query, l => l.IsHidden == false);
                return query;
            }
        }

        /// <summary>
        /// Adds one OR term per vendor id onto the starting expression from
        /// PredicateBuilder.Make&lt;Lot&gt;(), so a lot passes when its VendorId equals any listed
        /// id.
        /// </summary>
        public Expression<Func<Lot, bool>> VendorPredicate
        {
            get
            {
                Expression<Func<Lot, bool>> query = PredicateBuilder.Make<Lot>();
                foreach (long temp in _vendorIds)
                    query = PredicateBuilder.Or<Lot>(query, i => (i.VendorId == temp));
                return query;
            }
        }
        #endregion
        #endregion

        #region Private Use Methods
        /// <summary>
        /// Property names that IsValid checks, in the order its errors are reported;
        /// GetValidationError returns null for any other name.
        /// </summary>
        static readonly String[] ValidatedProperties = 
        { 
            "FromLotDate", "ToLotDate", 
            "FromPurchasePrice", "ToPurchasePrice", 
            "FromSellingPrice", "ToSellingPrice", 
            "ToQuantity", "FromQuantity" 
        };

        /// <summary>
        /// Returns null when valid and an error resource string otherwise; the bound fails when it
        /// is InvalidNumber, when its text fails IsNumeric(true, false), or when it is negative.
        /// </summary>
        private String ValidateToPurchasePrice()
        {
            if (ToPurchasePrice == GlobalUtilities.InvalidNumber) 
                return StringResource.Error_LotFilter_InvalidToPurchasePrice;

            if (ToPurchasePriceText.IsNumeric(true, false))
            {
                if (ToPurchasePrice < 0)
                    return StringResource.Error_LotFilter_InvalidToPurchasePrice;
            }
            else return StringResource.Error_LotFilter_InvalidToPurchasePrice;
            return null;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, for the lower purchase-price bound.
        /// </summary>
        private String ValidateFromPurchasePrice()
        {
            if (FromPurchasePrice == GlobalUtilities.InvalidNumber) 
                return StringResource.Error_LotFilter_InvalidFromPurchasePrice;

            if (FromPurchasePriceText.IsNumeric(true, false))
            {
                if (FromPurchasePrice < 0)
                    return StringResource.Error_LotFilter_InvalidFromPurchasePrice;
            }
            else return StringResource.Error_LotFilter_InvalidFromPurchasePrice;  
            return null;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, for the upper selling-price bound.
        /// </summary>
        private String ValidateToSellingPrice()
        {
            if (ToSellingPrice == GlobalUtilities.InvalidNumber)
                return StringResource.Error_LotFilter_InvalidToSellingPrice;

            if (ToSellingPriceText.IsNumeric(true, false))
            {
                if (ToSellingPrice < 0)
                    return StringResource.Error_LotFilter_InvalidToSellingPrice;
            }
            else return StringResource.Error_LotFilter_InvalidToSellingPrice;
            return null;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, for the lower selling-price bound.
        /// </summary>
        private String ValidateFromSellingPrice()
        {
            if (FromSellingPrice == GlobalUtilities.InvalidNumber) 
                return StringResource.Error_LotFilter_InvalidFromSellingPrice;

            if (FromSellingPriceText.IsNumeric(true, false))
            {
                if (FromSellingPrice < 0)
                    return StringResource.Error_LotFilter_InvalidFromSellingPrice;
            }
            else return StringResource.Error_LotFilter_InvalidFromSellingPrice;
            return null;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, for the upper quantity bound.
        /// </summary>
        private String ValidateToQuantity()
        {
            if (ToQuantity == GlobalUtilities.InvalidNumber)
                return StringResource.Error_LotFilter_InvalidFromQuantity;                

            if (ToQuantityText.IsNumeric(true, false))
            {
                if (ToQuantity < 0)
                    return StringResource.Error_LotFilter_InvalidFromQuantity;                    
            }
            else return StringResource.Error_LotFilter_InvalidFromQuantity;            
            return null;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, for the lower quantity bound.
        /// </summary>
        private String ValidateFromQuantity()
        {
            if (FromQuantity == GlobalUtilities.InvalidNumber)
                return StringResource.Error_LotFilter_InvalidFromQuantity;                

            if (FromQuantityText.IsNumeric(true, false))
            {
                if (FromQuantity < 0)
                    return StringResource.Error_LotFilter_InvalidFromQuantity;                    
            }
            else return StringResource.Error_LotFilter_InvalidFromQuantity;            
            return null;
        }        

        /// <summary>
        /// InvalidDate yields the invalid-date error; a parsed date passes only if FYInfo.Contains
        /// accepts it and otherwise yields the out-of-range error, so FYInfo must be set before
        /// this runs.
        /// </summary>
        private String ValidateToLotDate()
        {
            if (_toLotDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_toLotDate))
                    return null;
                else return StringResource.Error_LotFilter_ToBillDateOutOfCurrentFYInfo;
            }
            return StringResource.Error_LotFilter_InvalidToLotDate;
        }

        /// <summary>
        /// Same two-step check as ValidateToLotDate, for the lower lot date bound.
        /// </summary>
        private String ValidateFromLotDate()
        {
            if (_fromLotDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_fromLotDate))
                    return null;
                else return StringResource.Error_LotFilter_FromBillDateOutOfCurrentFYInfo;
            }
            return StringResource.Error_LotFilter_InvalidFromLotDate;
        }

        /// <summary>
        /// Maps a property name to its validator; price and quantity bounds are checked only while
        /// their range flag is set, whereas both lot dates are checked unconditionally, so IsValid
        /// fails whenever either date is InvalidDate.
        /// </summary>
        protected override String GetValidationError(String propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            String error = null;
            switch (propertyName)
            {
                    #region Transactional Fields
                case "ToLotDate":
                    error = ValidateToLotDate();
                    break;

                case "FromLotDate":
                    error = ValidateFromLotDate();
                    break;
                    
                case "FromPurchasePrice":
                    if (!_isPurchasePriceRangeSpecified) break;  
                    error = ValidateFromPurchasePrice();
                    break;

                case "ToPurchasePrice":                    
                    if (!_isPurchasePriceRangeSpecified) break;  
                    error = ValidateToPurchasePrice();
                    break;

                case "FromSellingPrice":
                    if (!_isSellingPriceRangeSpecified) break;  
                    error = ValidateFromSellingPrice();
                    break;

                case "ToSellingPrice":                    
                    if (!_isSellingPriceRangeSpecified) break;  
                    error = ValidateToSellingPrice();
                    break;
                    
                case "FromQuantity":
                    if (!_isQuantityRangeSpecified) break;  
                    error = ValidateFromQuantity();
                    break;

                case "ToQuantity":                    
                    if (!_isQuantityRangeSpecified) break;  
                    error = ValidateToQuantity();
                    break;
                #endregion
            }
            return error;
        }

        /// <summary>
        /// Clears the caller's list and then collects the error for every entry of
        /// ValidatedProperties instead of stopping at the first, returning true only when none were
        /// found; errors must be non-null because Clear is called on it.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            String error = null;
            foreach (String propertyName in ValidatedProperties)
            {
                error = GetValidationError(propertyName);
                if (error != null)
                    errors.Add(error);
            }

            if (errors.Count > 0) return false;
            else return true;
        }
        #endregion

        public void SetDefaultValues()
        {

        }

        /// <summary>
        /// True unless "CanEditFromLotDate" is in the non-editable list; setting false adds the
        /// name at most once, and setting true removes every occurrence.
        /// </summary>
        public Boolean CanEditFromLotDate
        {
            get { return !_nonEditableProperties.Contains("CanEditFromLotDate"); }
            set
            {
                const string propetyName = "CanEditFromLotDate";
                if (value == false)
                {
                    if (!_nonEditableProperties.Contains(propetyName))
                        _nonEditableProperties.Add(propetyName);
                }
                else _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
            }
        }

        /// <summary>
        /// Same list-membership scheme as CanEditFromLotDate, under the name "CanEditToLotDate".
        /// </summary>
        public Boolean CanEditToLotDate
        {
            get { return !_nonEditableProperties.Contains("CanEditToLotDate"); }
            set
            {
                const string propetyName = "CanEditToLotDate";
                if (value == false)
                {
                    if (!_nonEditableProperties.Contains(propetyName))
                        _nonEditableProperties.Add(propetyName);
                }
                else _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
            }
        }        
    }
}
