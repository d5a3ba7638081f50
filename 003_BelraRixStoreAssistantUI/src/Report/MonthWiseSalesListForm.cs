/*
 * Shows the month-wise sales list as a local RDLC report in a WinForms form filled by a docked
 * ReportViewer. The caller passes a filled StoreAssistantDataSet to the constructor and must set
 * DataContext to a MonthWiseSalesViewModel before the form loads. On Load the form first takes its
 * title from that view model, then finds the template, binds the MonthWiseSales table, passes
 * firm, user, filter and total values as report parameters, and renders. If no template name is
 * found or report setup throws, an error box is shown and the form closes itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;
using Microsoft.Reporting.WinForms;
using BelraRix.StoreAssistant.Core;

namespace BelraRix.StoreAssistant.UI.Report
{
    public class MonthWiseSalesListForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the caller's dataset object. The MonthWiseSales table is read from it only when
        /// the report is set up at load, so rows added before the form is shown still reach the
        /// report.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        /// <summary>
        /// The null check runs before InitializeComponent, so a null dataset fails at once with
        /// ArgumentNullException and no controls are built. The field stores the same dataset
        /// object the caller holds.
        /// </summary>
        public MonthWiseSalesListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }
            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        /// <summary>
        /// Holds the view model untyped. Both PreLoadingSettings and LoadReportParameters cast it
        /// to MonthWiseSalesViewModel. If it is still null at load, the first member access throws
        /// NullReferenceException; any other type throws InvalidCastException.
        /// </summary>
        public object DataContext { get; set; }

        /// <summary>
        /// Runs outside any try block, so a missing or wrong DataContext fails here and leaves the
        /// Load handler as an exception instead of showing the report error box.
        /// </summary>
        private void PreLoadingSettings()
        {
            Text = ((MonthWiseSalesViewModel) DataContext).TitleName;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = true;
        }

        private void MonthWiseSalesReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();

        }

        private void LoadReportParameters()
        {
            try
            {
                // Local mode makes the viewer render the RDLC file from disk with the data sources
                // attached below.
                reportViewer1.ProcessingMode = Microsoft.Reporting.WinForms.ProcessingMode.Local;
                // The path is plain string concatenation: folder, then file name, then
                // GlobalUtilities.FullStop and the extension. No separator is added, so the folder
                // value must already end with one, or the name gets joined onto the last folder
                // name.
                string reportFullPath = GlobalUtilities.GetMonthWiseSalesListTemplateFolder();
                string reportFileName = GlobalUtilities.GetDefaultMonthWiseSalesListTemplate();
                // A null template name skips all report setup and goes to the error branch.
                if (reportFileName != null)
                {
                    reportFullPath = reportFullPath + reportFileName + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportFullPath;

                    // The first argument must match the dataset name declared in the RDLC template
                    // for the report's data regions to bind to this table.
                    ReportDataSource dataSource = new ReportDataSource("MonthWiseSalesListDataSet",
                          _storeAssistantDataSet.Tables["MonthWiseSales"]);
                    // Clearing first leaves exactly one data source, so running the setup again on
                    // the same viewer does not add a second entry with the same name.
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(dataSource);
                    // Each parameter is set in its own SetParameters call, and every name must
                    // exist in the template. Each ...Text parameter carries a localized label from
                    // StringResource, and its partner carries the view model value, e.g.
                    // CreatedByText with User and StaffText with Staff.
                    var reportParameter = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("DocumentName", StringResource.MonthWiseSalesListReportTitle);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("FirmName", ((MonthWiseSalesViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("FYInfo", ((MonthWiseSalesViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("User", ((MonthWiseSalesViewModel)DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("StaffText", StringResource.Staff);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    // Reads through MonthWiseSalesFilterViewModel, so the selected staff, category
                    // and item must be non-null. A null selection throws, and the catch turns it
                    // into the can't-print message and closes the form.
                    reportParameter = new ReportParameter("Staff", ((MonthWiseSalesViewModel)DataContext).MonthWiseSalesFilterViewModel.SelectedStaff.StaffCodeAndStaffNameCombination);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("Category", ((MonthWiseSalesViewModel)DataContext).MonthWiseSalesFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("ItemName", ((MonthWiseSalesViewModel)DataContext).MonthWiseSalesFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    // The totals reach the report as strings made by the view model's ToString(2)
                    // call, not as numbers.
                    reportParameter = new ReportParameter("TotalIncentive", ((MonthWiseSalesViewModel)DataContext).TotalNormalIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("TotalSpecialIncentive", ((MonthWiseSalesViewModel)DataContext).TotalSpecialIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("TotalSale", ((MonthWiseSalesViewModel)DataContext).TotalSale.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("TotalTax", ((MonthWiseSalesViewModel)DataContext).TotalTax.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("TotalDiscount", ((MonthWiseSalesViewModel)DataContext).TotalDiscount.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("TotalExtraCharge", ((MonthWiseSalesViewModel)DataContext).TotalExtraCharge.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("TotalNetSale", ((MonthWiseSalesViewModel)DataContext).TotalNetSale.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    // Renders once, only after the data source and every parameter are in place.
                    reportViewer1.RefreshReport();

                }
                else
                {
                    // This close runs inside the Load handler, so a missing template leaves only
                    // the error box on screen.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_MonthWiseSalesList_CanNotPrint, StringResource.Close);
                    Close();
                }
            }
            catch (Exception exception)
            {
                // Catches any exception from path lookup, binding or parameter setup. The error
                // box shows its message under a details heading, then the form closes.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_MonthWiseSalesList_CanNotPrint, StringResource.Catch_Details_Heading, exception.Message, StringResource.Close);
                Close();
            }
        }
        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to the form's Load event in InitializeComponent. Title settings run first, then
        /// report setup, and both read DataContext.
        /// </summary>
        private void MonthWiseSalesListForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        #region Designer
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Fills the whole form through DockStyle.Fill and is created in InitializeComponent, after
        /// the constructor's null check.
        /// </summary>
        private ReportViewer reportViewer1;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            reportViewer1 = new ReportViewer();
            SuspendLayout();
            // 
            // reportViewer1
            // 
            reportViewer1.Dock = DockStyle.Fill;
            reportViewer1.Location = new Point(0, 0);
            reportViewer1.Name = "reportViewer1";
            reportViewer1.Size = new Size(984, 662);
            reportViewer1.TabIndex = 0;
            reportViewer1.Load += new EventHandler(reportViewer1_Load);
            // 
            // MonthWiseSalesListForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new Size(984, 662);
            Controls.Add(reportViewer1);
            Name = "MonthWiseSalesListForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "BillListReportForm";
            Load += new EventHandler(MonthWiseSalesListForm_Load);
            ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
