/*
 * A Sales record for a date range that adds start and end dates and a display string built from
 * them.
 */
using System;
using BelraRix.StoreAssistant.Core.BLL;
using System.Linq.Expressions;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class MonthWiseSales : Sales
    {
        #region <Constructors>

        public MonthWiseSales()
            : base()
        {
        }

        #endregion <Constructors>

        #region <Properties>

        public string DateText
        {
            get
            {
                // Gives both dates as "dd-MMM-yyyy" joined by the To resource between spaces;
                // month abbreviations follow the current culture.
                return StartDate.ToString("dd-MMM-yyyy") + GlobalUtilities.Space + Properties.StringResource.To + GlobalUtilities.Space + EndDate.ToString("dd-MMM-yyyy");
            }
        }

        public DateTime StartDate
        {
            get;
            set;
        }

        public DateTime EndDate
        {
            get;
            set;
        }
        #endregion <Properties>
    }
}
