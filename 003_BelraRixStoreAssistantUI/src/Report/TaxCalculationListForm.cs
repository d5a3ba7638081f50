/*
 * Shows the tax calculation list as a local RDLC report in a WinForms form filled by a docked
 * ReportViewer. The caller passes a filled StoreAssistantDataSet to the constructor and sets
 * DataContext to a TaxCalculationViewModel before the form loads. On Load the form sets its title
 * from the view model, then finds the template, binds the TaxCalculations table, and passes firm,
 * date range, filter, total and user values as report parameters before rendering. A missing
 * template name or any exception during report setup shows an error box and closes the form.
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
    public class TaxCalculationListForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the caller's dataset object. The TaxCalculations table is taken from it only at
        /// load, so its rows must be filled by then.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        /// <summary>
        /// A null dataset throws ArgumentNullException before any controls are built.
        /// </summary>
        public TaxCalculationListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }
            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        /// <summary>
        /// Must hold a TaxCalculationViewModel by the time Load fires. A null value throws
        /// NullReferenceException on first use, and another type throws InvalidCastException.
        /// </summary>
        public object DataContext { get; set; }

        /// <summary>
        /// Not wrapped in the try block below, so a bad DataContext fails here and leaves the Load
        /// handler as an exception.
        /// </summary>
        private void PreLoadingSettings()
        {
            Text = ((TaxCalculationViewModel) DataContext).TitleName;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = true;
        }

        private void TaxCalculationReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();

        }

        private void LoadReportParameters()
        {
            try
            {
                reportViewer1.ProcessingMode = Microsoft.Reporting.WinForms.ProcessingMode.Local;
                // Folder, file name, GlobalUtilities.FullStop and the extension are joined with no
                // separator added, so the folder value must end with one.
                string reportFullPath = GlobalUtilities.GetTaxCalculationListTemplateFolder();
                string reportFileName = GlobalUtilities.GetDefaultTaxCalculationListTemplate();
                // A null template name skips setup and goes to the error branch.
                if (reportFileName != null)
                {
                    reportFullPath = reportFullPath + reportFileName + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportFullPath;

                    // The first argument must match the dataset name declared in the template for
                    // its data regions to bind to this table.
                    ReportDataSource dataSource = new ReportDataSource("TaxCalculationListDataSet",
                          _storeAssistantDataSet.Tables["TaxCalculations"]);
                    // Clearing first keeps exactly one data source, even if the setup runs again
                    // on the same viewer.
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(dataSource);
                    // Every parameter name must exist in the template. Label parameters (the
                    // ...Text ones) take localized text from StringResource, and their partners
                    // take values from the view model.
                    var reportParameter = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("DocumentName", StringResource.TaxCalculationReportTitle);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("FirmName", ((TaxCalculationViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("FYInfo", ((TaxCalculationViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("DateText", StringResource.Date);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    // Joins the from text, the localized To word and the to text with single
                    // spaces, e.g. from "A" and to "B" gives "A <To> B". Either text being null
                    // just leaves that part empty.
                    string dateRange = ((TaxCalculationViewModel) DataContext).TaxCalculationFilterViewModel.FromTaxCalculationDateText + " " +
                                       StringResource.To + " " +
                                       ((TaxCalculationViewModel) DataContext).TaxCalculationFilterViewModel.ToTaxCalculationDateText;
                    reportParameter = new ReportParameter("DateRange", dateRange);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    // The selected category and item must be non-null. Otherwise the exception is
                    // caught below, shown as the can't-print message, and the form closes.
                    reportParameter = new ReportParameter("Category", ((TaxCalculationViewModel)DataContext).TaxCalculationFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("ItemName", ((TaxCalculationViewModel)DataContext).TaxCalculationFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    // The totals are sent as strings made by the view model's ToString(2) call.
                    reportParameter = new ReportParameter("TotalTaxableAmount", ((TaxCalculationViewModel)DataContext).TotalTaxableAmount.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("TotalTax", ((TaxCalculationViewModel)DataContext).TotalTax.ToString(2));
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    reportParameter = new ReportParameter("User", ((TaxCalculationViewModel)DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(reportParameter);
                    // Renders once, after the data source and every parameter are set.
                    reportViewer1.RefreshReport();

                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_TaxCalculationList_CanNotPrint, StringResource.Close);
                    // Closing inside the Load handler leaves only the error box visible.
                    Close();
                }
            }
            catch (Exception exception)
            {
                // Any exception from path lookup, binding or parameters ends here. Its message
                // appears under a details heading and the form closes.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_TaxCalculationList_CanNotPrint, StringResource.Catch_Details_Heading, exception.Message, StringResource.Close);
                Close();
            }
        }
        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Subscribed to Load in InitializeComponent. It sets the title first, then the report, and
        /// both read DataContext.
        /// </summary>
        private void TaxCalculationListForm_Load(object sender, EventArgs e)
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
        /// Fills the form through DockStyle.Fill and is created in InitializeComponent.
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
            // TaxCalculationListForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new Size(984, 662);
            Controls.Add(reportViewer1);
            Name = "TaxCalculationListForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "BillListReportForm";
            Load += new EventHandler(TaxCalculationListForm_Load);
            ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
