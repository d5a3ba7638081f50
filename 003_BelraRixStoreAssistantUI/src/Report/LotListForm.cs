/*
 * Shows the lot list as a local RDLC report in a Windows Forms viewer. The caller passes the data
 * set to the constructor and sets DataContext to a LotListViewModel. On Load the form first takes
 * its title from that view model. It then resolves the template file, binds the Lots table to the
 * template's data set and fills the report parameters from the current firm, user and lot filter
 * before rendering. Any failure while setting up the report shows the lot list print error and
 * closes the form.
 */
using System;
using System.Windows.Forms;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;

using Microsoft.Reporting.WinForms;

namespace BelraRix.StoreAssistant.UI.Report
{
    public partial class LotListForm : Form
    {
        #region Member Variables

        /// <summary>
        /// Held by reference, not copied. The Lots table is read only when the form loads.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        #endregion Member Variables

        #region Public Properties

        /// <summary>
        /// Must hold a non-null LotListViewModel before the form is shown. Load casts it without a
        /// type check, so a null or another type throws.
        /// </summary>
        public object DataContext { get; set; }

        #endregion Public Properties

        /// <summary>
        /// The ref parameter is only read, never reassigned; the null check runs before
        /// InitializeComponent, so a null data set throws before any control is created.
        /// </summary>
        public LotListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }

            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        /// <summary>
        /// The title comes from the view model, replacing the designer's placeholder text.
        /// </summary>
        private void PreLoadingSettings()
        {
            this.Text = ((LotListViewModel)this.DataContext).TitleName;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
        }

        /// <summary>
        /// Builds the report in one pass: processing mode, template path, data source, then the
        /// parameters one by one, then rendering. Every step sits in one try, so the first
        /// exception skips all later steps, shows its message and closes the form.
        /// </summary>
        private void LoadReportParameters()
        {
            try
            {
                // Local mode renders the template in this process from the data sources added
                // below, with no report server.
                this.reportViewer1.ProcessingMode = ProcessingMode.Local;

                string templateFile = GlobalUtilities.GetLotListTemplateFolder();

                string templateName = GlobalUtilities.GetDefaultLotListTemplate();

                // A null template name means no lot list template is set up. The user gets an
                // error and the preview closes.
                if (templateName != null)
                {
                    // The folder, the template name, FullStop and the extension are joined with no
                    // separator added, so the folder string has to end with its own path
                    // separator.
                    templateFile = (templateFile + templateName + GlobalUtilities.FullStop + "rdlc");

                    this.reportViewer1.LocalReport.ReportPath = templateFile;
                    // "LotListDataSet" must match the data set name declared in the template.
                    ReportDataSource rds1 = new ReportDataSource("LotListDataSet", this._storeAssistantDataSet.Tables["Lots"]);
                    // Clearing first leaves the template with exactly this one source.
                    this.reportViewer1.LocalReport.DataSources.Clear();
                    this.reportViewer1.LocalReport.DataSources.Add(rds1);

                    // This cast cannot fail here: Load calls PreLoadingSettings first, which makes
                    // the same cast and would already have thrown.
                    LotListViewModel viewModel = (LotListViewModel)DataContext;

                    // Every parameter name set below must be declared in the template. The
                    // "...Text" parameters carry the caption, and the one after each carries the
                    // value.
                    ReportParameter rp = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    this.reportViewer1.LocalReport.SetParameters(rp);

                    ReportParameter rpDocumentName = new ReportParameter("DocumentName", StringResource.LotList);
                    this.reportViewer1.LocalReport.SetParameters(rpDocumentName);

                    // A null CurrentFirm, or a null CurrentFYInfo for the next parameter, throws a
                    // NullReferenceException that the catch turns into the print error.
                    ReportParameter rpFirmName = new ReportParameter("FirmName", viewModel.CurrentFirm.FirmName);
                    this.reportViewer1.LocalReport.SetParameters(rpFirmName);

                    // The FYInfo text is whatever ToString returns for CurrentFYInfo.
                    ReportParameter rpFYInfo = new ReportParameter("FYInfo", viewModel.CurrentFirm.CurrentFYInfo.ToString());
                    this.reportViewer1.LocalReport.SetParameters(rpFYInfo);

                    ReportParameter rpCreatedByText = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    this.reportViewer1.LocalReport.SetParameters(rpCreatedByText);

                    ReportParameter rpUser = new ReportParameter("User", viewModel.CurrentUser.UserName);
                    this.reportViewer1.LocalReport.SetParameters(rpUser);

                    ReportParameter rpDateText = new ReportParameter("DateText", StringResource.Date);
                    this.reportViewer1.LocalReport.SetParameters(rpDateText);

                    // The range reads as the from text, a space, the To resource, a space and the
                    // to text; when both date texts are empty it is just the To resource between
                    // two spaces.
                    string dateRange = viewModel.LotFilterViewModel.FromLotDateText + " " + StringResource.To + " "
                        + viewModel.LotFilterViewModel.ToLotDateText;
                    ReportParameter rpDateRange = new ReportParameter("DateRange", dateRange);
                    this.reportViewer1.LocalReport.SetParameters(rpDateRange);

                    ReportParameter rpVendorText = new ReportParameter("VendorText", StringResource.Vendor);
                    this.reportViewer1.LocalReport.SetParameters(rpVendorText);

                    // SelectedVendor must be non-null. Otherwise the exception ends in the catch
                    // and no preview is shown.
                    ReportParameter rpVendor = new ReportParameter("Vendor", viewModel.LotFilterViewModel.SelectedVendor.VendorName);
                    this.reportViewer1.LocalReport.SetParameters(rpVendor);

                    ReportParameter rpPurchasePriceText = new ReportParameter("PurchasePriceText", StringResource.PurchasePrice);
                    this.reportViewer1.LocalReport.SetParameters(rpPurchasePriceText);

                    // Each range stays "not specified" unless its flag is set, as in the item list.
                    string purchasePriceRange = StringResource.NotSpecified;
                    // When the flag is off, the from and to texts are not read at all, so whatever
                    // they hold is ignored.
                    if (viewModel.LotFilterViewModel.IsPurchasePriceRangeSpecified)
                    {
                        purchasePriceRange = viewModel.LotFilterViewModel.FromPurchasePriceText + " "
                            + StringResource.To + " " + viewModel.LotFilterViewModel.ToPurchasePriceText;
                    }
                    ReportParameter rpPurchasePriceRange = new ReportParameter("PurchasePriceRange", purchasePriceRange);
                    this.reportViewer1.LocalReport.SetParameters(rpPurchasePriceRange);

                    ReportParameter rpSellingPriceText = new ReportParameter("SellingPriceText", StringResource.SellingPrice);
                    this.reportViewer1.LocalReport.SetParameters(rpSellingPriceText);

                    string sellingPriceRange = StringResource.NotSpecified;
                    if (viewModel.LotFilterViewModel.IsSellingPriceRangeSpecified)
                    {
                        sellingPriceRange = viewModel.LotFilterViewModel.FromSellingPriceText + " "
                            + StringResource.To + " " + viewModel.LotFilterViewModel.ToSellingPriceText;
                    }
                    ReportParameter rpSellingPriceRange = new ReportParameter("SellingPriceRange", sellingPriceRange);
                    this.reportViewer1.LocalReport.SetParameters(rpSellingPriceRange);

                    ReportParameter rpQuantityText = new ReportParameter("QuantityText", StringResource.Quantity);
                    this.reportViewer1.LocalReport.SetParameters(rpQuantityText);

                    string quantityRange = StringResource.NotSpecified;
                    if (viewModel.LotFilterViewModel.IsQuantityRangeSpecified)
                    {
                        quantityRange = viewModel.LotFilterViewModel.FromQuantityText + " "
                            + StringResource.To + " " + viewModel.LotFilterViewModel.ToQuantityText;
                    }
                    ReportParameter rpQuantityRange = new ReportParameter("QuantityRange", quantityRange);
                    this.reportViewer1.LocalReport.SetParameters(rpQuantityRange);

                    // Rendering starts only here, after the source and all parameters are set.
                    this.reportViewer1.RefreshReport();
                }
                else
                {
                    // This error carries no detail text, unlike the one in the catch.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_LotList_CanNotPrint, StringResource.Close);
                    // Closing from inside the Load handler keeps the empty viewer from staying
                    // open.
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception's message becomes the detail text of the error.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_LotList_CanNotPrint, StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                this.Close();
            }
        }

        /// <summary>
        /// The designer subscribes this empty handler, so deleting it also means deleting that
        /// subscription in InitializeComponent.
        /// </summary>
        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Title first, then the report. PreLoadingSettings runs outside the try in
        /// LoadReportParameters, so a missing or wrong DataContext escapes this handler instead of
        /// showing the print error.
        /// </summary>
        private void LotListForm_Load(object sender, EventArgs e)
        {
            this.PreLoadingSettings();
            this.LoadReportParameters();
        }
    }
}
