/*
 * Shows a local RDLC day-wise sales report for a data set passed in by the caller. On form load,
 * the form title comes from the view model in DataContext, which must be a DayWiseSalesViewModel.
 * The template path is built from the default template name. The shared table is bound as the
 * report's only data source. Labels, filter choices, firm and user details and totals are pushed
 * in as report parameters before rendering. If no default template exists, or any step throws, an
 * error message is shown and the form closes.
 */
namespace BelraRix.StoreAssistant.UI.Report
{
    using System;
    using System.Windows.Forms;
    using Core;
    using Core.BLL;
    using Core.Properties;
    using Core.Report.DataSet;
    using Core.ViewModel;
    using Microsoft.Reporting.WinForms;

    public class DayWiseSalesListForm : Form
    {
        #region Global Declarations
        /// <summary>
        /// Designer container released in Dispose. The report viewer is added to Controls, so the
        /// form disposes it from there.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        /// <summary>
        /// Caller-owned data set whose "DayWiseSales" table feeds the report. It is held only as a
        /// reference and never changed here.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;
        #endregion
        #region Events
        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }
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
            // DayWiseSalesListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(984, 662);
            this.Controls.Add(this.reportViewer1);
            this.Name = "DayWiseSalesListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BillListReportForm";
            this.Load += new System.EventHandler(this.DayWiseSalesListForm_Load);
            this.ResumeLayout(false);
        }
        #region Constructors and Destructors
        /// <summary>
        /// A null data set is rejected before any controls are built. The DataContext view model is
        /// not set here, so the caller must assign it before the form is shown.
        /// </summary>
        public DayWiseSalesListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null) throw new ArgumentNullException("storeAssistantDataSet");
            _storeAssistantDataSet = storeAssistantDataSet;

            InitializeComponent();
        }
        #endregion
        #region Overrides

        #region Methods and Overrides
        /// <summary>
        /// Replaces the designer title with the view model's TitleName. The cast throws if
        /// DataContext is not a DayWiseSalesViewModel, and this call is outside the try block in
        /// LoadReportParameters.
        /// </summary>
        private void PreLoadingSettings()
        {
            Text = ((DayWiseSalesViewModel) DataContext).TitleName;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = true;
        }
        #endregion
        #endregion
        #region Properties
        public object DataContext { get; set; }
        #endregion
        private void BillListReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }
        /// <summary>
        /// Parameters go in one at a time after the template path and data source are set. Each
        /// name has to match a parameter declared in that template. Any exception along the way is
        /// caught below.
        /// </summary>
        private void LoadReportParameters()
        {
            try
            {
                reportViewer1.ProcessingMode = ProcessingMode.Local;
                // When the default template is null, nothing is rendered and the else branch
                // closes the form.
                var filePath = GlobalUtilities.GetDayWiseSalesListTemplateFolder();
                var defaultTemplate = GlobalUtilities.GetDefaultDayWiseSalesListTemplate();
                if (defaultTemplate != null)
                {
                    // Plain concatenation adds no separator between folder and name. The folder
                    // value must already end with one for the result to point inside it. FullStop
                    // plus "rdlc" forms the extension.
                    filePath = filePath + defaultTemplate + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = filePath;
                    // "DayWiseSalesListDataSet" must match the data set name the template expects.
                    // The rows come from the shared data set's "DayWiseSales" table.
                    var storeAssistantDataSource = new ReportDataSource("DayWiseSalesListDataSet", _storeAssistantDataSet.Tables["DayWiseSales"]);
                    // Clearing first leaves this data source as the only one in the local report.
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(storeAssistantDataSource);
                    {
                        var applicationName = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                        reportViewer1.LocalReport.SetParameters(applicationName);
                    }
                    {
                        var documentName = new ReportParameter("DocumentName", StringResource.DayWiseSalesListReportTitle);
                        reportViewer1.LocalReport.SetParameters(documentName);
                    }
                    {
                        // Firm, financial year and user values are read through DataContext. A
                        // missing CurrentFirm or CurrentUser throws, which the catch turns into
                        // the error message and close.
                        var firmName = new ReportParameter("FirmName", ((DayWiseSalesViewModel) DataContext).CurrentFirm.FirmName);
                        reportViewer1.LocalReport.SetParameters(firmName);
                    }
                    {
                        var fyName = new ReportParameter("FYInfo", ((DayWiseSalesViewModel) DataContext).CurrentFirm.CurrentFYInfo.ToString());
                        reportViewer1.LocalReport.SetParameters(fyName);
                    }
                    {
                        var createdByText = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                        reportViewer1.LocalReport.SetParameters(createdByText);
                    }
                    {
                        var createdBy = new ReportParameter("User", ((DayWiseSalesViewModel) DataContext).CurrentUser.UserName);
                        reportViewer1.LocalReport.SetParameters(createdBy);
                    }
                    {
                        var dateText = new ReportParameter("DateText", StringResource.Date);
                        reportViewer1.LocalReport.SetParameters(dateText);
                    }
                    {
                        // Builds the text as the from-date text, a space, the localized "to" word,
                        // a space, then the to-date text.
                        string rangeText = ((DayWiseSalesViewModel)DataContext).DayWiseSalesFilterViewModel.FromDayWiseSalesDateText + " " + StringResource.To + " " + ((DayWiseSalesViewModel)DataContext).DayWiseSalesFilterViewModel.ToDayWiseSalesDateText;
                        var date = new ReportParameter("DateRange", rangeText);
                        reportViewer1.LocalReport.SetParameters(date);
                    }
                    {
                        var dateText = new ReportParameter("StaffText", StringResource.Staff);
                        reportViewer1.LocalReport.SetParameters(dateText);
                    }
                    {
                        // Staff, category and item values read the filter's current selections.
                        // Each selection must be non-null, or the catch block closes the form.
                        var date = new ReportParameter("Staff", ((DayWiseSalesViewModel)DataContext).DayWiseSalesFilterViewModel.SelectedStaff.StaffCodeAndStaffNameCombination);
                        reportViewer1.LocalReport.SetParameters(date);
                    }
                    {
                        var dateText = new ReportParameter("CategoryText", StringResource.Category);
                        reportViewer1.LocalReport.SetParameters(dateText);
                    }
                    {
                        var date = new ReportParameter("Category", ((DayWiseSalesViewModel)DataContext).DayWiseSalesFilterViewModel.SelectedCategory.CategoryName);
                        reportViewer1.LocalReport.SetParameters(date);
                    }
                    {
                        var dateText = new ReportParameter("ItemNameText", StringResource.ItemName);
                        reportViewer1.LocalReport.SetParameters(dateText);
                    }
                    {
                        var date = new ReportParameter("ItemName", ((DayWiseSalesViewModel)DataContext).DayWiseSalesFilterViewModel.SelectedItem.ItemName);
                        reportViewer1.LocalReport.SetParameters(date);
                    }
                    {
                        // The totals are turned into strings with ToString(2) before being passed,
                        // since report parameters here carry text.
                        var totalIncentive = new ReportParameter("TotalIncentive", ((DayWiseSalesViewModel) DataContext).TotalNormalIncentive.ToString(2));
                        reportViewer1.LocalReport.SetParameters(totalIncentive);
                    }
                    {
                        var totalSpecialIncentive = new ReportParameter("TotalSpecialIncentive", ((DayWiseSalesViewModel) DataContext).TotalSpecialIncentive.ToString(2));
                        reportViewer1.LocalReport.SetParameters(totalSpecialIncentive);
                    }
                    {
                        var totalSale = new ReportParameter("TotalSale", ((DayWiseSalesViewModel) DataContext).TotalSale.ToString(2));
                        reportViewer1.LocalReport.SetParameters(totalSale);
                    }
                    {
                        var totalTax = new ReportParameter("TotalTax", ((DayWiseSalesViewModel) DataContext).TotalTax.ToString(2));
                        reportViewer1.LocalReport.SetParameters(totalTax);
                    }
                    {
                        var totalDiscount = new ReportParameter("TotalDiscount", ((DayWiseSalesViewModel) DataContext).TotalDiscount.ToString(2));
                        reportViewer1.LocalReport.SetParameters(totalDiscount);
                    }
                    {
                        var totalExtraCharge = new ReportParameter("TotalExtraCharge", ((DayWiseSalesViewModel) DataContext).TotalExtraCharge.ToString(2));
                        reportViewer1.LocalReport.SetParameters(totalExtraCharge);
                    }
                    {
                        var totalNetSale = new ReportParameter("TotalNetSale", ((DayWiseSalesViewModel) DataContext).TotalNetSale.ToString(2));
                        reportViewer1.LocalReport.SetParameters(totalNetSale);
                    }
                    // Renders only after the data source and every parameter above are in place.
                    reportViewer1.RefreshReport();
                }
                else
                {
                    //No default template found.
                    //Informing user about it.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_DayWiseSalesList_CanNotPrint, StringResource.Close);
                    // Closing from inside the Load handler dismisses the form before the user sees
                    // an empty viewer.
                    base.Close();
                }
            }
            catch (Exception exception)
            {
                // Uses the same error text as the missing-template case, with the exception
                // message added as details.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_DayWiseSalesList_CanNotPrint, StringResource.Catch_Details_Heading, exception.Message, StringResource.Close);
                base.Close();
            }
        }
        private void reportViewer1_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The designer wires this handler to the form's Load event, so the title and report are
        /// set once the form loads.
        /// </summary>
        private void DayWiseSalesListForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }
    }
}
