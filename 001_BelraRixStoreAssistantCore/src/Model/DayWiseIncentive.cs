/*
 * An incentive tied to one date, which it also exposes as text through ToStringInDDMMYYYYFormat.
 */
using System;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class DayWiseIncentive:Incentive
    {
        public DayWiseIncentive():base()
        {

        }
        public String DateText
        {
            get
            {
                return Date.ToStringInDDMMYYYYFormat();
            }
        }

        public DateTime Date { get; set; }
    }
}
