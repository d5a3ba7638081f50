using System.ComponentModel;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Helper
{
    #region Public Methods

    public class AdvBackgroundWorker : BackgroundWorker
    {
        public bool IsCancelled { get; set; }


        /// <summary>
        /// Clamps to 0–100 before reporting. For example, 130 reports 100 and -5 reports 0.
        /// </summary>
        public void ReportProgress(int progress)
        {
            if (progress < 0)
                base.ReportProgress(0);
            else if (progress > 100)
                base.ReportProgress(100);
            else
                base.ReportProgress(progress);
        }

        /// <summary>
        /// An exception thrown by the work is reported once the completion handlers have run (and
        /// closed the progress dialog), so a failed load never ends silently.
        /// </summary>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);
            if (e.Error != null)
            {
                e.Error.ReportException(e.Error.Message);
            }
        }
    }
    #endregion
}
