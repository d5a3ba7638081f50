// Stand-in for Microsoft's ReportViewer WinForms control, used because no registry serves it here. It is a
// plain UserControl that holds a LocalReport; RefreshReport processes the report (see LocalReport) and shows
// nothing. The Print event is declared for the forms that subscribe to it; nothing raises it.
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// How a report is processed. Only local processing is stood in for.
    /// </summary>
    public enum ProcessingMode
    {
        Local,
        Remote
    }

    /// <summary>
    /// The handler of the viewer's Print event.
    /// </summary>
    public delegate void ReportPrintEventHandler(object sender, ReportPrintEventArgs e);

    /// <summary>
    /// The data of the viewer's Print event.
    /// </summary>
    public class ReportPrintEventArgs : System.ComponentModel.CancelEventArgs
    {
    }

    /// <summary>
    /// The report viewer control.
    /// </summary>
    public class ReportViewer : UserControl
    {
        #region Fields
        private readonly LocalReport _localReport = new LocalReport();
        #endregion

        #region Properties
        public ProcessingMode ProcessingMode { get; set; }

        public LocalReport LocalReport
        {
            get { return this._localReport; }
        }
        #endregion

        #region Events
        public event ReportPrintEventHandler Print;
        #endregion

        #region Methods
        /// <summary>
        /// Processes the local report: its template must declare every data source given.
        /// </summary>
        public void RefreshReport()
        {
            this._localReport.Process();
        }
        #endregion
    }
}
