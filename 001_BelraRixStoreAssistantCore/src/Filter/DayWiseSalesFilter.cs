/*
 * Holds the criteria for a day-wise sales query: a fiscal year, selected lots and staff ids, and a
 * from/to date pair that can be set either as DateTime or as text. The text setters parse through
 * GlobalUtilities.GetDateFromText and store InvalidDate on failure. The validators later turn that
 * value, or a date outside FYInfo, into an error message. GetValidationError checks only the two
 * date properties, and IsValid runs it over both to collect the messages. The CanEdit properties
 * switch individual fields on or off by adding or removing property names in one shared list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Linq.SqlClient;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Provides filter properties for DayWiseSales.
    /// </summary>
    public class DayWiseSalesFilter : ModelBase
    {
        #region Instance Constructors/Destructors
        /// <summary>
        /// Initialize a new instance of the DayWiseSalesFilter class.
        /// </summary>
        public DayWiseSalesFilter()
        {
        }
        #endregion
        #region App

        #region Public Interface

        #region Methods

        /// <summary>
        /// Lots, FYInfo and the non-editable list are assigned by reference, so both filters share
        /// those objects and a CanEdit change on one shows on the other. StaffIds goes through
        /// ItemWiseCopy. Each text property is assigned after its date, and its setter parses the
        /// source's formatted text again, which can replace the date just copied.
        /// </summary>
        public void CloneFrom(ref DayWiseSalesFilter srcDayWiseSalesFilter)
        {
            Lots                            = srcDayWiseSalesFilter.Lots;
            StaffIds                        = srcDayWiseSalesFilter.StaffIds.ItemWiseCopy();
            FYInfo                          = srcDayWiseSalesFilter.FYInfo;
            ToDayWiseSalesDate              = srcDayWiseSalesFilter.ToDayWiseSalesDate;
            ToDayWiseSalesDateText          = srcDayWiseSalesFilter.ToDayWiseSalesDateText;
            FromDayWiseSalesDate            = srcDayWiseSalesFilter.FromDayWiseSalesDate;
            FromDayWiseSalesDateText        = srcDayWiseSalesFilter.FromDayWiseSalesDateText;
            _nonEditableProperties          = srcDayWiseSalesFilter._nonEditableProperties;
        }
        #endregion

        #region Properties

        public FYInfo FYInfo
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets collection of Lots
        /// </summary>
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
        /// False adds "ItemIds" to the non-editable list and true removes it; the getter reports
        /// whether the name is absent. Every CanEdit property below follows this pattern with its
        /// own key.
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

                // Enabling removes every occurrence, so the name cannot remain even if it had been
                // added more than once.
                if (value == true)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                    return;
                }

                // Disabling twice has no further effect, because the name is added only when it is
                // absent.
                if (_nonEditableProperties.Contains(propetyName))
                {
                    return;
                }

                _nonEditableProperties.Add(propetyName);
            }
        }

        /// <summary>
        /// Same add/remove pattern as CanEditItem, keyed on "CategoryIds".
        /// </summary>
        public bool CanEditCategory
        {
            get
            {
                return !_nonEditableProperties.Contains("CategoryIds");
            }
            set
            {
                const string propetyName = "CategoryIds";

                if (value == true)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                    return;
                }

                if (_nonEditableProperties.Contains(propetyName))
                {
                    return;
                }

                _nonEditableProperties.Add(propetyName);
            }
        }

        public DateTime ToDayWiseSalesDate
        {
            get
            {
                return _toDayWiseSalesDate;
            }
            set
            {
                _toDayWiseSalesDate = value;
            }
        }

        public string ToDayWiseSalesDateText
        {
            get
            {
                return _toDayWiseSalesDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                // The early return compares against DateTime.ToString(), whose format differs from
                // the getter's, so text read back from this property is still parsed again.
                if (value == _toDayWiseSalesDate.ToString())
                {
                    return;
                }

                try
                {
                    // Text that GetDateFromText cannot turn into a date, whether it returns null
                    // or throws, leaves InvalidDate stored, which ValidateToDayWiseSalesDate then
                    // reports.
                    DateTime? toDate           = GlobalUtilities.GetDateFromText(value);

                    if (toDate != null)
                    {
                        _toDayWiseSalesDate    = (DateTime)toDate;
                    }
                    else
                    {
                        _toDayWiseSalesDate    = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _toDayWiseSalesDate        = GlobalUtilities.InvalidDate;
                }

                // The raw text is kept, but the getter rebuilds its text from the date, so
                // unparsable input reads back as the formatted InvalidDate.
                _toDayWiseSalesDateText        = value;
            }
        }

        public DateTime FromDayWiseSalesDate
        {
            get
            {
                return _fromDayWiseSalesDate;
            }
            set
            {
                _fromDayWiseSalesDate = value;
            }
        }

        public string FromDayWiseSalesDateText
        {
            get
            {
                return _fromDayWiseSalesDate.ToStringInDDMMYYYYFormat();
            }
            set
            {
                // Same parsing rules as ToDayWiseSalesDateText, applied to the start date.
                if (value == _fromDayWiseSalesDate.ToString())
                {
                    return;
                }

                try
                {
                    DateTime? fromDate = GlobalUtilities.GetDateFromText(value);

                    if (fromDate != null)
                    {
                        _fromDayWiseSalesDate = (DateTime)fromDate;
                    }
                    else
                    {
                        _fromDayWiseSalesDate = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _fromDayWiseSalesDate = GlobalUtilities.InvalidDate;
                }

                _fromDayWiseSalesDateText = value;
            }
        }

        /// <summary>
        /// The list is exposed directly, so callers that add to it change this filter's state.
        /// </summary>
        public List<long> StaffIds
        {
            get
            {
                return _staffIds;
            }
            set
            {
                _staffIds = value;
            }
        }

        /// <summary>
        /// Same add/remove pattern as CanEditItem, keyed on "StaffIds".
        /// </summary>
        public bool CanEditStaff
        {
            get
            {
                return !_nonEditableProperties.Contains("StaffIds");
            }
            set
            {
                const string propetyName = "StaffIds";

                if (value == true)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                    return;
                }

                if (_nonEditableProperties.Contains(propetyName))
                {
                    return;
                }

                _nonEditableProperties.Add(propetyName);
            }
        }

        public bool CanEditToDayWiseSalesDate
        {
            get
            {
                return !_nonEditableProperties.Contains("ToDayWiseSalesDate");
            }
            set
            {
                const string propetyName = "ToDayWiseSalesDate";

                if (value == true)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                    return;
                }

                if (_nonEditableProperties.Contains(propetyName))
                {
                    return;
                }

                _nonEditableProperties.Add(propetyName);
            }
        }

        public bool CanEditFromDayWiseSalesDate
        {
            get
            {
                return !_nonEditableProperties.Contains("FromDayWiseSalesDate");
            }
            set
            {
                const string propetyName = "FromDayWiseSalesDate";

                if (value == true)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                    return;
                }

                if (_nonEditableProperties.Contains(propetyName))
                {
                    return;
                }

                _nonEditableProperties.Add(propetyName);
            }
        }

        #endregion

        #endregion

        #region Implementation

        #region Methods
        /// <summary>
        /// Returns null when the date parsed and lies inside FYInfo, and a resource message
        /// otherwise. FYInfo must be set before a parsed date is checked, because Contains is
        /// called on it.
        /// </summary>
        private string ValidateToDayWiseSalesDate()
        {
            if (_toDayWiseSalesDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_toDayWiseSalesDate))
                {
                    return null;
                }

                return StringResource.Error_DayWiseSalesFilter_ToDayWiseSalesDateOutOfCurrentFYInfo;
            }

            return StringResource.Error_DayWiseSalesFilter_InvalidToDayWiseSalesDate;
        }

        /// <summary>
        /// Same checks for the start date. Neither validator compares the two dates with each
        /// other, so a start date after the end date still passes.
        /// </summary>
        private string ValidateFromDayWiseSalesDate()
        {
            if (_fromDayWiseSalesDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_fromDayWiseSalesDate))
                {
                    return null;
                }

                return StringResource.Error_DayWiseSalesFilter_FromDayWiseSalesDateOutOfCurrentFYInfo;
            }

            return StringResource.Error_DayWiseSalesFilter_InvalidFromDayWiseSalesDate;
        }

        /// <summary>
        /// Names not listed in ValidatedProperties return null without any check, so each switch
        /// case needs a matching entry there to ever run.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;

            switch (propertyName)
            {
                case "ToDayWiseSalesDate":
                    error = ValidateToDayWiseSalesDate();
                    break;

                case "FromDayWiseSalesDate":
                    error = ValidateFromDayWiseSalesDate();
                    break;

                default:
                    break;
            }

            return error;
        }

        #region Utility Methods
        /// <summary>
        /// Example: an unparsed start date and an end date outside FYInfo give two messages, start
        /// first in ValidatedProperties order, and the method returns false. errors must be
        /// non-null because it is cleared first.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();

            string error = null;

            foreach (string property in ValidatedProperties)
            {
                error = GetValidationError(property);

                if (error != null)
                {
                    errors.Add(error);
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
        #endregion

        #endregion

        #region Variables

        private List<Lot> _lots                 = new List<Lot>();
        private List<Expression<Func<DayWiseSales, bool>>>  _predicates 
                                                = new List<Expression<Func<DayWiseSales, bool>>>();
        /// <summary>
        /// Names of properties whose editing is turned off; the CanEdit setters write it and
        /// CloneFrom shares it.
        /// </summary>
        private List<string>    _nonEditableProperties   = new List<string>();
        /// <summary>
        /// Both dates hold the default DateTime until they are set directly or through their text.
        /// </summary>
        private DateTime _toDayWiseSalesDate    = new DateTime();
        private DateTime _fromDayWiseSalesDate  = new DateTime();
        private string  _toDayWiseSalesDateText   = "";
        private string  _fromDayWiseSalesDateText = "";
        private List<long> _staffIds            = new List<long>();
        #endregion

        /// <summary>
        /// List of invalidatable properties.
        /// </summary>
        private static readonly string[] ValidatedProperties = { 
																     
                                                                "FromDayWiseSalesDate",
                                                                "ToDayWiseSalesDate"
																};
        #endregion
    }
}
