/*
 * Collects vendor search criteria and turns them into a list of LINQ expressions through
 * Predicates. The criteria are the firm, the name text with a match option, the search mode, the
 * lots, and whether the default vendor is included. Predicates is rebuilt from the current fields
 * on every read. Its firm and name lambdas read FirmId and VendorName from this object when the
 * expression is evaluated, not when it is built. Validation through the ModelBase overrides checks
 * only the vendor name. The CanEdit properties record locked fields as names in a string list.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class VendorFilter : ModelBase
    {
        #region Private members
        /// <summary>
        /// Defaults to SearchMode.Name, the enum's first member, until it is set.
        /// </summary>
        private SearchMode _searchMode;
        private bool _includeDefaultVendor;
        private string _vendorName = string.Empty;
        /// <summary>
        /// NamePredicate recognises All, Exactly matches with, Starts with, Contains and Ends with;
        /// any other text adds no name condition.
        /// </summary>
        private string _vendorNameSearchOption = "All";
        private List<Lot> _lots = new List<Lot>();
        /// <summary>
        /// The Predicates getter clears and refills this same instance on each read, so a list
        /// returned earlier changes on the next read.
        /// </summary>
        private List<Expression<Func<Vendor, bool>>> _predicates
            = new List<Expression<Func<Vendor, bool>>>();

        private List<string> _nonEditableProperties = new List<string>();
        #endregion

        #region Constructors
        public VendorFilter()
        {

        }
        #endregion

        #region Functions
        /// <summary>
        /// Lots and the non-editable list are assigned by reference, so both filters share them
        /// afterwards. VendorName and VendorNameSearchOption pass through their trimming setters.
        /// </summary>
        public void CloneFrom(ref VendorFilter srcVendorFilter)
        {
            FirmId = srcVendorFilter.FirmId;
            VendorName = srcVendorFilter.VendorName;
            VendorNameSearchOption = srcVendorFilter.VendorNameSearchOption;
            VendorSearchMode = srcVendorFilter.VendorSearchMode;
            Lots = srcVendorFilter.Lots;
            IncludeDefaultVendor = srcVendorFilter.IncludeDefaultVendor;

            _nonEditableProperties = srcVendorFilter._nonEditableProperties;
        }
        #endregion

        #region Properties
        public long FirmId { get; set; }

        public string VendorName
        {
            get
            {
                return _vendorName;
            }
            set
            {
                // The comparison runs before trimming, so "  Abc " differs from "Abc" and is
                // stored as "Abc". A null value that differs from the stored one reaches Trim and
                // throws NullReferenceException.
                if (value == _vendorName) return;

                _vendorName = value.Trim();
            }
        }

        public string VendorNameSearchOption
        {
            get { return _vendorNameSearchOption; }
            set
            {
                if (value == _vendorNameSearchOption) return;
                _vendorNameSearchOption = value.Trim();
            }
        }

        public SearchMode VendorSearchMode
        {
            get { return _searchMode; }
            set { _searchMode = value; }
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
        /// The list is built in this order: the default-vendor exclusion when IncludeDefaultVendor
        /// is false, then either the firm and name conditions for Name mode or the lot condition
        /// for CategoryAndItem. For example, Name mode with the default vendor excluded gives three
        /// expressions.
        /// </summary>
        public List<Expression<Func<Vendor, bool>>> Predicates
        {
            get
            {
                _predicates.Clear();


                Expression<Func<Vendor, bool>> defaultPredicate;

                if (_includeDefaultVendor == false)
                {
                    defaultPredicate = PredicateBuilder.Make<Vendor>(s => s.VendorName != StringResource.DefaultVendorName);
                    _predicates.Add(defaultPredicate);
                }

                if (_searchMode == SearchMode.Name)
                {
                    _predicates.Add(DefaultPredicate);
                    _predicates.Add(NamePredicate);
                }
                else
                {
                    if (_searchMode == SearchMode.CategoryAndItem)
                    {
                        // With no lots selected, a Lot with LotId 0 is appended to _lots itself.
                        // Lots therefore holds that entry after this read, and LotPredicate does
                        // not return null here.
                        if (_lots.Count == 0)
                        {
                            Lot lot = new Lot();
                            lot.LotId = 0;

                            _lots.Add(lot);
                        }


                        _predicates.Add(LotPredicate);
                    }
                }


                return _predicates;
            }
        }

        /// <summary>
        /// Starts from PredicateBuilder.Make and ANDs one string test on VendorName for the chosen
        /// option. The All option instead adds VendorId &gt; 0.
        /// </summary>
        private Expression<Func<Vendor, bool>> NamePredicate
        {
            get
            {
                var namePredicate = PredicateBuilder.Make<Vendor>();

                if (_vendorNameSearchOption != "All")
                {
                    switch (_vendorNameSearchOption)
                    {
                        case "Exactly matches with":
                            {
                                namePredicate = namePredicate.And(v => v.VendorName.Equals(VendorName));
                                break;
                            }
                        case "Starts with":
                            {
                                namePredicate = namePredicate.And(v => v.VendorName.StartsWith(VendorName));
                                break;
                            }
                        case "Contains":
                            {
                                namePredicate = namePredicate.And(v => v.VendorName.Contains(VendorName));
                                break;
                            }
                        case "Ends with":
                            {
                                namePredicate = namePredicate.And(v => v.VendorName.EndsWith(VendorName));
                                break;
                            }
                    }
                }
                else
                {
                    namePredicate = namePredicate.And(v => v.VendorId > 0);
                }

                return namePredicate;
            }
        }

        private Expression<Func<Vendor, bool>> DefaultPredicate
        {
            get
            {
                var defaultPredicate = PredicateBuilder.Make<Vendor>(s => s.FirmId == FirmId);

                return defaultPredicate;
            }
        }
        
        public bool IncludeDefaultVendor
        {
            get
            {
                return _includeDefaultVendor;
            }
            set
            {
                _includeDefaultVendor = value;
            }
        }

        /// <summary>
        /// ORs one Lots.Contains test per selected lot, so a vendor matches when it has any one of
        /// them. Returns null when no lots are set.
        /// </summary>
        private Expression<Func<Vendor, bool>> LotPredicate
        {
            get
            {
                if (_lots.Count <= 0) return null;

                var lotPredicate = PredicateBuilder.Make<Vendor>();

                if (_lots.Count > 0)
                {
                    foreach (Lot l in _lots)
                    {
                        // A foreach variable is read-only and cannot be passed by ref, so it is
                        // first copied to a local. temp is declared inside the loop, so each
                        // lambda captures its own Lot.
                        Lot lot = l;
                        Lot temp = new Lot();
                        temp.CloneFrom(ref lot);
                        lotPredicate = lotPredicate.Or(v => v.Lots.Contains(temp));
                    }
                }

                return lotPredicate;
            }
        }

        /// <summary>
        /// Setting false adds the property name once; setting true removes every occurrence.
        /// CanEditCategory and CanEditName work the same way with their own names.
        /// </summary>
        public bool CanEditItem
        {
            get
            {
                return !_nonEditableProperties.Contains("ItemIds");
            }

            set
            {
                const string propetyName = "ItemIds";

                if (!value)
                {
                    if (_nonEditableProperties.Contains(propetyName)) return;

                    _nonEditableProperties.Add(propetyName);
                }
                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
            }
        }

        public bool CanEditCategory
        {
            get
            {
                return !_nonEditableProperties.Contains("CategoryIds");
            }

            set
            {
                const string propetyName = "CategoryIds";

                if (!value)
                {
                    if (_nonEditableProperties.Contains(propetyName)) return;

                    _nonEditableProperties.Add(propetyName);
                }
                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
            }
        }

        public bool CanEditName
        {
            get
            {
                return !_nonEditableProperties.Contains("Name");
            }

            set
            {
                const string propetyName = "Name";

                if (!value)
                {
                    if (_nonEditableProperties.Contains(propetyName)) return;

                    _nonEditableProperties.Add(propetyName);
                }
                else
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
            }
        }

        #region
        /// <summary>
        /// These bounds go to ValidateLength, so a vendor name, stored already trimmed, must be 1
        /// to 128 characters long.
        /// </summary>
        public int MinVendorNameLength
        {
            get { return 1; }
        }

        public int MaxVendorNameLength
        {
            get { return 128; }
        }

        /// <summary>
        /// Returns null when the name passes, or else the first failing message. Checks run in
        /// order: empty, then length range, then symbols, with space passed as an excluded symbol.
        /// </summary>
        private string ValidateVendorName()
        {
            if (VendorName.IsEmpty()) return StringResource.Error_Vendor_VendorName_Empty;


            // First see if it is within the range
            string msg = ValidateLength(StringResource.Name, VendorName.Length, MinVendorNameLength,
                MaxVendorNameLength);

            if (msg == null)
            {
                Boolean ret;

                List<char> excludeSymList = new List<char>();
                excludeSymList.Add(GlobalUtilities.Space);

                ret = VendorName.ContainsSymbol(excludeSymList);

                if (ret)
                {
                    return StringResource.Error_Vendor_VendorName_SymbolsPresent;
                }

                return null;
            }
            else
            {
                return msg;
            }
        }
        #endregion

        #endregion

        #region ModelBase overrides

        private static readonly string[] ValidatedProperties =
        { 
                "VendorName"
        };

        /// <summary>
        /// The name is checked only in Name mode with an option other than All. In any other case,
        /// for example option All, an empty name passes.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "VendorName":
                    if ((_vendorNameSearchOption != "All")
                        && (_searchMode == SearchMode.Name))
                    {
                        error = ValidateVendorName();
                    }
                    break;
                default:
                    break;
            }

            return error;
        }

        /// <summary>
        /// errors must not be null, because Clear is called on it first. It ends up holding one
        /// message per failing property, and the result is false whenever any message was added.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();

            string msg = null;
            foreach (string propertyName in ValidatedProperties)
            {
                msg = GetValidationError(propertyName);
                if (msg != null)
                {
                    errors.Add(msg);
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

        }


        #endregion

        public enum SearchMode
        {
            Name,
            CategoryAndItem
        }
    }
}
