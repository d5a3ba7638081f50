namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// What the demo warning shows: the installation id and the days left in the evaluation
    /// period.
    /// </summary>
    public class DemoWarning
    {
        public string Id { get; set; }

        /// <summary>
        /// Zero or less means the evaluation period is over.
        /// </summary>
        public int RemainingEvaluationDays { get; set; }
    }
}
