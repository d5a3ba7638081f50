/*
 * Shows the staff list as a local RDLC report in a docked ReportViewer, following the same steps
 * as the item list form. The caller passes the data set to the constructor and must set
 * DataContext to a StaffListViewModel before Load. Load then sets the caption, binds the Staffs
 * table, sends the header labels plus the staff name and code filters as parameters, and renders.
 * A missing template name or any exception shows the staff print error and closes the form.
 */
using System;
using System.Windows.Forms;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;

using Microsoft.Reporting.WinForms;

namespace BelraRix.StoreAssistant.UI.Report
{
    public partial class StaffListForm : Form
    {
        #region Member Variables

        /// <summary>
        /// Read on Load for its Staffs table; the constructor guarantees it is not null.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        #endregion Member Variables

        #region Public Properties

        /// <summary>
        /// Must hold a StaffListViewModel before Load. PreLoadingSettings casts it outside any try
        /// block, so a wrong or null value throws from the Load handler.
        /// </summary>
        public object DataContext { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Rejects null before InitializeComponent; the ref is only read, and the form keeps the
        /// reference it held.
        /// </summary>
        public StaffListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }

            this._storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        private void PreLoadingSettings()
        {
            this.Text = ((StaffListViewModel)this.DataContext).TitleName;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
        }

        private void StaffListReportForm_Load(object sender, EventArgs e)
        {
            this.PreLoadingSettings();
            this.LoadReportParameters();
        }

        /// <summary>
        /// Order matters: the template path and data source are set before the parameters, and
        /// RefreshReport comes last so rendering uses them all.
        /// </summary>
        private void LoadReportParameters()
        {
            try
            {
                this.reportViewer1.ProcessingMode = ProcessingMode.Local;

                string templateFile = GlobalUtilities.GetStaffListTemplateFolder();

                string templateName = GlobalUtilities.GetDefaultStaffListTemplate();

                if (templateName != null)
                {
                    // Folder and name are joined directly, so the folder value must end with a
                    // path separator.
                    templateFile = (templateFile + templateName + GlobalUtilities.FullStop + "rdlc");

                    this.reportViewer1.LocalReport.ReportPath = templateFile;
                    // StaffListDataSet must match the data set name in the template; clearing
                    // first leaves this as the only source.
                    ReportDataSource rds1 = new ReportDataSource("StaffListDataSet", this._storeAssistantDataSet.Tables["Staffs"]);
                    this.reportViewer1.LocalReport.DataSources.Clear();
                    this.reportViewer1.LocalReport.DataSources.Add(rds1);

                    ReportParameter rp = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    this.reportViewer1.LocalReport.SetParameters(rp);

                    ReportParameter rpDocumentName = new ReportParameter("DocumentName", StringResource.StaffListReportTitle);
                    this.reportViewer1.LocalReport.SetParameters(rpDocumentName);

                    ReportParameter rpFirmName = new ReportParameter("FirmName", ((StaffListViewModel)DataContext).CurrentFirm.FirmName);
                    this.reportViewer1.LocalReport.SetParameters(rpFirmName);

                    ReportParameter rpFYInfo = new ReportParameter("FYInfo", ((StaffListViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    this.reportViewer1.LocalReport.SetParameters(rpFYInfo);

                    ReportParameter rpCreatedByText = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    this.reportViewer1.LocalReport.SetParameters(rpCreatedByText);

                    ReportParameter rpUser = new ReportParameter("User", ((StaffListViewModel)DataContext).CurrentUser.UserName);
                    this.reportViewer1.LocalReport.SetParameters(rpUser);

                    // Each *Text parameter carries a localized label and the one after it carries
                    // its filter value; unlike the item report, there are no range parameters.
                    ReportParameter rpStaffNameText = new ReportParameter("StaffNameText", StringResource.StaffName);
                    this.reportViewer1.LocalReport.SetParameters(rpStaffNameText);

                    ReportParameter rpStaffName = new ReportParameter("StaffName", ((StaffListViewModel)DataContext).StaffFilterViewModel.StaffName);
                    this.reportViewer1.LocalReport.SetParameters(rpStaffName);

                    ReportParameter rpStaffNameSearchOption = new ReportParameter("StaffNameSearchOption", ((StaffListViewModel)DataContext).StaffFilterViewModel.StaffNameSearchOption);
                    this.reportViewer1.LocalReport.SetParameters(rpStaffNameSearchOption);

                    ReportParameter rpStaffCodeText = new ReportParameter("StaffCodeText", StringResource.StaffCode);
                    this.reportViewer1.LocalReport.SetParameters(rpStaffCodeText);

                    ReportParameter rpStaffCode = new ReportParameter("StaffCode", ((StaffListViewModel)DataContext).StaffFilterViewModel.StaffCodeText);
                    this.reportViewer1.LocalReport.SetParameters(rpStaffCode);

                    this.reportViewer1.RefreshReport();
                }
                else
                {
                    // Closes right after the message, so no empty viewer stays open.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_StaffList_CanNotPrint, StringResource.Close);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Shows the exception message under the details heading before closing.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_StaffList_CanNotPrint, StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                this.Close();
            }
        }
        
        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Attached to the form's Load event by the designer code, so DataContext must be set
        /// before the form is shown.
        /// </summary>
        private void StaffListForm_Load(object sender, EventArgs e)
        {
            this.PreLoadingSettings();
            this.LoadReportParameters();
        }
    }
}
