/*
 * Displays a purchase list as a local RDLC report in a ReportViewer that fills the form. The
 * report reads the "Purchases" table of a caller-supplied StoreAssistantDataSet, and its labels,
 * filter values and totals come from a PurchaseViewModel. The caller creates the form with the
 * dataset and must set DataContext before the form loads. When the form loads, PreLoadingSettings
 * sets the window title, and then LoadReportParameters locates the template, binds the table, sets
 * each parameter and renders. If there is no template name, or any step throws, the user sees an
 * error and the form closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties; 
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;
using Microsoft.Reporting.WinForms;

namespace BelraRix.StoreAssistant.UI.Report
{
    public class PurchaseListForm : Form
    {
        #region Properties
        #region Data Context
        /// <summary>
        /// Must hold a PurchaseViewModel by the time the form loads, because both load steps cast
        /// it directly. A wrong type or null fails in PreLoadingSettings, which runs outside the
        /// try block of LoadReportParameters.
        /// </summary>
        public object DataContext { get; set; }
        #endregion

        #region Private Members
        /// <summary>
        /// Only its "Purchases" table is read, and only when the report is loaded, so the table
        /// should be filled before the form is shown.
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
        /// Designer components are released only when Dispose is called explicitly (disposing is
        /// true) and a container exists. The base class then disposes the form and its controls.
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
            // PurchaseListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(984, 662);
            this.Controls.Add(this.reportViewer1);
            this.Name = "PurchaseListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BillListReportForm";
            this.Load += new System.EventHandler(this.PurchaseListForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructor
        /// <summary>
        /// The ref dataset is only read and is never reassigned, so the caller's variable stays the
        /// same. The null check comes before InitializeComponent, so no controls are built for a
        /// null dataset.
        /// </summary>
        public PurchaseListForm(ref StoreAssistantDataSet storeAssistantDataSet)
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
        /// Runs before LoadReportParameters, so the title from the view model is already set when a
        /// load failure closes the form.
        /// </summary>
        private void PreLoadingSettings()
        {
            this.Text = ((PurchaseViewModel)DataContext).TitleName;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
        }

        private void PurchaseReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        private void LoadReportParameters()
        {

            try
            {
                // In local mode the report definition is read from a file and its data comes from
                // in-memory tables, not from a report server.
                reportViewer1.ProcessingMode = ProcessingMode.Local;
                string reportpath = GlobalUtilities.GetPurchaseListTemplateFolder();
                string template = GlobalUtilities.GetDefaultPurchaseListTemplate();

                if (template != null)
                {
                    // The folder and template name are joined with no separator, so the folder
                    // text must end with one. For example, folder "Reports\" and template
                    // "Standard" give "Reports\Standard" + FullStop + "rdlc".
                    reportpath = reportpath + template + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportpath;

                    // "PurchaseListDataSet" must match the dataset name declared in the template.
                    // Clearing first ensures this table is the only bound source.
                    ReportDataSource ds = new ReportDataSource("PurchaseListDataSet", _storeAssistantDataSet.Tables["Purchases"]);
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(ds);



                    // Label parameters come from StringResource and value parameters come from the
                    // view model. Every parameter name must match one declared in the template.
                    ReportParameter p2 = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(p2);


                    ReportParameter p3 = new ReportParameter("DocumentName", StringResource.PurchaseReportTitle);
                    reportViewer1.LocalReport.SetParameters(p3);

                    ReportParameter p4 = new ReportParameter("FirmName", ((PurchaseViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(p4);

                    ReportParameter p5 = new ReportParameter("FYInfo", ((PurchaseViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(p5);

                    ReportParameter p10 = new ReportParameter("DateText", StringResource.Date);
                    reportViewer1.LocalReport.SetParameters(p10);

                    // Joins the filter's from and to date texts around StringResource.To with
                    // single spaces, so texts A and B give "A <To> B".
                    string filterDateRange = ((PurchaseViewModel)DataContext).PurchaseFilterViewModel.FromPurchaseDateText + " " + StringResource.To + " " +
                        ((PurchaseViewModel)DataContext).PurchaseFilterViewModel.ToPurchaseDateText;

                    ReportParameter p14 = new ReportParameter("DateRange", filterDateRange);
                    reportViewer1.LocalReport.SetParameters(p14);

                    ReportParameter p15 = new ReportParameter("VendorText", StringResource.Vendor);
                    reportViewer1.LocalReport.SetParameters(p15);

                    // Reads the filter's selected vendor, category and item. If any selection is
                    // null, the resulting exception goes to the catch block and the form closes.
                    ReportParameter p16 = new ReportParameter("Vendor", ((PurchaseViewModel)DataContext).PurchaseFilterViewModel.SelectedVendor.VendorName);
                    reportViewer1.LocalReport.SetParameters(p16);

                    ReportParameter p17 = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(p17);

                    ReportParameter p18 = new ReportParameter("Category", ((PurchaseViewModel)DataContext).PurchaseFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(p18);

                    ReportParameter p19 = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(p19);

                    ReportParameter p20 = new ReportParameter("ItemName", ((PurchaseViewModel)DataContext).PurchaseFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(p20);

                    ReportParameter p21 = new ReportParameter("TotalQuantity", ((PurchaseViewModel)DataContext).TotalQuantity.ToString(2));
                    reportViewer1.LocalReport.SetParameters(p21);

                    ReportParameter p21_1 = new ReportParameter("TotalAmount",((PurchaseViewModel)DataContext).TotalAmount.ToString(2));
                    reportViewer1.LocalReport.SetParameters(p21_1);

                    ReportParameter p22 = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(p22);

                    ReportParameter p23 = new ReportParameter("User", ((PurchaseViewModel)DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(p23);

                    // Called only after the data source and every parameter are set, so the report
                    // renders once with complete input.
                    reportViewer1.RefreshReport();


                }
                else
                {
                    // With no template there is nothing to render, so the user is told the list
                    // can't be printed and the form closes.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_PurchaseList_CanNotPrint, StringResource.Close);
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the path, binding data or setting parameters is shown
                // with its message, and the form closes.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_PurchaseList_CanNotPrint, StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                Close();
            }

        }
      
        #endregion

        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to Load in InitializeComponent, so this handler is what runs the title and report
        /// setup.
        /// </summary>
        private void PurchaseListForm_Load(object sender, EventArgs e)
        {

            PreLoadingSettings();
            LoadReportParameters();
        }
    }
}
