/*
 * Adds, to the rounded incentive amounts, the staff member they belong to.
 */
namespace BelraRix.StoreAssistant.Core.Model
{
    public class StaffWiseIncentive : Incentive
    {
        public Staff Staff { get; set; }
    }
}
