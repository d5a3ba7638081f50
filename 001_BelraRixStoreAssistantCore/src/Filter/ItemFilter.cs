/*
 * Holds the criteria a user enters to search stock items and turns them into LINQ expression
 * predicates over Item, Lot and ItemVarietyDistributionDetail, built with PredicateBuilder.
 * Numeric range bounds arrive as text. The Text setters parse them into doubles and fall back to
 * GlobalUtilities.InvalidNumber when parsing fails, and the validation routines report that value.
 * GetValidationError checks the six names in ValidatedProperties, each only when its search option
 * or range flag makes it active, and IsValid runs those same checks over all six and gathers the
 * messages. The predicate properties build new expressions from the current field values on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Derives from ModelBase, whose hierarchy supplies the ValidateLength helper used below and
    /// the GetValidationError and IsValid members this class overrides.
    /// </summary>
    public class ItemFilter : ModelBase
    {

        /// <summary>
        /// The list of property names that will be validated
        /// </summary>
        static readonly String[] ValidatedProperties =
        {
            "ItemName",
            "ItemShortCode",
            "FromPurchasePrice",
            "ToPurchasePrice",
            "FromSellingPrice",
            "ToSellingPrice"
        };

        #region Data Members

        /// <summary>
        /// The setters store these trimmed. DefaultPredicate and the name and short-code validation
        /// routines read them.
        /// </summary>
        private String _itemName = String.Empty;
        private String _itemShortCode = String.Empty;
        /// <summary>
        /// Search option strings. With "All", no text matching is done. DefaultPredicate recognises
        /// "Exactly matches with", "Starts with", "Contains" and "Ends with", and any other text
        /// adds no matching condition at all.
        /// </summary>
        private String _itemNameSearchOption = "All";
        private String _itemShortCodeSearchOption = "All";

        private bool _isItemCodeSpecified = false;

        /// <summary>
        /// Each range group pairs a flag with parsed bounds and the raw text typed for them. The
        /// flag decides whether the bounds enter the price or quantity predicate and, for prices,
        /// whether GetValidationError checks them.
        /// </summary>
        private bool _isPurchasePriceRangeSpecified = false;
        private double _toPurchasePrice;
        /// <summary>
        /// Used only to echo back input that could not be parsed. The getter returns it just when
        /// ToPurchasePrice holds InvalidNumber.
        /// </summary>
        private String _toPurchasePriceText = String.Empty;
        private double _fromPurchasePrice;
        private String _fromPurchasePriceText = String.Empty;

        private bool _isSellingPriceRangeSpecified = false;
        private double _toSellingPrice;
        private String _toSellingPriceText = String.Empty;
        private double _fromSellingPrice;
        private String _fromSellingPriceText = String.Empty;

        private bool _isQuantityInStockRangeSpecified = false;
        private double _toQuantityInStock;
        private String _toQuantityInStockText = String.Empty;
        private double _fromQuantityInStock;
        private String _fromQuantityInStockText = String.Empty;

        private String _enteredItemCode = String.Empty;

        private long _itemVarietyDistributionDetailId = 0;

        /// <summary>
        /// Predicates and LotPredicates reuse these lists: each read clears and refills the same
        /// list instance.
        /// </summary>
        private List<Expression<Func<Item, bool>>> _predicates = new List<Expression<Func<Item, bool>>>();
        private List<Expression<Func<Lot, bool>>> _lotPredicates = new List<Expression<Func<Lot, bool>>>();

        /// <summary>
        /// Ids that CategoryPredicate, VendorPredicate and ItemVarietyDistributionDetailPredicate
        /// combine with Or.
        /// </summary>
        private List<long> _categoryIds = new List<long>();
        private List<long> _vendorIds = new List<long>();
        private List<long> _lotIds = new List<long>();

        /// <summary>
        /// Names of properties marked as not editable, managed through CanEditVendor and
        /// CanEditCategory, which use the names "VendorIds" and "CategoryIds".
        /// </summary>
        private List<String> _nonEditableProperties = new List<String>();
        #endregion

        #region Methods
        /// <summary>
        /// Copies criteria from another filter by plain assignment. Afterwards the category and
        /// vendor id lists and _nonEditableProperties are shared by reference, so adding an id or
        /// toggling CanEditVendor on either filter changes both. LotIds and
        /// ItemVarietyDistributionDetailId are not copied.
        /// </summary>
        public void CloneFrom(ref ItemFilter srcItemFilter)
        {
            FirmId = srcItemFilter.FirmId;
            CategoryIds = srcItemFilter.CategoryIds;

            ItemName = srcItemFilter.ItemName;
            ItemShortCode = srcItemFilter.ItemShortCode;
            ItemNameSearchOption = srcItemFilter.ItemNameSearchOption;
            ItemShortCodeSearchOption = srcItemFilter.ItemShortCodeSearchOption;

            CategoryIds = srcItemFilter.CategoryIds;
            VendorIds = srcItemFilter.VendorIds;

            IsPurchasePriceRangeSpecified = srcItemFilter.IsPurchasePriceRangeSpecified;
            ToPurchasePrice = srcItemFilter.ToPurchasePrice;
            // Numeric bounds are assigned before their text. When the source bound is valid, its
            // text getter returns ToPurchasePrice.ToString(), which equals the value just copied,
            // so the setter returns early. When it is InvalidNumber, the raw text is parsed again,
            // fails again and is stored.
            ToPurchasePriceText = srcItemFilter.ToPurchasePriceText;
            FromPurchasePrice = srcItemFilter.FromPurchasePrice;
            FromPurchasePriceText = srcItemFilter.FromPurchasePriceText;

            IsSellingPriceRangeSpecified = srcItemFilter.IsSellingPriceRangeSpecified;
            ToSellingPrice = srcItemFilter.ToSellingPrice;
            ToSellingPriceText = srcItemFilter.ToSellingPriceText;
            FromSellingPrice = srcItemFilter.FromSellingPrice;
            FromSellingPriceText = srcItemFilter.FromSellingPriceText;

            IsQuantityInStockRangeSpecified = srcItemFilter.IsQuantityInStockRangeSpecified;
            ToQuantityInStock = srcItemFilter.ToQuantityInStock;
            ToQuantityInStockText = srcItemFilter.ToQuantityInStockText;
            FromQuantityInStock = srcItemFilter.FromQuantityInStock;
            FromQuantityInStockText = srcItemFilter.FromQuantityInStockText;

            EnteredItemCode = srcItemFilter.EnteredItemCode;
            IsItemCodeSpecified = srcItemFilter.IsItemCodeSpecified;

            EnteredItemCode = srcItemFilter.EnteredItemCode;

            _nonEditableProperties = srcItemFilter._nonEditableProperties;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Every DefaultPredicate result requires the item's category to belong to this firm.
        /// </summary>
        public long FirmId { get; set; }

        public String ItemName
        {
            get { return _itemName; }
            set
            {
                // The comparison happens before trimming. A padded value that trims to the stored
                // one is therefore still written again, with the same result.
                if (value == _itemName)
                    return;
                _itemName = value.Trim();
            }
        }

        public String ItemShortCode
        {
            get { return _itemShortCode; }
            set
            {
                if (value == _itemShortCode)
                    return;
                _itemShortCode = value.Trim();
            }
        }

        public String ItemNameSearchOption
        {
            get { return _itemNameSearchOption; }
            set
            {
                if (value == _itemNameSearchOption)
                    return;
                _itemNameSearchOption = value.Trim();
            }
        }

        public String ItemShortCodeSearchOption
        {
            get { return _itemShortCodeSearchOption; }
            set
            {
                if (value == _itemShortCodeSearchOption)
                    return;
                _itemShortCodeSearchOption = value.Trim();
            }
        }

        /// <summary>
        /// The setter replaces the list reference, so a caller still holding the old list no longer
        /// affects this filter.
        /// </summary>
        public List<long> CategoryIds
        {
            get { return _categoryIds; }
            set { _categoryIds = value; }
        }

        public List<long> VendorIds
        {
            get { return _vendorIds; }
            set { _vendorIds = value; }
        }

        public List<long> LotIds
        {
            get { return _lotIds; }
            set { _lotIds = value; }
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
        /// Text view of the upper purchase bound. The getter shows the parsed number unless parsing
        /// failed, in which case it returns the user's original text so it can be shown and
        /// validated.
        /// </summary>
        public String ToPurchasePriceText
        {
            get
            {
                return (ToPurchasePrice != GlobalUtilities.InvalidNumber) ?
                    ToPurchasePrice.ToString() : _toPurchasePriceText;
            }
            set
            {
                // If the incoming text equals the current number's string form, re-parsing is
                // skipped and the stored text stays as it was.
                if (value == ToPurchasePrice.ToString())
                    return;

                try
                {
                    ToPurchasePrice = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    // InvalidNumber marks a failed parse. The getter and ValidateToPurchasePrice
                    // both test for it.
                    ToPurchasePrice = GlobalUtilities.InvalidNumber;
                }

                // The raw text is stored even when parsing succeeds, but the getter uses it only
                // after a failure.
                _toPurchasePriceText = value;
            }
        }

        public bool IsItemCodeSpecified
        {
            get { return _isItemCodeSpecified; }
            set { _isItemCodeSpecified = value; }
        }

        public double FromPurchasePrice
        {
            get { return _fromPurchasePrice; }
            set { _fromPurchasePrice = value; }
        }

        /// <summary>
        /// Same parse-and-fallback scheme as ToPurchasePriceText, applied to the lower purchase
        /// bound.
        /// </summary>
        public String FromPurchasePriceText
        {
            get
            {
                return (FromPurchasePrice != GlobalUtilities.InvalidNumber) ?
                    FromPurchasePrice.ToString() : _fromPurchasePriceText;
            }
            set
            {
                if (value == FromPurchasePrice.ToString())
                    return;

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
        /// Same parse-and-fallback scheme as ToPurchasePriceText, applied to the upper selling
        /// bound.
        /// </summary>
        public String ToSellingPriceText
        {
            get
            {
                return (ToSellingPrice != GlobalUtilities.InvalidNumber) ?
                    ToSellingPrice.ToString() : _toSellingPriceText;
            }
            set
            {
                if (value == ToSellingPrice.ToString())
                    return;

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
        /// Same parse-and-fallback scheme as ToPurchasePriceText, applied to the lower selling
        /// bound.
        /// </summary>
        public String FromSellingPriceText
        {
            get
            {
                return (FromSellingPrice != GlobalUtilities.InvalidNumber) ?
                    FromSellingPrice.ToString() : _fromSellingPriceText;
            }
            set
            {
                if (value == FromSellingPrice.ToString())
                    return;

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

        public bool IsQuantityInStockRangeSpecified
        {
            get { return _isQuantityInStockRangeSpecified; }
            set { _isQuantityInStockRangeSpecified = value; }
        }

        public double ToQuantityInStock
        {
            get { return _toQuantityInStock; }
            set { _toQuantityInStock = value; }
        }

        /// <summary>
        /// Same parse-and-fallback scheme for the upper stock bound. GetValidationError has no
        /// quantity entries, so an InvalidNumber here is never reported.
        /// </summary>
        public String ToQuantityInStockText
        {
            get
            {
                return (ToQuantityInStock != GlobalUtilities.InvalidNumber) ?
                    ToQuantityInStock.ToString() : _toQuantityInStockText;
            }
            set
            {
                if (value == ToQuantityInStock.ToString())
                    return;

                try
                {
                    ToQuantityInStock = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    ToQuantityInStock = GlobalUtilities.InvalidNumber;
                }

                _toQuantityInStockText = value;
            }
        }

        public double FromQuantityInStock
        {
            get { return _fromQuantityInStock; }
            set { _fromQuantityInStock = value; }
        }

        /// <summary>
        /// Same parse-and-fallback scheme for the lower stock bound, which is likewise never
        /// validated by GetValidationError.
        /// </summary>
        public String FromQuantityInStockText
        {
            get
            {
                return (FromQuantityInStock != GlobalUtilities.InvalidNumber) ?
                    FromQuantityInStock.ToString() : _fromQuantityInStockText;
            }
            set
            {
                if (value == FromQuantityInStock.ToString())
                    return;

                try
                {
                    FromQuantityInStock = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    FromQuantityInStock = GlobalUtilities.InvalidNumber;
                }

                _fromQuantityInStockText = value;
            }
        }

        /// <summary>
        /// Stored as given, without the trimming applied to the name and short code.
        /// </summary>
        public String EnteredItemCode
        {
            get { return _enteredItemCode; }
            set
            {
                if (_enteredItemCode.Equals(value))
                    return;
                _enteredItemCode = value;
            }
        }

        public long ItemVarietyDistributionDetailId
        {
            get { return _itemVarietyDistributionDetailId; }
            set { _itemVarietyDistributionDetailId = value; }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Built fresh on each read. The lambdas reach FirmId, ItemName and ItemShortCode through
        /// this filter instance, so the expression reads those properties when it is evaluated or
        /// translated, not when it is built.
        /// </summary>
        private Expression<Func<Item, bool>> DefaultPredicate
        {
            get
            {
                Expression<Func<Item, bool>> predicate =
                    PredicateBuilder.Make<Item>(i => (i.Category.FirmId == FirmId));

                #region Item Name
                // With "All", names are not matched, but items must still have a non-empty
                // ItemName. For example, "Starts with" plus "ab" keeps an item named "abc" and
                // drops one named "cab".
                if (!_itemNameSearchOption.Equals("All"))
                {
                    switch (_itemNameSearchOption)
                    {
                        case "Exactly matches with":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ItemName.Equals(ItemName)));
                            break;

                        case "Starts with":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ItemName.StartsWith(ItemName)));
                            break;

                        case "Contains":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ItemName.Contains(ItemName)));
                            break;

                        case "Ends with":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ItemName.EndsWith(ItemName)));
                            break;
                    }
                }
                else
                {
                    predicate = PredicateBuilder.And<Item>(predicate, v => (v.ItemName.Length > 0));
                }
                #endregion

                #region Item Short Code
                // The short code follows the same scheme as the name. With "All", the else branch
                // requires a non-empty ShortCode.
                if (!_itemShortCodeSearchOption.Equals("All"))
                {
                    switch (_itemShortCodeSearchOption)
                    {
                        case "All":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ShortCode.Length > 0));
                            break;

                        case "Exactly matches with":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ShortCode.Equals(ItemShortCode)));
                            break;

                        case "Starts with":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ShortCode.StartsWith(ItemShortCode)));
                            break;

                        case "Contains":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ShortCode.Contains(ItemShortCode)));
                            break;

                        case "Ends with":
                            predicate = PredicateBuilder.And<Item>(predicate, v => (v.ShortCode.EndsWith(ItemShortCode)));
                            break;
                    }
                }
                else
                {
                    predicate = PredicateBuilder.And<Item>(predicate, v => (v.ShortCode.Length > 0));
                }
                #endregion

                // The firm, name and short-code conditions are all joined with And, so every one
                // must hold together.
                return predicate;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Each read rebuilds the list in place, so a list obtained earlier changes on the next
        /// read. It holds two entries: the default firm/name/short-code predicate and the category
        /// predicate. QuantityInStockPredicate is not included.
        /// </summary>
        public List<Expression<Func<Item, bool>>> Predicates
        {
            get
            {
                _predicates.Clear();
                _predicates.Add(DefaultPredicate);
                _predicates.Add(CategoryPredicate);
                return _predicates;
            }
        }

        /// <summary>
        /// Same in-place rebuild for lots, holding the price predicate followed by the vendor
        /// predicate.
        /// </summary>
        public List<Expression<Func<Lot, bool>>> LotPredicates
        {
            get
            {
                _lotPredicates.Clear();
                _lotPredicates.Add(PricePredicate);
                _lotPredicates.Add(VendorPredicate);
                return _lotPredicates;
            }
        }

        /// <summary>
        /// Or-joins one LotId equality per entry of LotIds onto the expression returned by
        /// PredicateBuilder.Make with no argument. For an empty list, that starting expression is
        /// the whole result.
        /// </summary>
        public Expression<Func<ItemVarietyDistributionDetail, bool>> ItemVarietyDistributionDetailPredicate
        {
            get
            {
                Expression<Func<ItemVarietyDistributionDetail, bool>> predicate =
                    PredicateBuilder.Make<ItemVarietyDistributionDetail>();
                foreach (long lotId in _lotIds)
                {
                    // Copying into temp gives every lambda its own captured variable, so each Or
                    // term compares with the id of its own iteration.
                    long temp = lotId; // Modified closure trick..
                    predicate = PredicateBuilder.Or<ItemVarietyDistributionDetail>
                        (predicate, l => (l.LotId == temp));
                }
                return predicate;
            }
        }

        /// <summary>
        /// Or-joins a CategoryId equality per id. Ids 3 and 7 give the starting expression Or
        /// CategoryId == 3 Or CategoryId == 7.
        /// </summary>
        public Expression<Func<Item, bool>> CategoryPredicate
        {
            get
            {
                Expression<Func<Item, bool>> predicate =
                    PredicateBuilder.Make<Item>();
                foreach (long catId in _categoryIds)
                {
                    long temp = catId; // Modified closure trick..
                    predicate = PredicateBuilder.Or<Item>
                        (predicate, i => (i.CategoryId == temp));
                }
                return predicate;
            }
        }

        /// <summary>
        /// Vendor version of the same Or chain, tested against Lot.VendorId.
        /// </summary>
        public Expression<Func<Lot, bool>> VendorPredicate
        {
            get
            {
                Expression<Func<Lot, bool>> predicate =
                    PredicateBuilder.Make<Lot>();
                foreach (long vendorId in _vendorIds)
                {
                    long temp = vendorId; // Modified closure trick..
                    predicate = PredicateBuilder.Or<Lot>
                        (predicate, l => (l.VendorId == temp));
                }
                return predicate;
            }
        }

        /// <summary>
        /// Bounds are inclusive: with From 10 and To 20, lots priced 10, 15 and 20 pass and 20.5
        /// does not. The purchase and selling ranges are joined with And, each only when its flag
        /// is set. Bounds are read through the properties when the expression is evaluated, so a
        /// bound holding InvalidNumber enters the comparison as that number.
        /// </summary>
        public Expression<Func<Lot, bool>> PricePredicate
        {
            get
            {
                Expression<Func<Lot, bool>> predicate =
                    PredicateBuilder.Make<Lot>();

                if (_isPurchasePriceRangeSpecified)
                {
                    predicate = PredicateBuilder.And<Lot>(predicate, l => (l.PurchasePrice >= FromPurchasePrice));
                    predicate = PredicateBuilder.And<Lot>(predicate, l => (l.PurchasePrice <= ToPurchasePrice));
                }

                if (_isSellingPriceRangeSpecified)
                {
                    predicate = PredicateBuilder.And<Lot>(predicate, l => (l.SellingPrice >= FromSellingPrice));
                    predicate = PredicateBuilder.And<Lot>(predicate, l => (l.SellingPrice <= ToSellingPrice));
                }
                return predicate;
            }
        }

        /// <summary>
        /// Inclusive QuantityInStock range on Item, applied only when its flag is set. It is not
        /// part of Predicates, so a caller that wants it has to apply it separately.
        /// </summary>
        public Expression<Func<Item, bool>> QuantityInStockPredicate
        {
            get
            {
                Expression<Func<Item, bool>> predicate =
                    PredicateBuilder.Make<Item>();

                if (_isQuantityInStockRangeSpecified)
                {
                    predicate = PredicateBuilder.And<Item>(predicate, l => (l.QuantityInStock >= FromQuantityInStock));
                    predicate = PredicateBuilder.And<Item>(predicate, l => (l.QuantityInStock <= ToQuantityInStock));
                }
                return predicate;
            }
        }

        /// <summary>
        /// Length limits passed to ValidateLength: names must be 1 to 64 characters and short codes
        /// 1 to 32.
        /// </summary>
        public int MinItemNameLength
        { get { return 1; } }

        public int MaxItemNameLength
        { get { return 64; } }

        public int MinItemShortCodeLength
        { get { return 1; } }

        public int MaxItemShortCodeLength
        { get { return 32; } }
        #endregion

        #region Validation Methods
        /// <summary>
        /// Returns null when valid, otherwise a resource message. Emptiness is reported before
        /// length, and the symbol check runs only after the length check passes, so one call yields
        /// at most one message.
        /// </summary>
        String ValidateItemName()
        {
            if (ItemName.IsEmpty())
                return Properties.StringResource.Error_Item_ItemName_Empty;

            string error = ValidateLength(Properties.StringResource.Name, ItemName.Length,
                MinItemNameLength, MaxItemNameLength);
            if (error == null)
            {
                // ContainsSymbol receives a list holding only GlobalUtilities.Space. A true result
                // yields the SymbolsPresent message.
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);

                if (ItemName.ContainsSymbol(symbols))
                    return Properties.StringResource.Error_Item_ItemName_SymbolsPresent;
                return null;
            }
            return error;
        }

        /// <summary>
        /// Same sequence as ValidateItemName, using the short-code limits and short-code messages.
        /// </summary>
        String ValidateItemShortCode()
        {
            if (ItemShortCode.IsEmpty())
                return Properties.StringResource.Error_Item_ShortCode_Empty;

            string error = ValidateLength(Properties.StringResource.ShortCode, ItemShortCode.Length,
                MinItemShortCodeLength, MaxItemShortCodeLength);
            if (error == null)
            {
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);

                if (ItemShortCode.ContainsSymbol(symbols))
                    return Properties.StringResource.Error_Item_ShortCode_SymbolsPresent;
                return null;
            }
            return error;
        }

        /// <summary>
        /// InvalidNumber is caught first. Otherwise the text getter returns the number's string
        /// form, which must pass IsNumeric(true, false) and be at least zero. For example, "abc"
        /// fails at the first check, and "-5" fails the &gt;= 0 test if it passes IsNumeric. Every
        /// failure returns the same message.
        /// </summary>
        String ValidateToPurchasePrice()
        {
            if (ToPurchasePrice == GlobalUtilities.InvalidNumber)
                return Properties.StringResource.Error_ItemFilter_InvalidToPurchasePrice;

            if (ToPurchasePriceText.IsNumeric(true, false))
            {
                if (ToPurchasePrice >= 0)
                    return null;
                return Properties.StringResource.Error_ItemFilter_InvalidToPurchasePrice;
            }
            return Properties.StringResource.Error_ItemFilter_InvalidToPurchasePrice;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, applied to the lower purchase bound with
        /// its own message.
        /// </summary>
        String ValidateFromPurchasePrice()
        {
            if (FromPurchasePrice == GlobalUtilities.InvalidNumber)
                return Properties.StringResource.Error_ItemFilter_InvalidFromPurchasePrice;

            if (FromPurchasePriceText.IsNumeric(true, false))
            {
                if (FromPurchasePrice >= 0)
                    return null;
                return Properties.StringResource.Error_ItemFilter_InvalidFromPurchasePrice;
            }
            return Properties.StringResource.Error_ItemFilter_InvalidFromPurchasePrice;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, applied to the upper selling bound.
        /// </summary>
        String ValidateToSellingPrice()
        {
            if (ToSellingPrice == GlobalUtilities.InvalidNumber)
                return Properties.StringResource.Error_ItemFilter_InvalidToSellingPrice;

            if (ToSellingPriceText.IsNumeric(true, false))
            {
                if (ToSellingPrice >= 0)
                    return null;
                return Properties.StringResource.Error_ItemFilter_InvalidToSellingPrice;
            }
            return Properties.StringResource.Error_ItemFilter_InvalidToSellingPrice;
        }

        /// <summary>
        /// Same three checks as ValidateToPurchasePrice, applied to the lower selling bound.
        /// </summary>
        String ValidateFromSellingPrice()
        {
            if (FromSellingPrice == GlobalUtilities.InvalidNumber)
                return Properties.StringResource.Error_ItemFilter_InvalidFromSellingPrice;

            if (FromSellingPriceText.IsNumeric(true, false))
            {
                if (FromSellingPrice >= 0)
                    return null;
                return Properties.StringResource.Error_ItemFilter_InvalidFromSellingPrice;
            }
            return Properties.StringResource.Error_ItemFilter_InvalidFromSellingPrice;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Returns null for names outside ValidatedProperties and for inactive criteria: a name or
        /// short code whose option is "All", or a price bound whose range flag is off. Otherwise it
        /// delegates to the matching Validate routine and returns its message.
        /// </summary>
        protected override string GetValidationError(String propertyName)
        {
            // Allow derived classes to skip validation...
            //
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            // Dispatch to the property-specific validation routine...
            //
            string error = null;

            switch (propertyName)
            {
                case "ItemName":
                    if (_itemNameSearchOption.Equals("All"))
                        break;
                    error = ValidateItemName();
                    break;
                case "ItemShortCode":
                    if (_itemShortCodeSearchOption.Equals("All"))
                        break;
                    error = ValidateItemShortCode();
                    break;
                case "FromPurchasePrice":
                    if (!_isPurchasePriceRangeSpecified)
                        break;

                    error = ValidateFromPurchasePrice();
                    break;
                case "ToPurchasePrice":
                    if (!_isPurchasePriceRangeSpecified)
                        break;

                    error = ValidateToPurchasePrice();
                    break;
                case "FromSellingPrice":
                    if (!_isSellingPriceRangeSpecified)
                        break;

                    error = ValidateFromSellingPrice();
                    break;
                case "ToSellingPrice":
                    if (!_isSellingPriceRangeSpecified)
                        break;

                    error = ValidateToSellingPrice();
                    break;
            }

            return error;
        }

        // Called on commit
        public override bool IsValid(ref List<string> errors)
        {
            // Clear error collection...
            errors.Clear();

            // Add errors returned by property validation routines...
            String error = null;
            // Walks ValidatedProperties in declared order, so messages come out as name, short
            // code, then purchase and selling bounds. The caller's list was cleared just before,
            // so it must not be null. Example: with the purchase range on, From text "abc" and
            // everything else inactive, the result is one message and a false return.
            foreach (String property in ValidatedProperties)
            {
                error = GetValidationError(property);
                if (error != null)
                    errors.Add(error);
            }

            // Return true if passes all validation...
            if (errors.Count != 0)
                return false;

            // Exit..
            return true;
        }

        // Called on New...
        public void SetDefaultValues()
        {
        }

        /// <summary>
        /// Backed by _nonEditableProperties. Setting false adds "VendorIds" once, and setting true
        /// removes every copy of it. Because CloneFrom shares this list, changing the setting on a
        /// clone also changes the source.
        /// </summary>
        public bool CanEditVendor
        {
            get { return !_nonEditableProperties.Contains("VendorIds"); }
            set
            {
                string propetyName = "VendorIds";

                if (value == false)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                            return;
                    _nonEditableProperties.Add(propetyName);
                    return;
                }

                _nonEditableProperties.RemoveAll(s => { return s.Equals(propetyName); });
            }
        }

        /// <summary>
        /// Same add-once, remove-all mechanism as CanEditVendor, using the name "CategoryIds".
        /// </summary>
        public bool CanEditCategory
        {
            get { return !_nonEditableProperties.Contains("CategoryIds"); }
            set
            {
                string propetyName = "CategoryIds";

                if (value == false)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;
                    _nonEditableProperties.Add(propetyName);
                    return;
                }

                _nonEditableProperties.RemoveAll(s => { return s.Equals(propetyName); });
            }
        }
        #endregion
    }
}
