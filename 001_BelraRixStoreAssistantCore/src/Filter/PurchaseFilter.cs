/*
 * Holds the criteria for filtering purchases: lots, vendor ids, a from and to purchase date, and
 * the financial-year info the dates must fall in. The date text setters parse user input into the
 * matching DateTime, store GlobalUtilities.InvalidDate when parsing fails, and keep the raw text
 * for display. IsValid passes each entry of ValidatedProperties to GetValidationError, which
 * checks each date against InvalidDate and then against FYInfo, so FYInfo must be set before
 * validating. The CanEdit flags share one list of property names marked non-editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class PurchaseFilter : ModelBase
    {
        #region <Constructors>
        public PurchaseFilter()
            : base()
        {

        }
        #endregion <Constructors>

        #region <Private Variables>
        /// <summary>
        /// Lots and VendorIds hand out these lists directly, so callers add or remove entries on
        /// the live filter state.
        /// </summary>
        private List<Lot> _lots = new List<Lot>();
        private List<Expression<Func<Purchase, bool>>> _predicates = new List<Expression<Func<Purchase, bool>>>();

        /// <summary>
        /// Names of properties the user may not edit; each CanEdit getter reports false while its
        /// name is present, and the setters never add a name that is already there.
        /// </summary>
        private List<string> _nonEditableProperties = new List<string>();

        /// <summary>
        /// Both dates start as default(DateTime) and change only through the DateTime setters, the
        /// text setters or CloneFrom.
        /// </summary>
        private DateTime _toPurchaseDate = default(DateTime);
        private DateTime _fromPurchaseDate = default(DateTime);

        /// <summary>
        /// Last text typed into each date field; the text getters return it only while the matching
        /// date is InvalidDate.
        /// </summary>
        private string _toPurchaseDateText = "";
        private string _fromPurchaseDateText = "";
        private List<long> _vendorIds = new List<long>();
        #endregion <Private Variables>

        #region <Public Variables>

        // Specifies allowed properties in IsValid() and GetValidationError
        private static readonly string[] ValidatedProperties = 
        { 
            "FromPurchaseDate",
            "ToPurchaseDate"
        };

        #endregion <Public Variables>

        #region <Public Methods>
        /// <summary>
        /// Copies by assignment, so Lots, VendorIds and the non-editable list become the same list
        /// objects as the source's; a later change to either filter's lists, including its CanEdit
        /// flags, shows in both.
        /// </summary>
        public void CloneFrom(ref PurchaseFilter srcPurchaseFilter)
        {
            this.Lots = srcPurchaseFilter.Lots;
            this.VendorIds = srcPurchaseFilter.VendorIds;
            this.FYInfo = srcPurchaseFilter.FYInfo;
            // Each text setter runs after its date and reparses the source's text, so the copied
            // date ends as whatever GetDateFromText makes of that text, or InvalidDate, unless the
            // text equals the date's ToString() and is skipped.
            this.ToPurchaseDate = srcPurchaseFilter.ToPurchaseDate;
            this.ToPurchaseDateText = srcPurchaseFilter.ToPurchaseDateText;
            this.FromPurchaseDate = srcPurchaseFilter.FromPurchaseDate;
            this.FromPurchaseDateText = srcPurchaseFilter.FromPurchaseDateText;
            this._nonEditableProperties = srcPurchaseFilter._nonEditableProperties;
        }
        #endregion <Public Methods>

        #region <Public Properties>
        public FYInfo FYInfo
        {
            get;
            set;
        }
        public List<Lot> Lots
        {
            get
            {
                return _lots;
            }
            set
            {
                _lots = value;
            }
        }

        /// <summary>
        /// Setting false adds "ItemIds" only if it is absent; setting true removes every copy, so
        /// false, false, true leaves the item field editable again.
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

                if (value == false)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;

                    _nonEditableProperties.Add(propetyName);
                    return;
                }

                _nonEditableProperties.RemoveAll(
                    delegate(string s)
                    {
                        return s.Equals(propetyName);
                    }
                    );
            }
        }
        /// <summary>
        /// Same toggle as CanEditItem, keyed on "CategoryIds".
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

                if (value == false)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;

                    _nonEditableProperties.Add(propetyName);
                    return;
                }

                _nonEditableProperties.RemoveAll(
                    delegate(string s)
                    {
                        return s.Equals(propetyName);
                    }
                    );
            }
        }

        /// <summary>
        /// Setting the date directly leaves _toPurchaseDateText unchanged; the text getter still
        /// shows the new date unless it equals InvalidDate.
        /// </summary>
        public DateTime ToPurchaseDate
        {
            get
            {
                return _toPurchaseDate;
            }
            set
            {
                _toPurchaseDate = value;
            }
        }

        public string ToPurchaseDateText
        {
            // A date that parsed is shown formatted; otherwise the raw text comes back, so the
            // user still sees what they typed.
            get
            {
                // For valid purchase date
                if (false == _toPurchaseDate.Equals(GlobalUtilities.InvalidDate))
                {
                    return _toPurchaseDate.ToStringInDDMMYYYYFormat();
                }

                // For invalid purchase date
                return _toPurchaseDateText;
            }
            set
            {
                // Text equal to the date's default ToString() form is ignored, leaving both the
                // date and the stored text as they were.
                if (value == _toPurchaseDate.ToString())
                    return;

                // The raw text is stored before parsing so that it survives a failed parse.
                _toPurchaseDateText = value;
                try
                {
                    // A null result and any exception from the parser both give InvalidDate, so
                    // ValidateToPurchaseDate then reports the invalid-date error instead of the
                    // financial-year error.
                    DateTime? date = GlobalUtilities.GetDateFromText(value);
                    if (date != null)
                    {
                        _toPurchaseDate = (DateTime)date;
                    }
                    else
                    {
                        _toPurchaseDate = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _toPurchaseDate = GlobalUtilities.InvalidDate;
                }
            }
        }

        public DateTime FromPurchaseDate
        {
            get
            {
                return _fromPurchaseDate;
            }
            set
            {
                _fromPurchaseDate = value;
            }
        }

        /// <summary>
        /// Mirrors ToPurchaseDateText for the from date, with the same skip, parse and fallback
        /// rules.
        /// </summary>
        public string FromPurchaseDateText
        {
            get
            {
                // For valid purchase date
                if (false == _fromPurchaseDate.Equals(GlobalUtilities.InvalidDate))
                {
                    return _fromPurchaseDate.ToStringInDDMMYYYYFormat();
                }

                // For invalid purchase date
                return _fromPurchaseDateText;
            }
            set
            {
                if (value == _fromPurchaseDate.ToString())
                    return;

                _fromPurchaseDateText = value;
                try
                {
                    DateTime? date = GlobalUtilities.GetDateFromText(value);
                    if (date != null)
                    {
                        _fromPurchaseDate = (DateTime)date;
                    }
                    else
                    {
                        _fromPurchaseDate = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _fromPurchaseDate = GlobalUtilities.InvalidDate;
                }
            }
        }

        public List<long> VendorIds
        {
            get
            {
                return _vendorIds;
            }
            set
            {
                _vendorIds = value;
            }
        }
        /// <summary>
        /// Keyed on "VendorIds"; works like CanEditItem.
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

                if (value == false)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;

                    _nonEditableProperties.Add(propetyName);
                    return;
                }

                _nonEditableProperties.RemoveAll(
                    delegate(string s)
                    {
                        return s.Equals(propetyName);
                    }
                    );
            }
        }
        /// <summary>
        /// The "ToPurchaseDate" entry here only marks the field read-only; IsValid still validates
        /// the date.
        /// </summary>
        public Boolean CanEditToPurchaseDate
        {
            get
            {
                return !_nonEditableProperties.Contains("ToPurchaseDate");
            }
            set
            {
                string propetyName = "ToPurchaseDate";

                if (value == false)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;

                    _nonEditableProperties.Add(propetyName);
                    return;
                }

                _nonEditableProperties.RemoveAll(
                    delegate(string s)
                    {
                        return s.Equals(propetyName);
                    }
                    );
            }
        }
        public Boolean CanEditFromPurchaseDate
        {
            get
            {
                return !_nonEditableProperties.Contains("FromPurchaseDate");
            }
            set
            {
                string propetyName = "FromPurchaseDate";

                if (value == false)
                {
                    if (_nonEditableProperties.Contains(propetyName))
                        return;

                    _nonEditableProperties.Add(propetyName);
                    return;
                }

                _nonEditableProperties.RemoveAll(
                    delegate(string s)
                    {
                        return s.Equals(propetyName);
                    }
                    );
            }
        }
        #endregion <Public Properties>

        #region <Private Methods>

        /// <summary>
        /// Returns the resource error text, or null when the date is valid; the InvalidDate check
        /// comes first, so FYInfo is consulted only for a date that parsed or was set directly.
        /// </summary>
        private string ValidateToPurchaseDate()
        {
            if (_toPurchaseDate == GlobalUtilities.InvalidDate)
            {
                return Core.Properties.StringResource.Error_PurchaseFilter_InvalidToPurchaseDate;
            }

            if (false == FYInfo.Contains(_toPurchaseDate))
            {
                return Core.Properties.StringResource.Error_PurchaseFilter_ToPurchaseDateOutOfCurrentFYInfo;
            }

            return null;
        }

        private string ValidateFromPurchaseDate()
        {
            if (_fromPurchaseDate == GlobalUtilities.InvalidDate)
            {
                return Core.Properties.StringResource.Error_PurchaseFilter_InvalidFromPurchaseDate;
            }

            if (false == FYInfo.Contains(_fromPurchaseDate))
            {
                return Core.Properties.StringResource.Error_PurchaseFilter_FromPurchaseDateOutOfCurrentFYInfo;
            }

            return null;
        }

        #endregion <Private Methods>

        #region <Protected Methods>
        /// <summary>
        /// Names outside ValidatedProperties, such as "VendorIds", give null, so only the two dates
        /// can ever report an error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            switch (propertyName)
            {
                case "ToPurchaseDate":
                    error = ValidateToPurchaseDate();
                    break;
                case "FromPurchaseDate":
                    error = ValidateFromPurchaseDate();
                    break;
            }

            return error;
        }
        #endregion <Protected Methods>

        #region <Public Methods>
        /// <summary>
        /// Clears the caller's list first, so it ends holding only this run's messages, in
        /// ValidatedProperties order with the to date before the from date; true means no message
        /// was added, and two invalid dates give two messages and false.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();

            // Validate all properties
            string error = null;
            foreach (string property in ValidatedProperties)
            {
                error = GetValidationError(property);
                if (null != error)
                {
                    errors.Add(error);
                }
            }

            if (0 == errors.Count)
                return true;

            return false;
        }

        public void SetDefaultValues()
        {

        }
        #endregion <Public Methods>
    }
}
