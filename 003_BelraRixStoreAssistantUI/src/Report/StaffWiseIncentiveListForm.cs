/*
 * Displays a staff-wise incentive list as a local RDLC report in a ReportViewer that fills the
 * form. The report is bound to the "StaffWiseIncentives" table of a caller-supplied
 * StoreAssistantDataSet, and its parameters come from a StaffWiseIncentiveViewModel. These include
 * the firm, the user, the filter's date range, staff, category and item, and five totals:
 * incentive, special incentive, normal incentive, sale and incentivable sale. The caller must set
 * DataContext before the form loads. The Load handler sets the title through PreLoadingSettings
 * and then builds the report in LoadReportParameters. A missing template name or any exception
 * during setup shows an error and closes the form.
 */
using System;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.ViewModel;
 
using Microsoft.Reporting.WinForms;

using System.ComponentModel;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;

namespace BelraRix.StoreAssistant.UI.Report 
{
    public class StaffWiseIncentiveListForm : Form
    {
        #region Properties
        #region Data Context
        /// <summary>
        /// Must be a StaffWiseIncentiveViewModel when the form loads. The cast in
        /// PreLoadingSettings is outside any try block, so a wrong type or null there surfaces as
        /// an unhandled exception from Load.
        /// </summary>
        public object DataContext { get; set; }
        #endregion

        #region Private Members
        /// <summary>
        /// Only the "StaffWiseIncentives" table is read, when the report loads, so that table needs
        /// its rows before the form is shown.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        #region components
        private System.ComponentModel.IContainer components;
        private ReportViewer reportViewer1;
        #endregion
        #endregion
        #endregion

        #region Destructor
        /// <summary>
        /// Releases the designer container only on explicit disposal and only when it exists. The
        /// base call then disposes the form and the report viewer it contains.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(984, 662);
            this.reportViewer1.TabIndex = 0;
            this.reportViewer1.Load += new System.EventHandler(this.reportViewer1_Load);
            // 
            // StaffWiseIncentiveListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(984, 662);
            this.Controls.Add(this.reportViewer1);
            this.Name = "StaffWiseIncentiveListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BillListReportForm";
            this.Load += new System.EventHandler(this.StaffWiseIncentiveListForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructor
        /// <summary>
        /// The dataset arrives by ref, but it is only stored and never reassigned, so the caller's
        /// reference is unchanged. Rejecting null before InitializeComponent means no controls are
        /// created for bad input.
        /// </summary>
        public StaffWiseIncentiveListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }

            _storeAssistantDataSet = storeAssistantDataSet;

            InitializeComponent();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs first, so the window already shows the view model's title even if report setup then
        /// fails and closes the form.
        /// </summary>
        private void PreLoadingSettings()
        {
            this.Text = ((StaffWiseIncentiveViewModel)DataContext).TitleName;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
        }

        private void StaffWiseIncentiveReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        /// <summary>
        /// Configures the viewer in a fixed order: template path, then data source, then
        /// parameters, then rendering. Each parameter is set in its own SetParameters call, and its
        /// name must match a parameter declared in the template.
        /// </summary>
        private void LoadReportParameters()
        {

            try
            {
                // Local processing reads the template from disk and takes its data from the
                // in-memory dataset instead of a report server.
                reportViewer1.ProcessingMode = ProcessingMode.Local;
                string reportpath = GlobalUtilities.GetStaffWiseIncentiveListTemplateFolder();
                string template = GlobalUtilities.GetDefaultStaffWiseIncentiveListTemplate();

                // A null template name means nothing can be rendered, so control goes to the else
                // branch, which reports the error and closes the form.
                if (template != null)
                {
                    // The path is plain concatenation: the folder text must end with a separator.
                    // For example, "Reports\" and "Default" give "Reports\Default" + FullStop +
                    // "rdlc".
                    reportpath = reportpath + template + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportpath;

                    // The name "StaffWiseIncentiveListDataSet" has to equal the dataset name
                    // inside the template. Clearing before adding leaves this table as the only
                    // source.
                    ReportDataSource ds = new ReportDataSource("StaffWiseIncentiveListDataSet", _storeAssistantDataSet.Tables["StaffWiseIncentives"]);
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(ds);



                    // Fixed captions come from StringResource, while firm, user, filter and total
                    // values come from the view model.
                    ReportParameter p2 = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(p2);


                    ReportParameter p3 = new ReportParameter("DocumentName", StringResource.StaffWiseIncentiveReportTitle);
                    reportViewer1.LocalReport.SetParameters(p3);

                    ReportParameter p4 = new ReportParameter("FirmName", ((StaffWiseIncentiveViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(p4);

           
                    ReportParameter p5 = new ReportParameter("FYInfo", ((StaffWiseIncentiveViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(p5);

                    ReportParameter p10 = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(p10);

                    ReportParameter p11 = new ReportParameter("User", ((StaffWiseIncentiveViewModel)DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(p11);

                    ReportParameter p12 = new ReportParameter("DateText", StringResource.Date);
                    reportViewer1.LocalReport.SetParameters(p12);

                    // Builds the date-range caption as the from text, StringResource.To and the to
                    // text, separated by single spaces. From text A and to text B give "A <To> B".
                    string filterDateRange = ((StaffWiseIncentiveViewModel)DataContext).StaffWiseIncentiveFilterViewModel.FromStaffWiseIncentiveDateText + " "  + StringResource.To + " " +
                        ((StaffWiseIncentiveViewModel)DataContext).StaffWiseIncentiveFilterViewModel.ToStaffWiseIncentiveDateText;
                    ReportParameter p13 = new ReportParameter("DateRange", filterDateRange);
                    reportViewer1.LocalReport.SetParameters(p13);

                    ReportParameter p14 = new ReportParameter("StaffText", StringResource.Staff);
                    reportViewer1.LocalReport.SetParameters(p14);

                    // Reads the selected staff, category and item from the filter. A null
                    // selection throws inside the try block, which then reports the error and
                    // closes the form.
                    ReportParameter p15 = new ReportParameter("Staff", ((StaffWiseIncentiveViewModel)DataContext).StaffWiseIncentiveFilterViewModel.SelectedStaff.StaffCodeAndStaffNameCombination);
                    reportViewer1.LocalReport.SetParameters(p15);

                    ReportParameter p16 = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(p16);

                    ReportParameter p17 = new ReportParameter("Category", ((StaffWiseIncentiveViewModel)DataContext).StaffWiseIncentiveFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(p17);

                    ReportParameter p18 = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(p18);

                    ReportParameter p19 = new ReportParameter("ItemName", ((StaffWiseIncentiveViewModel)DataContext).StaffWiseIncentiveFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(p19);

                    // Each total is passed as text produced by ToString(2), so the template
                    // receives formatted strings rather than numbers.
                    ReportParameter p20 = new ReportParameter("TotalIncentive", ((StaffWiseIncentiveViewModel)DataContext).TotalIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(p20);

                    ReportParameter p21 = new ReportParameter("TotalSpecialIncentive", ((StaffWiseIncentiveViewModel)DataContext).TotalSpecialIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(p21);

                    ReportParameter p22 = new ReportParameter("TotalNormalIncentive", ((StaffWiseIncentiveViewModel)DataContext).TotalNormalIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(p22);

                    ReportParameter p23 = new ReportParameter("TotalSale", ((StaffWiseIncentiveViewModel)DataContext).TotalSale.ToString(2));
                    reportViewer1.LocalReport.SetParameters(p23);

                    ReportParameter p24 = new ReportParameter("TotalIncentivableSale", ((StaffWiseIncentiveViewModel)DataContext).TotalIncentivableSale.ToString(2));
                    reportViewer1.LocalReport.SetParameters(p24);

              

                    // Renders only after the data source and all parameters are in place.
                    reportViewer1.RefreshReport();


                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_StaffWiseIncentiveList_CanNotPrint, StringResource.Close);
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Catches failures from any setup step, including a bad path, a missing table or a
                // null view-model member. It shows the exception message and closes the form so
                // that no partly configured report stays on screen.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_StaffWiseIncentiveList_CanNotPrint, StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                Close();
            }

        }
      
        #endregion

        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Attached to the form's Load event in InitializeComponent, so this handler starts title
        /// setup and report loading.
        /// </summary>
        private void StaffWiseIncentiveListForm_Load(object sender, EventArgs e)
        {

            PreLoadingSettings();
            LoadReportParameters();
        }
    }
}
