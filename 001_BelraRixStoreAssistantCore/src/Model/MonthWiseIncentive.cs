using System;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// Incentive amounts over one month, bounded by StartDate and EndDate.
    /// </summary>
    public class MonthWiseIncentive : Incentive
    {
        public MonthWiseIncentive() : base()
        {
        }

        /// <summary>
        /// The month as the period it covers, in the same form as MonthWiseSales.DateText, e.g.
        /// "01-Apr-2012 To 30-Apr-2012".
        /// </summary>
        public string DateText
        {
            get
            {
                return StartDate.ToString("dd-MMM-yyyy") + GlobalUtilities.Space + Properties.StringResource.To + GlobalUtilities.Space + EndDate.ToString("dd-MMM-yyyy");
            }
        }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
