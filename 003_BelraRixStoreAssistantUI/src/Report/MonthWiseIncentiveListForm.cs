/*
 * Shows the month-wise incentive list in a ReportViewer that renders a local RDLC template. The
 * caller passes the shared dataset to the constructor and must set DataContext to a
 * MonthWiseIncentiveViewModel before the form loads. On Load, PreLoadingSettings first sets the
 * window title from the view model and the placement. LoadReportParameters then builds the
 * template path, binds the "MonthWiseIncentives" table as the report data, and sends label and
 * value parameters before rendering. If no default template is found, or any step in that method
 * throws, an error box is shown and the form closes.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;
using Microsoft.Reporting.WinForms;
using DataTable = System.Data.DataTable;

#endregion

namespace BelraRix.StoreAssistant.UI.Report
{
    public class MonthWiseIncentiveListForm : Form
    {
        #region Fields (1)

        /// <summary>
        /// Keeps the reference handed in by the constructor. The table inside it is read only when
        /// the form loads, not at construction.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        #endregion Fields


        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="MonthWiseIncentiveListForm" /> class.
        /// </summary>
        /// <param name="storeAssistantDataSet">The store assistant data set.</param>
        /// <exception cref="System.ArgumentNullException">
        /// storeAssistantDataSet
        /// </exception>
        public MonthWiseIncentiveListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            // The check runs before InitializeComponent, so no controls are created when the
            // argument is null.
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }
            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets or sets the data context.
        /// </summary>
        /// <value>The data context.</value>
        public object DataContext { get; set; }

        #endregion Properties

        private void PreLoadingSettings()
        {
            // A null DataContext makes the cast yield null and then throws on TitleName. Any other
            // type throws on the cast. This method runs outside the try in LoadReportParameters,
            // so such an exception is not turned into the error box.
            Text = ((MonthWiseIncentiveViewModel)DataContext).TitleName;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = true;
        }


        /// <summary>
        /// Runs the same two steps in the same order as MonthWiseIncentiveListForm_Load: window
        /// settings, then the report.
        /// </summary>
        private void MonthWiseIncentiveReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        private void LoadReportParameters()
        {
            try
            {
                // Local mode makes the viewer render the RDLC itself, from the DataSources and
                // parameters set below.
                reportViewer1.ProcessingMode = ProcessingMode.Local;
                var reportFile = GlobalUtilities.GetMonthWiseIncentiveListTemplateFolder();
                var defaultTemplate = GlobalUtilities.GetDefaultMonthWiseIncentiveListTemplate();

                // A null default template means there is nothing to render, so control goes to the
                // error branch instead.
                if (defaultTemplate != null)
                {
                    // The path is plain string concatenation. The folder value must already end
                    // with a separator, because nothing is inserted between it and the template
                    // name.
                    reportFile = reportFile + defaultTemplate + GlobalUtilities.FullStop +
                                 "rdlc";

                    reportViewer1.LocalReport.ReportPath = reportFile;

                    // The first argument must match the dataset name declared inside the RDLC. The
                    // cast exposes the "MonthWiseIncentives" table of the shared dataset as the
                    // rows of the report.
                    var reportDataSourceBalanceSheet = new ReportDataSource("MonthWiseIncentiveListDataSet",
                                                                            (DataTable)
                                                                            _storeAssistantDataSet.Tables[
                                                                                "MonthWiseIncentives"]);

                    // Clearing first keeps exactly one data source, even if the viewer already
                    // held one.
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(reportDataSourceBalanceSheet);

                    // Each SetParameters call passes one named value. Every name used below has to
                    // match a parameter declared in the template.
                    var parameterApplicationName = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(parameterApplicationName);

                    var parameterDocumentName = new ReportParameter("DocumentName",
                                                                    StringResource.
                                                                        MonthWiseIncentiveListReportTitle);
                    reportViewer1.LocalReport.SetParameters(parameterDocumentName);

                    var parameterFirmName = new ReportParameter("FirmName",
                                                                ((MonthWiseIncentiveViewModel)DataContext).CurrentFirm.
                                                                    FirmName);
                    reportViewer1.LocalReport.SetParameters(parameterFirmName);

                    // The financial-year information reaches the report as its ToString text.
                    var parameterFYInfo = new ReportParameter("FYInfo",
                                                              ((MonthWiseIncentiveViewModel)DataContext).CurrentFirm.
                                                                  CurrentFYInfo.
                                                                  ToString());
                    reportViewer1.LocalReport.SetParameters(parameterFYInfo);

                    //Created By
                    var parameterCreatedByText = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(parameterCreatedByText);

                    var parameterUser = new ReportParameter("User",
                                                            ((MonthWiseIncentiveViewModel)DataContext).CurrentUser.
                                                                UserName);
                    reportViewer1.LocalReport.SetParameters(parameterUser);

                    // Parameters come in pairs: a "…Text" caption from the string resources, then
                    // the value taken from the view model.
                    var parameterStaffText = new ReportParameter("StaffText", StringResource.Staff);
                    reportViewer1.LocalReport.SetParameters(parameterStaffText);

                    // Staff, category and item come from the filter view model's current
                    // selections. A null selection throws here, is caught below, and closes the
                    // form with the error box.
                    var parameterStaff = new ReportParameter("Staff",
                                                             ((MonthWiseIncentiveViewModel)DataContext)
                                                                 .MonthWiseIncentiveFilterViewModel.
                                                                 SelectedStaff.StaffCodeAndStaffNameCombination);
                    reportViewer1.LocalReport.SetParameters(parameterStaff);

                    var parameterCategoryText = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(parameterCategoryText);

                    var parameterCategory = new ReportParameter("Category",
                                                                ((MonthWiseIncentiveViewModel)DataContext)
                                                                    .MonthWiseIncentiveFilterViewModel.
                                                                    SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(parameterCategory);

                    var parameterItemNameText = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(parameterItemNameText);

                    var parameterItemName = new ReportParameter("ItemName",
                                                                ((MonthWiseIncentiveViewModel)DataContext)
                                                                    .MonthWiseIncentiveFilterViewModel.
                                                                    SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(parameterItemName);

                    // The totals are sent as text, because these ReportParameter constructors take
                    // string values.
                    var parameterTotalSale = new ReportParameter("TotalSale",
                                                                 ((MonthWiseIncentiveViewModel)DataContext).TotalSale.
                                                                     ToString(2));
                    reportViewer1.LocalReport.SetParameters(parameterTotalSale);


                    var parameterTotalIncentivableSale = new ReportParameter("TotalIncentivableSale",
                                                                             ((MonthWiseIncentiveViewModel)DataContext).
                                                                                 TotalIncentiveApplicableSale.ToString(2));
                    reportViewer1.LocalReport.SetParameters(parameterTotalIncentivableSale);

                    var parameterTotalNormalIncentive = new ReportParameter("TotalNormalIncentive",
                                                                            ((MonthWiseIncentiveViewModel)DataContext).
                                                                                TotalNormalIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(parameterTotalNormalIncentive);

                    var parameterTotalSpecialIncentive = new ReportParameter("TotalSpecialIncentive",
                                                                             ((MonthWiseIncentiveViewModel)DataContext).
                                                                                 TotalSpecialIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(parameterTotalSpecialIncentive);

                    var parameterTotalIncentive = new ReportParameter("TotalIncentive",
                                                                      ((MonthWiseIncentiveViewModel)DataContext)
                                                                          .TotalIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(parameterTotalIncentive);


                    // Rendering happens here, so this call must stay after the path, data source
                    // and every parameter have been set.
                    reportViewer1.RefreshReport();
                }
                else
                {
                    // With no template, the user is told the list cannot be printed.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_MonthWiseIncentiveList_CanNotPrint,
                                                         StringResource.Close);
                    // Closing inside the Load handler means the empty viewer is never left open.
                    Close();
                }
            }
            catch (Exception exception)
            {
                // Any exception from path building, data binding or parameter setup ends here. The
                // exception message is shown under a details heading, and then the form closes.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_MonthWiseIncentiveList_CanNotPrint,
                                                     StringResource.Catch_Details_Heading, exception.Message,
                                                     StringResource.Close);
                Close();
            }
        }

        /// <summary>
        /// InitializeComponent subscribes this to the viewer's own Load event. It does nothing,
        /// because the report is prepared from the form's Load event.
        /// </summary>
        private void reportViewer1_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// InitializeComponent subscribes this to the form's Load event. The window settings come
        /// first, then the report is built and rendered.
        /// </summary>
        private void MonthWiseIncentiveListForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose. base.Dispose then
            // disposes the form's child controls, including the viewer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Container created by designer code. It stays null unless components are added to it,
        /// which is why Dispose checks it.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Fills the whole client area, as set in InitializeComponent.
        /// </summary>
        private ReportViewer reportViewer1;

        #region Methods (1)

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            // MonthWiseIncentiveListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(984, 662);
            this.Controls.Add(this.reportViewer1);
            this.Name = "MonthWiseIncentiveListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BillListReportForm";
            this.Load += new System.EventHandler(this.MonthWiseIncentiveListForm_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
