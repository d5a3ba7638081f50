/*
 * Shows a profit and loss report in a ReportViewer, rendered locally from an RDLC template whose
 * folder and file name come from GlobalUtilities. Rows come from the "ProfitLosses" table of the
 * dataset passed to the constructor, and titles, filter captions, totals and the user name come
 * from a ProfitLossViewModel that the caller must place in DataContext before the form is shown.
 * On Load the window title is set first, then the data source and every report parameter are set
 * and the report is rendered. If no template name is returned or any step throws, an error message
 * is shown and the form closes itself.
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
    public partial class ProfitLossListForm : Form
    {
        #region Declarations

        /// <summary>
        /// Holds the caller's dataset; only its "ProfitLosses" table is bound to the report.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        #endregion Declarations

        #region Constructors

        /// <summary>
        /// The null check runs before InitializeComponent, so a null dataset throws before any
        /// control is created; the reference is only stored and never reassigned here.
        /// </summary>
        public ProfitLossListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }
            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Typed as object, so every read below casts it to ProfitLossViewModel; a different type
        /// throws InvalidCastException at that cast.
        /// </summary>
        public object DataContext { get; set; }

        #endregion Properties

        #region Methods

        private void PreLoadingSettings()
        {
            // This cast sits outside the try block in LoadReportParameters, so a missing or wrong
            // DataContext is not turned into the error message box.
            Text = ((ProfitLossViewModel)DataContext).TitleName;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = true;
        }

        #endregion Methods

        #region EventHandlers

        private void ProfitLossReportForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        private void LoadReportParameters()
        {
            try
            {
                // Local mode renders in-process from the RDLC file and the supplied data sources,
                // with no report server.
                reportViewer1.ProcessingMode = ProcessingMode.Local;
                var reportPath = GlobalUtilities.GetProfitLossListTemplateFolder();
                var reportName = GlobalUtilities.GetDefaultProfitLossListTemplate();
                // A null template name means there is nothing to render, so the else branch
                // reports the error and closes the form.
                if (reportName != null)
                {
                    // No separator is inserted, so the folder value must already end with one:
                    // folder "Reports\" and name "PL" give "Reports\PL", then FullStop, then
                    // "rdlc".
                    reportPath = reportPath + reportName + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportPath;
                    // "ProfitLossListDataSet" must match the dataset name declared inside the
                    // RDLC, or the report cannot find its rows.
                    var salesOrderDataSource = new ReportDataSource("ProfitLossListDataSet",
                                                                    _storeAssistantDataSet.Tables["ProfitLosses"]);
                    // Clearing first leaves exactly one data source even if this method runs again
                    // on the same viewer.
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(salesOrderDataSource);
                    // Each name must match a parameter declared in the template; an unknown name
                    // makes SetParameters throw, which the catch below turns into the error
                    // message.
                    var pApplicationName = new ReportParameter("ApplicationName",
                                                               StringResource.ApplicationName);
                    reportViewer1.LocalReport.SetParameters(pApplicationName);
                    var pDocumentName = new ReportParameter("DocumentName", StringResource.ProfitLossReportTitle);
                    reportViewer1.LocalReport.SetParameters(pDocumentName);
                    var pCompanyName = new ReportParameter("FirmName", ((ProfitLossViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(pCompanyName);
                    var pFYInfo = new ReportParameter("FYInfo", ((ProfitLossViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    reportViewer1.LocalReport.SetParameters(pFYInfo);

                    var pBillingDateText = new ReportParameter("DateText", StringResource.Date);
                    reportViewer1.LocalReport.SetParameters(pBillingDateText);
                    // Joins the two filter date texts around the localized "to" word with single
                    // spaces, e.g. "01/04/2020" + Space + To + Space + "31/03/2021".
                    var rangeString = ((ProfitLossViewModel)DataContext).ProfitLossFilterViewModel.FromProfitLossDateText
                                        + GlobalUtilities.Space + StringResource.To + GlobalUtilities.Space
                                        + ((ProfitLossViewModel)DataContext).ProfitLossFilterViewModel.ToProfitLossDateText;
                    var pBillingDate =
                        new ReportParameter("DateRange", rangeString);
                    reportViewer1.LocalReport.SetParameters(pBillingDate);

                    var pPartyNameText = new ReportParameter("VendorText", StringResource.Vendor);
                    reportViewer1.LocalReport.SetParameters(pPartyNameText);
                    // If no vendor, category or item is selected and the property is null, this
                    // dereference throws and the catch closes the form.
                    var pPartyName = new ReportParameter("Vendor", ((ProfitLossViewModel)DataContext).ProfitLossFilterViewModel.SelectedVendor.VendorName);
                    reportViewer1.LocalReport.SetParameters(pPartyName);

                    var pCategoryNameText = new ReportParameter("CategoryText", StringResource.Category);
                    reportViewer1.LocalReport.SetParameters(pCategoryNameText);
                    var pCategoryName = new ReportParameter("Category", ((ProfitLossViewModel)DataContext).ProfitLossFilterViewModel.SelectedCategory.CategoryName);
                    reportViewer1.LocalReport.SetParameters(pCategoryName);

                    var pItemNameText = new ReportParameter("ItemNameText", StringResource.ItemName);
                    reportViewer1.LocalReport.SetParameters(pItemNameText);
                    var pItemName = new ReportParameter("ItemName", ((ProfitLossViewModel)DataContext).ProfitLossFilterViewModel.SelectedItem.ItemName);
                    reportViewer1.LocalReport.SetParameters(pItemName);

                    // Totals go in as strings because ReportParameter takes string values; each is
                    // formatted by DoubleExtension.ToString with the argument 2.
                    var pTotalSoldStockQuantity = new ReportParameter("TotalSoldQuantity", DoubleExtension.ToString(((ProfitLossViewModel)DataContext).TotalSoldStockQuantity, 2));
                    reportViewer1.LocalReport.SetParameters(pTotalSoldStockQuantity);
                    var pTotalSoldStockAmount = new ReportParameter("TotalSoldAmount", DoubleExtension.ToString(((ProfitLossViewModel)DataContext).TotalSoldStockAmount, 2));
                    reportViewer1.LocalReport.SetParameters(pTotalSoldStockAmount);
                    var pTotalIncentive = new ReportParameter("TotalIncentive", DoubleExtension.ToString(((ProfitLossViewModel)DataContext).TotalIncentive, 2));
                    reportViewer1.LocalReport.SetParameters(pTotalIncentive);
                    var pTotalProfitLossAmount = new ReportParameter("TotalProfitLossAmount", DoubleExtension.ToString(((ProfitLossViewModel)DataContext).TotalProfitLossAmount, 2));
                    reportViewer1.LocalReport.SetParameters(pTotalProfitLossAmount);
                    var createdBy = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    reportViewer1.LocalReport.SetParameters(createdBy);
                    var currentUser = new ReportParameter("User", ((ProfitLossViewModel)DataContext).CurrentUser.UserName);
                    reportViewer1.LocalReport.SetParameters(currentUser);
                    // Rendering runs only after the path, data source and all parameters are in
                    // place.
                    reportViewer1.RefreshReport();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_ProfitLossList_CanNotPrint,
                        StringResource.Close);
                    // Closing from inside the Load handler ends the form before it is shown to the
                    // user.
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Unlike the no-template branch, this message also carries the exception's text
                // under a details heading.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_ProfitLossList_CanNotPrint,
                    StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                Close();
            }
        }

        private void reportViewer1_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This is the Load handler wired up in InitializeComponent; the title must be set before
        /// the report is built.
        /// </summary>
        private void ProfitLossListForm_Load(object sender, EventArgs e)
        {
            PreLoadingSettings();
            LoadReportParameters();
        }

        #endregion EventHandlers
    }
}
