/*
 * Holds the date range, staff list and lot list for a staff-wise incentive report, along with edit
 * locks for each field. Each date can be set directly or as text: the text setter parses into the
 * date and keeps the raw text, and the text getter shows either the formatted date or that raw
 * text. IsValid checks both dates against InvalidDate and against the FYInfo period, so FYInfo
 * must be assigned before validation. All the CanEdit properties share one list of locked field
 * names, which CloneFrom passes on to the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Filter
{
    public class StaffWiseIncentiveFilter : ModelBase
    {
        #region Private Methods

        // Validate the input fields

        private string ValidateToStaffWiseIncentiveDate()
        {
            // InvalidDate here means the text did not parse. A parsed date must also lie inside
            // FYInfo, so a well-formed date outside the current period gets its own message.
            // FYInfo must not be null when the date is valid.
            if (_toStaffWiseIncentiveDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_toStaffWiseIncentiveDate))
                {
                    return null;
                }
                return StringResource.Error_StaffWiseIncentiveFilter_ToStaffWiseIncentiveDateOutOfCurrentFYInfo;
            }

            return StringResource.Error_StaffWiseIncentiveFilter_InvalidToStaffWiseIncentiveDate;
        }

        /// <summary>
        /// Makes the same two checks as for the To date but returns the From messages. No
        /// comparison between From and To is made here.
        /// </summary>
        private string ValidateFromStaffWiseIncentiveDate()
        {
            if (_fromStaffWiseIncentiveDate != GlobalUtilities.InvalidDate)
            {
                if (FYInfo.Contains(_fromStaffWiseIncentiveDate))
                {
                    return null;
                }
                return StringResource.Error_StaffWiseIncentiveFilter_FromStaffWiseIncentiveDateOutOfCurrentFYInfo;
            }
            return StringResource.Error_StaffWiseIncentiveFilter_InvalidFromStaffWiseIncentiveDate;
        }

        /// <summary>
        /// Unknown property names give null; each date name maps to its own check.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string validationResult = null;

            switch (propertyName)
            {
                case "ToStaffWiseIncentiveDate":
                    {
                        validationResult = ValidateToStaffWiseIncentiveDate();
                    }
                    break;
                case "FromStaffWiseIncentiveDate":
                    {
                        validationResult = ValidateFromStaffWiseIncentiveDate();
                    }
                    break;
            }
            return validationResult;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lots and FYInfo are assigned rather than copied, and the lock list is shared with the
        /// source. Each date is set before its text. The text setter then parses the source's text
        /// again and stores it as the raw entry, so when the source date is invalid the copy keeps
        /// the same unparsed input.
        /// </summary>
        public void CloneFrom(ref StaffWiseIncentiveFilter srcStaffWiseIncentiveFilter)
        {
            Lots = srcStaffWiseIncentiveFilter.Lots;
            StaffIds = srcStaffWiseIncentiveFilter.StaffIds.ItemWiseCopy();
            FYInfo = srcStaffWiseIncentiveFilter.FYInfo;
            ToStaffWiseIncentiveDate = srcStaffWiseIncentiveFilter.ToStaffWiseIncentiveDate;
            ToStaffWiseIncentiveDateText = srcStaffWiseIncentiveFilter.ToStaffWiseIncentiveDateText;
            FromStaffWiseIncentiveDate = srcStaffWiseIncentiveFilter.FromStaffWiseIncentiveDate;
            FromStaffWiseIncentiveDateText = srcStaffWiseIncentiveFilter.FromStaffWiseIncentiveDateText;
            _nonEditableProperties = srcStaffWiseIncentiveFilter._nonEditableProperties;
        }

        /// <summary>
        /// errors must be non-null. It is cleared and then gets one message for each failing date,
        /// From before To, following ValidatedProperties. Returns true only when no message was
        /// added.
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

        public FYInfo FYInfo { get; set; }

        public List<Lot> Lots
        {
            get { return _lots; }
            set { _lots = value; }
        }

        /// <summary>
        /// Locks are kept as names in _nonEditableProperties, and this one uses the key 'ItemIds'.
        /// Setting false adds the key once, a second false leaves the list unchanged, and setting
        /// true removes every copy.
        /// </summary>
        public bool CanEditItem
        {
            get { return !_nonEditableProperties.Contains("ItemIds"); }
            set
            {
                const string propetyName = "ItemIds";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    _nonEditableProperties.Add(propetyName);
                }
            }
        }

        /// <summary>
        /// Uses the same locking as CanEditItem, under the key 'CategoryIds'.
        /// </summary>
        public bool CanEditCategory
        {
            get { return !_nonEditableProperties.Contains("CategoryIds"); }
            set
            {
                const string propetyName = "CategoryIds";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    _nonEditableProperties.Add(propetyName);
                }
            }
        }

        /// <summary>
        /// Setting the date directly leaves the stored raw text alone. The text getter still
        /// follows the date whenever it is not InvalidDate.
        /// </summary>
        public DateTime ToStaffWiseIncentiveDate
        {
            get { return _toStaffWiseIncentiveDate; }

            set { _toStaffWiseIncentiveDate = value; }
        }

        /// <summary>
        /// A valid date is shown through ToStringInDDMMYYYYFormat. The raw text is returned only
        /// after a failed parse, so a bad entry stays on screen.
        /// </summary>
        public string ToStaffWiseIncentiveDateText
        {
            get
            {
                return _toStaffWiseIncentiveDate.Equals(GlobalUtilities.InvalidDate)
                           ? _toStaffWiseIncentiveDateText
                           : _toStaffWiseIncentiveDate.ToStringInDDMMYYYYFormat();
            }

            set
            {
                // Text equal to the date's ToString output changes nothing. Otherwise the raw text
                // is stored first, then GetDateFromText decides the date. Both a missing value and
                // an exception set InvalidDate, which validation later reports as an invalid To
                // date.
                if (value == _toStaffWiseIncentiveDate.ToString())
                {
                    return;
                }
                _toStaffWiseIncentiveDateText = value;
                try
                {
                    DateTime? date = GlobalUtilities.GetDateFromText(value);
                    if (date.HasValue)
                    {
                        _toStaffWiseIncentiveDate = date.Value;
                    }
                    else
                    {
                        _toStaffWiseIncentiveDate = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _toStaffWiseIncentiveDate = GlobalUtilities.InvalidDate;
                }
            }
        }

        /// <summary>
        /// As with ToStaffWiseIncentiveDate, a direct set does not touch the stored From text.
        /// </summary>
        public DateTime FromStaffWiseIncentiveDate
        {
            get { return _fromStaffWiseIncentiveDate; }

            set { _fromStaffWiseIncentiveDate = value; }
        }

        public string FromStaffWiseIncentiveDateText
        {
            get
            {
                return _fromStaffWiseIncentiveDate.Equals(GlobalUtilities.InvalidDate)
                           ? _fromStaffWiseIncentiveDateText
                           : _fromStaffWiseIncentiveDate.ToStringInDDMMYYYYFormat();
            }

            set
            {
                // Follows the same parse rules as the To text: the raw value is kept, and both a
                // null result and an exception from GetDateFromText leave InvalidDate, which
                // ValidateFromStaffWiseIncentiveDate reports.
                if (value == _fromStaffWiseIncentiveDate.ToString())
                {
                    return;
                }
                _fromStaffWiseIncentiveDateText = value;
                try
                {
                    DateTime? date = GlobalUtilities.GetDateFromText(value);
                    if (date.HasValue)
                    {
                        _fromStaffWiseIncentiveDate = date.Value;
                    }
                    else
                    {
                        _fromStaffWiseIncentiveDate = GlobalUtilities.InvalidDate;
                    }
                }
                catch (Exception)
                {
                    _fromStaffWiseIncentiveDate = GlobalUtilities.InvalidDate;
                }
            }
        }

        /// <summary>
        /// CloneFrom passes this list through ItemWiseCopy instead of assigning it, unlike Lots.
        /// </summary>
        public List<long> StaffIds
        {
            get { return _staffIds; }
            set { _staffIds = value; }
        }

        /// <summary>
        /// Uses the lock key 'StaffIds'; setting false adds it once, and setting true removes every
        /// copy.
        /// </summary>
        public bool CanEditStaff
        {
            get { return !_nonEditableProperties.Contains("StaffIds"); }
            set
            {
                const string propetyName = "StaffIds";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    _nonEditableProperties.Add(propetyName);
                }
            }
        }

        /// <summary>
        /// The two date locks use the same names as the entries in ValidatedProperties.
        /// </summary>
        public bool CanEditToStaffWiseIncentiveDate
        {
            get { return !_nonEditableProperties.Contains("ToStaffWiseIncentiveDate"); }
            set
            {
                const string propetyName = "ToStaffWiseIncentiveDate";
                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    _nonEditableProperties.Add(propetyName);
                }
            }
        }

        public bool CanEditFromStaffWiseIncentiveDate
        {
            get { return !_nonEditableProperties.Contains("FromStaffWiseIncentiveDate"); }
            set
            {
                const string propetyName = "FromStaffWiseIncentiveDate";

                if (value)
                {
                    _nonEditableProperties.RemoveAll(s => s.Equals(propetyName));
                }
                else
                {
                    if (_nonEditableProperties.Contains(propetyName))
                    {
                        return;
                    }
                    _nonEditableProperties.Add(propetyName);
                }
            }
        }

        #endregion

        #region Private Variables

        private List<Lot> _lots = new List<Lot>();
        private List<Expression<Func<StaffWiseIncentive, bool>>> _predicates = new List<Expression<Func<StaffWiseIncentive, bool>>>();

        /// <summary>
        /// One list backs all five CanEdit properties; a name present in it means that field is
        /// locked.
        /// </summary>
        private List<string> _nonEditableProperties = new List<string>();
        private DateTime _toStaffWiseIncentiveDate = new DateTime();
        private DateTime _fromStaffWiseIncentiveDate = new DateTime();
        private string _toStaffWiseIncentiveDateText = "";
        private string _fromStaffWiseIncentiveDateText = "";
        private List<long> _staffIds = new List<long>();

        #endregion

        #region Private Constants

        /// <summary>
        /// From is listed first, so its error comes first in the list IsValid builds. A date left
        /// out of this array would never be checked.
        /// </summary>
        private static readonly string[] ValidatedProperties = new[] { "FromStaffWiseIncentiveDate", "ToStaffWiseIncentiveDate" };

        #endregion

    }
}
