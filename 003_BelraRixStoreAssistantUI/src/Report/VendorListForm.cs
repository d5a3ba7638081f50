/*
 * Shows a vendor list as a local RDLC report inside a docked ReportViewer. The constructor keeps
 * the caller's data set, whose "Vendors" table feeds the report, and the Load handler wired in the
 * designer then reads the view model from DataContext to set the window title and the report
 * parameters. DataContext must hold a VendorListViewModel before the form loads, because each use
 * casts it to that type. If no default template is found or any report step throws, an error box
 * is shown and the form closes.
 */
using System;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.Properties;
using Microsoft.Reporting.WinForms;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.Report
{
    public partial class VendorListForm : Form
    {
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        public object DataContext { get; set; }

        /// <summary>
        /// A null data set throws before InitializeComponent runs, so no controls are created; only
        /// the reference is stored, not a copy.
        /// </summary>
        public VendorListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet==null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }
            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        private void PreLoadingSettings()
        {
            // This cast runs outside the try block in LoadReportParameters, so a missing or
            // wrongly typed DataContext throws straight out of the Load handler.
            Text = ((VendorListViewModel)DataContext).TitleName;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = true;
        }
        
        private void VendorListReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }
        private void LoadReportParameters()
        {
            try
            {
                // Local mode makes the viewer render the .rdlc file itself from the data sources
                // added here.
                reportViewer1.ProcessingMode = ProcessingMode.Local;
                string reportPath = GlobalUtilities.GetVendorListTemplateFolder();
                string selectedTemplate = GlobalUtilities.GetDefaultVendorListTemplate();
                if (selectedTemplate != null)
                {
                    // The folder, template name, GlobalUtilities.FullStop and "rdlc" are joined
                    // with no separator added, so the folder value must already end with one.
                    reportPath = reportPath + selectedTemplate + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportPath;
                    // The name "VendorListDataSet" must match the data set name inside the
                    // template; clearing first leaves this table as the only source.
                    var reportB1DataSource = new ReportDataSource("VendorListDataSet", _storeAssistantDataSet.Tables["Vendors"]);
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(reportB1DataSource);


                    // Each parameter name must exist in the template, or SetParameters throws and
                    // the catch below closes the form.
                    ReportParameter applicationName = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(applicationName);
                    ReportParameter documentName = new ReportParameter("DocumentName", StringResource.VendorListReportTitle);
                    reportViewer1.LocalReport.SetParameters(documentName);
                    ReportParameter firmName = new ReportParameter("FirmName", ((VendorListViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(firmName);
                    ReportParameter fyInfo = new ReportParameter("FYInfo", ((VendorListViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(fyInfo);
                    ReportParameter createdByText = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(createdByText);
                    ReportParameter createdBy = new ReportParameter("User", ((VendorListViewModel)DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(createdBy);

                    ReportParameter vendorNameText = new ReportParameter("VendorNameText", StringResource.Vendor);
                    reportViewer1.LocalReport.SetParameters(vendorNameText);
                    ReportParameter vendorName = new ReportParameter("VendorName", ((VendorListViewModel)DataContext).VendorFilterViewModel.VendorName);
                    reportViewer1.LocalReport.SetParameters(vendorName);
                    ReportParameter vendorNameSearchOption = new ReportParameter("VendorNameSearchOption", ((VendorListViewModel)DataContext).VendorFilterViewModel.VendorNameSearchOption);
                    reportViewer1.LocalReport.SetParameters(vendorNameSearchOption);
                    ReportParameter categoryText = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(categoryText);
                    // SelectedCategory and SelectedItem must be non-null here; a null throws
                    // inside the try and ends in the error box.
                    ReportParameter category = new ReportParameter("Category", ((VendorListViewModel)DataContext).VendorFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(category);
                    ReportParameter itemNameText = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(itemNameText);
                    ReportParameter itemName = new ReportParameter("ItemName", ((VendorListViewModel)DataContext).VendorFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(itemName);
                    // Rendering happens only now, after the data source and every parameter are in
                    // place.
                    reportViewer1.RefreshReport();
                }
                else
                {
                    // Without a default template nothing is rendered, so the form closes from
                    // inside its own Load handler.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_VendorList_CanNotPrint,  StringResource.Close);
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, including a bad path or parameter, is reported
                // with the exception message before closing.
                MessageBoxInvoker.Instance.ShowError(@StringResource.Error_Print_VendorList_CanNotPrint, @StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                Close();
            }
        }

        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This is the handler the designer wires to the form's Load event.
        /// </summary>
        private void VendorListForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }
    }
}
