/*
 * Shows a list of bills as a local RDLC report in a ReportViewer that fills the window. The
 * constructor stores a dataset whose "Bills" table feeds the report. The caller must set
 * DataContext to a BillListViewModel before the form loads, because the Load handler casts it to
 * read the title, firm, filter choices, totals and user. On Load the form first applies window
 * settings, then builds the template path, binds the table and sets one report parameter per label
 * or value. If no template name is configured, or any step throws, an error box is shown and the
 * form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;
using Microsoft.Reporting.WinForms;

namespace BelraRix.StoreAssistant.UI.Report
{
    public class BillListForm : Form
    {
        #region Properties

        /// <summary>
        /// Untyped, but every read casts it to BillListViewModel, so it must hold one before Load
        /// fires.
        /// </summary>
        public object DataContext { get; set; }

        /// <summary>
        /// Only the "Bills" table of this dataset is read, when the report is built on Load.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        private IContainer components;

        private ReportViewer reportViewer1;

        #endregion

        #region Constructor

        /// <summary>
        /// Null is rejected before InitializeComponent runs, so a form is never built without a
        /// dataset to bind.
        /// </summary>
        public BillListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }
            _storeAssistantDataSet = storeAssistantDataSet;

            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs before the report is built, so the title comes from the view model's TitleName even
        /// if report loading later fails.
        /// </summary>
        private void PreLoadingSettings()
        {
            Text = ((BillListViewModel) DataContext).TitleName;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = true;
        }

        /// <summary>
        /// Settings come first, then the report; LoadReportParameters may close the form itself on
        /// error.
        /// </summary>
        private void BillListReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        private void LoadReportParameters()
        {
            try
            {
                // Local mode renders the RDLC file from disk using the data sources supplied in
                // code, with no report server.
                reportViewer1.ProcessingMode = ProcessingMode.Local;

                string reportPath = GlobalUtilities.GetBillListTemplateFolder();
                string billHisoryTemplateNameFromTheSettings = GlobalUtilities.GetDefaultBillListTemplate();
                // A null template name skips all report setup and goes to the error branch.
                if (billHisoryTemplateNameFromTheSettings != null)
                {
                    // The folder and name are joined directly, so the folder value must already
                    // end with a path separator; for example folder "Reports\" and name "Standard"
                    // give "Reports\Standard" followed by FullStop and "rdlc".
                    reportPath = reportPath + billHisoryTemplateNameFromTheSettings + GlobalUtilities.FullStop +
                                 "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportPath;


                    // "BillListDataSet" must match the dataset name declared inside the RDLC
                    // template, or the report finds no rows for its tables.
                    ReportDataSource source = new ReportDataSource("BillListDataSet",
                                                                    _storeAssistantDataSet.Tables[
                                                                        "Bills"]);

                    // Clearing first keeps exactly one data source bound, even if this method runs
                    // against a viewer that already has sources.
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(source);

                    // Every parameter name here must be declared in the template; SetParameters
                    // throws for an undeclared name, and the catch below turns that into the error
                    // box.
                    ReportParameter applicationName = new ReportParameter("ApplicationName",
                                                                          StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(applicationName);

                    ReportParameter documentName = new ReportParameter("DocumentName",
                                                                       StringResource.BillListReportTitle);
                    reportViewer1.LocalReport.SetParameters(documentName);

                    ReportParameter firmName = new ReportParameter("FirmName",
                                      ((BillListViewModel) DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(firmName);

                    ReportParameter fyInfo = new ReportParameter("FYInfo",
                                                                  ((BillListViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(fyInfo);

                    ReportParameter dateText = new ReportParameter("DateText",
                                                                    StringResource.Date);
                    reportViewer1.LocalReport.SetParameters(dateText);

                    // The range reads as the from-date text, a space, the localized "To" word, a
                    // space, then the to-date text.
                    string dateRange = ((BillListViewModel)DataContext).BillFilterViewModel.FromBillDateText + " " + StringResource.To + " " +
                        ((BillListViewModel)DataContext).BillFilterViewModel.ToBillDateText;
                    ReportParameter dateRangeForReport = new ReportParameter("DateRange",
                                                                              dateRange);
                    reportViewer1.LocalReport.SetParameters(dateRangeForReport);

                    ReportParameter billNumberText = new ReportParameter("BillNumberText",
                                                                      StringResource.BillNumber);
                    reportViewer1.LocalReport.SetParameters(billNumberText);

                    // Stays at the localized "not specified" text unless the filter flags a bill
                    // number range; then it is built the same way as the date range.
                    string billNumberRangeForDisplay = StringResource.NotSpecified;
                    if (((BillListViewModel)DataContext).BillFilterViewModel.IsBillNumberRangeSpecified)
                    {
                         billNumberRangeForDisplay = ((BillListViewModel)DataContext).BillFilterViewModel.FromBillNumberText + " " + StringResource.To + " " +
                            ((BillListViewModel)DataContext).BillFilterViewModel.ToBillNumberText;
                    }

                    ReportParameter billNumberRange = new ReportParameter("BillNumberRange",
                                                                          billNumberRangeForDisplay);
                    reportViewer1.LocalReport.SetParameters(billNumberRange);

                    ReportParameter staffText = new ReportParameter("StaffText",
                                                 StringResource.Staff);
                    reportViewer1.LocalReport.SetParameters(staffText);

                    // The selected staff, category and item objects are dereferenced directly, so
                    // each must be set on the filter view model; a null one throws and ends in the
                    // catch.
                    ReportParameter staff = new ReportParameter("Staff",
                                                 ((BillListViewModel)DataContext).BillFilterViewModel.SelectedStaff.StaffCodeAndStaffNameCombination);
                    reportViewer1.LocalReport.SetParameters(staff);

                    ReportParameter categoryText = new ReportParameter("CategoryText",
                                                 StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(categoryText);

                    ReportParameter category = new ReportParameter("Category",
                                                 ((BillListViewModel)DataContext).BillFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(category);

                    ReportParameter itemNameText = new ReportParameter("ItemNameText",
                                                 StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(itemNameText);

                    ReportParameter itemName = new ReportParameter("ItemName",
                                                 ((BillListViewModel)DataContext).BillFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(itemName);

                    ReportParameter itemCodeText = new ReportParameter("ItemCodeText",
                                                 StringResource.ItemCode);
                    reportViewer1.LocalReport.SetParameters(itemCodeText);

                    ReportParameter itemCode = new ReportParameter("ItemCode",
                                                 ((BillListViewModel)DataContext).BillFilterViewModel.EnteredItemCode);
                    reportViewer1.LocalReport.SetParameters(itemCode);

                    // The totals come from the view model as formatted text rather than being
                    // summed from the Bills table here.
                    ReportParameter totalDiscount = new ReportParameter("TotalDiscount",
                                       ((BillListViewModel)DataContext).TotalDiscount.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalDiscount);

                    ReportParameter totalTax = new ReportParameter("TotalTax",
                                                                   ((BillListViewModel) DataContext).TotalTax.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalTax);

                    ReportParameter totalExtraCharge = new ReportParameter("TotalExtraCharge",
                                                               ((BillListViewModel)DataContext).TotalExtraCharge.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalExtraCharge);
                    
                    ReportParameter totalAmount = new ReportParameter("TotalAmount",
                                                               ((BillListViewModel)DataContext).TotalNetTotal.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalAmount);

                    ReportParameter createdByText = new ReportParameter("CreatedByText",
                                                              StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(createdByText);

                    ReportParameter user = new ReportParameter("User",
                                                               ((BillListViewModel) DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(user);

                    // Rendering happens only after the data source and every parameter are in
                    // place.
                    reportViewer1.RefreshReport();
                }
                else
                {
                    // Reached only when no template name is configured; the form closes right
                    // after the message.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_BillList_CanNotPrint,
                  StringResource.Close);
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure in path building, binding or parameter setting lands here; the
                // exception message is shown under the details heading before the form closes.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_BillList_CanNotPrint,
                                                      StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                Close();
            }
        }

        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        #endregion

        #region Designer

        /// <summary>
        /// Releases the designer container; the viewer is in Controls and is disposed with the form
        /// by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The viewer is docked to fill a 964 by 662 client area, and the form's Load event is
        /// wired to the report-building handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportViewer1 = new ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = DockStyle.Fill;
            this.reportViewer1.Location = new Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new Size(964, 662);
            this.reportViewer1.TabIndex = 0;
            this.reportViewer1.Load += new EventHandler(this.reportViewer1_Load);
            // 
            // BillListForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(964, 662);
            this.Controls.Add(this.reportViewer1);
            this.Name = "BillListForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BillListReportForm";
            this.Load += new EventHandler(this.BillListReportForm_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
