/*
 * Shows the day-wise incentive list as a local RDLC report. The caller builds the form with a
 * filled data set, sets DataContext to a DayWiseIncentiveViewModel, then shows it. On Load the
 * form takes its title from the view model, resolves the default template path, binds the
 * "DayWiseIncentives" table as the report's data source and pushes labels, filter choices and
 * totals in as text parameters before rendering. If no default template is found or any step
 * fails, an error box is shown and the form closes.
 */
#region <<USING DIRECTIVES>>
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;
using Microsoft.Reporting.WinForms;
using BelraRix.StoreAssistant.Core.Properties;
#endregion

namespace BelraRix.StoreAssistant.UI.Report
{
    /// <summary>
    /// class defines print day wise incentive list form
    /// </summary>
    public partial class DayWiseIncentiveListForm : Form
    {
        /// <summary>
        /// Only the "DayWiseIncentives" table of this data set is read, when the report is bound in
        /// LoadReportParameters.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        /// <summary>
        /// Must hold a DayWiseIncentiveViewModel before the form loads, because every read below
        /// casts it to that type.
        /// </summary>
        public object DataContext { get; set; }

        public DayWiseIncentiveListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            // Rejecting null here keeps LoadReportParameters from failing later when it indexes
            // the table.
            if (storeAssistantDataSet == null)
            {
                throw (new ArgumentNullException("storeAssistantDataSet"));
            }
            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        /// <summary>
        /// method gets loaded when the window loads
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>       
        private void DayWiseIncentiveListReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();            
        }

        /// <summary>
        /// method loads the default settings when this window gets loaded
        /// </summary>
        private void PreLoadingSettings()
        {
                // This runs outside the try block in LoadReportParameters, so an unset or wrongly
                // typed DataContext throws straight out of the Load handler with no error box.
                Text = ((DayWiseIncentiveViewModel)DataContext).TitleName;                
                StartPosition = FormStartPosition.CenterScreen;
                ShowInTaskbar = true;
        }

        /// <summary>
        /// method loads the report parameters
        /// </summary>
        private void LoadReportParameters()
        {
            try
            {               
                // Local mode renders from an .rdlc file on disk together with data supplied in
                // memory, with no report server.
                reportViewer1.ProcessingMode = ProcessingMode.Local;

                string templateFolderPath = GlobalUtilities.GetDayWiseIncentiveListTemplateFolder();

                //get default template
                string selectedTemplateName = GlobalUtilities.GetDefaultDayWiseIncentiveListTemplate();

                // A null template name skips rendering and goes to the error branch, which closes
                // the form.
                if (selectedTemplateName != null)
                {
                    // The parts are joined with no separator added, so the folder string must
                    // already end with one; folder "Templates\" and name "Incentive" give
                    // "Templates\Incentive", then GlobalUtilities.FullStop, then "rdlc".
                    templateFolderPath = templateFolderPath + selectedTemplateName + GlobalUtilities.FullStop + "rdlc";
                    
                    reportViewer1.LocalReport.ReportPath = templateFolderPath;
                    // The name "DayWiseIncentiveListDataSet" has to match the dataset name
                    // declared inside the template, or the report cannot find its rows.
                    var dayWiseIncentiveDataSource = new ReportDataSource("DayWiseIncentiveListDataSet",
                                                                (_storeAssistantDataSet.Tables["DayWiseIncentives"]));

                    // Clearing first leaves exactly one data source attached to the report.
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(dayWiseIncentiveDataSource);  
                    //set the global report parameters
                    var applicationName = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    // Each SetParameters call sends one parameter; a name that the template does
                    // not declare makes the call throw, which lands in the catch block below.
                    reportViewer1.LocalReport.SetParameters(applicationName);
                    var documentname= new ReportParameter("DocumentName", StringResource.DayWiseIncentiveListReportTitle);
                    reportViewer1.LocalReport.SetParameters(documentname);
                    var firmName = new ReportParameter("FirmName", ((DayWiseIncentiveViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(firmName);
                    
                    var fyInfo = new ReportParameter("FYInfo", ((DayWiseIncentiveViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(fyInfo);

                    var createByText = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(createByText);
                    var user = new ReportParameter("User", ((DayWiseIncentiveViewModel)DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(user);

                    var dateText = new ReportParameter("DateText", StringResource.Date);
                    reportViewer1.LocalReport.SetParameters(dateText);

                    // The from text, the "To" resource and the to text are joined with single
                    // spaces into one string shown as the date range.
                    string dateTextValue = ((DayWiseIncentiveViewModel)DataContext).DayWiseIncentiveFilterViewModel.FromDayWiseIncentiveDateText
                                           + " " + StringResource.To + " " +
                                           ((DayWiseIncentiveViewModel)DataContext).DayWiseIncentiveFilterViewModel.
                                               ToDayWiseIncentiveDateText;
                    var dateRange = new ReportParameter("DateRange",dateTextValue);
                    reportViewer1.LocalReport.SetParameters(dateRange);

                    var staffText = new ReportParameter("StaffText", StringResource.Staff);
                    reportViewer1.LocalReport.SetParameters(staffText);
                    // If no staff, category or item is selected and that property is null, the
                    // member access throws and the catch block reports the failure.
                    var staff = new ReportParameter("Staff", ((DayWiseIncentiveViewModel)DataContext).DayWiseIncentiveFilterViewModel.SelectedStaff.
                                                                 StaffCodeAndStaffNameCombination);
                    reportViewer1.LocalReport.SetParameters(staff);

                    var categoryText = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(categoryText);
                    var category = new ReportParameter("Category",((DayWiseIncentiveViewModel)DataContext).DayWiseIncentiveFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(category);

                    var itemNameText = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(itemNameText);
                    var itemName = new ReportParameter("ItemName", ((DayWiseIncentiveViewModel)DataContext).DayWiseIncentiveFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(itemName);

                    // The totals are passed as text, each formatted by ToString(2) before being
                    // handed to the report.
                    var totalSale = new ReportParameter("TotalSale", ((DayWiseIncentiveViewModel)DataContext).TotalSale.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalSale);

                    var totalIncentiveSale = new ReportParameter("TotalIncentivableSale", ((DayWiseIncentiveViewModel)DataContext).TotalIncentiveApplicableSale.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalIncentiveSale);

                    var totalNormalIncentive = new ReportParameter("TotalNormalIncentive", ((DayWiseIncentiveViewModel)DataContext).TotalNormalIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalNormalIncentive);

                    var totalSpecialIncentive = new ReportParameter("TotalSpecialIncentive", ((DayWiseIncentiveViewModel)DataContext).TotalSpecialIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalSpecialIncentive);

                    var totalIncentive = new ReportParameter("TotalIncentive", ((DayWiseIncentiveViewModel)DataContext).TotalIncentive.ToString(2));
                    reportViewer1.LocalReport.SetParameters(totalIncentive);

                    ////refresh the report 
                    reportViewer1.RefreshReport();
                }
                else
                {
                    // Reached only when no default template name is returned; the user sees the
                    // error and the form closes without rendering.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_DayWiseIncentiveList_CanNotPrint,
                                                         StringResource.Close);
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure while binding or setting parameters shows the exception message
                // under a details heading, then closes the form.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_DayWiseIncentiveList_CanNotPrint,
                                                     StringResource.Catch_Details_Heading,
                                                     ex.Message,
                                                     StringResource.Close);
                Close();
            }
        }

        /// <summary>
        /// Wired to the viewer's Load event in InitializeComponent; it does nothing.
        /// </summary>
        private void reportViewer1_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// method gets called when the form loads
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayWiseIncentiveListForm_Load(object sender, EventArgs e)
        {
            // The title and window settings are applied first, then the report is bound and
            // rendered.
            PreLoadingSettings();
            LoadReportParameters();
        }
    }
}
