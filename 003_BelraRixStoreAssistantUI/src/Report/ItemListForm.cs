/*
 * Shows the item list as a local RDLC report inside a docked ReportViewer. The caller passes the
 * data set to the constructor and must set DataContext to an ItemListViewModel before the form
 * loads, because the Load handler casts it to read the title, firm, user and filter values. On
 * Load the form sets its caption, then resolves the template path, binds the data set's Items
 * table, passes the header labels and the active filter values as report parameters, and renders.
 * If no template name is found, or any step throws, an error box is shown and the form closes.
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
    public partial class ItemListForm : Form
    {
        #region Member Variables

        /// <summary>
        /// Kept from the constructor and read on Load, when its Items table is bound as the
        /// report's data source; it is never null, since the constructor rejects null.
        /// </summary>
        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        #endregion Member Variables

        #region Public Properties

        /// <summary>
        /// Must hold an ItemListViewModel before Load fires. Any other object makes the casts throw
        /// InvalidCastException, and null throws NullReferenceException in PreLoadingSettings,
        /// which runs outside the try block.
        /// </summary>
        public object DataContext { get; set; }

        #endregion Public Properties

        /// <summary>
        /// The ref parameter is only read; the field keeps the reference it holds, so the report
        /// uses whatever rows that data set has when Load runs. Null is rejected with
        /// ArgumentNullException before any controls are built.
        /// </summary>
        public ItemListForm(ref StoreAssistantDataSet storeAssistantDataSet)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }

            _storeAssistantDataSet = storeAssistantDataSet;
            InitializeComponent();
        }

        /// <summary>
        /// Copies the view model's title to the caption and forces a centred window that shows in
        /// the taskbar; it runs before the report setup, so the caption is set even if report
        /// loading fails and closes the form.
        /// </summary>
        private void PreLoadingSettings()
        {
            this.Text = ((ItemListViewModel)this.DataContext).TitleName;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
        }

        private void ItemListReportForm_Load(object sender, EventArgs e)
        {
            this.PreLoadingSettings();
            this.LoadReportParameters();
        }

        /// <summary>
        /// Builds and renders the report in a fixed order: local processing mode, template path,
        /// data source, parameters, and RefreshReport last so rendering sees every parameter. No
        /// error escapes: both the missing-template branch and the catch show the same print error
        /// and close the form.
        /// </summary>
        private void LoadReportParameters()
        {
            try
            {
                // Local mode makes the viewer render the .rdlc file named by ReportPath with data
                // supplied in process, instead of from a report server.
                this.reportViewer1.ProcessingMode = ProcessingMode.Local;

                string templateFile = GlobalUtilities.GetItemListTemplateFolder();

                string templateName = GlobalUtilities.GetDefaultItemListTemplate();

                // A null name means no template could be resolved, which leads to the error branch
                // below.
                if (templateName != null)
                {
                    // Plain concatenation, so the folder value must already end with a path
                    // separator; the result is folder, then name, then GlobalUtilities.FullStop,
                    // then the rdlc extension.
                    templateFile = (templateFile + templateName + GlobalUtilities.FullStop + "rdlc");

                    this.reportViewer1.LocalReport.ReportPath = templateFile;
                    // The name ItemListDataSet must match the data set declared in the template,
                    // and the Items table supplies its rows.
                    ReportDataSource rds1 = new ReportDataSource("ItemListDataSet", this._storeAssistantDataSet.Tables["Items"]);
                    // Clearing first leaves this as the only data source, even if the viewer was
                    // given one before.
                    this.reportViewer1.LocalReport.DataSources.Clear();
                    this.reportViewer1.LocalReport.DataSources.Add(rds1);

                    // Each SetParameters call passes one parameter whose name must match one
                    // declared in the template. The *Text parameters carry localized labels from
                    // StringResource and the others carry values, so the report prints label and
                    // value pairs.
                    ReportParameter rp = new ReportParameter("ApplicationName", StringResource.ApplicationName);
                    this.reportViewer1.LocalReport.SetParameters(rp);

                    ReportParameter rpDocumentName = new ReportParameter("DocumentName", StringResource.ItemListReportTitle);
                    this.reportViewer1.LocalReport.SetParameters(rpDocumentName);

                    ReportParameter rpFirmName = new ReportParameter("FirmName", ((ItemListViewModel)DataContext).CurrentFirm.FirmName);
                    this.reportViewer1.LocalReport.SetParameters(rpFirmName);

                    ReportParameter rpFYInfo = new ReportParameter("FYInfo", ((ItemListViewModel)DataContext).CurrentFirm.CurrentFYInfo.ToString());
                    this.reportViewer1.LocalReport.SetParameters(rpFYInfo);

                    ReportParameter rpCreatedByText = new ReportParameter("CreatedByText", StringResource.CreatedBy);
                    this.reportViewer1.LocalReport.SetParameters(rpCreatedByText);

                    ReportParameter rpUser = new ReportParameter("User", ((ItemListViewModel)DataContext).CurrentUser.UserName);
                    this.reportViewer1.LocalReport.SetParameters(rpUser);

                    ReportParameter rpItemNameText = new ReportParameter("ItemNameText", StringResource.ItemName);
                    this.reportViewer1.LocalReport.SetParameters(rpItemNameText);

                    ReportParameter rpItemName = new ReportParameter("ItemName", ((ItemListViewModel)DataContext).ItemFilterViewModel.ItemName);
                    this.reportViewer1.LocalReport.SetParameters(rpItemName);

                    ReportParameter rpItemNameSearchOption = new ReportParameter("ItemNameSearchOption", ((ItemListViewModel)DataContext).ItemFilterViewModel.ItemNameSearchOption);
                    this.reportViewer1.LocalReport.SetParameters(rpItemNameSearchOption);

                    ReportParameter rpShortCodeText = new ReportParameter("ShortCodeText", StringResource.ShortCode);
                    this.reportViewer1.LocalReport.SetParameters(rpShortCodeText);

                    ReportParameter rpShortCode = new ReportParameter("ShortCode", ((ItemListViewModel)DataContext).ItemFilterViewModel.ItemShortCode);
                    this.reportViewer1.LocalReport.SetParameters(rpShortCode);

                    ReportParameter rpShortCodeSearchOption = new ReportParameter("ShortCodeSearchOption", ((ItemListViewModel)DataContext).ItemFilterViewModel.ItemShortCodeSearchOption);
                    this.reportViewer1.LocalReport.SetParameters(rpShortCodeSearchOption);

                    ReportParameter rpCategoryText = new ReportParameter("CategoryText", StringResource.Category);
                    this.reportViewer1.LocalReport.SetParameters(rpCategoryText);

                    // SelectedCategory and SelectedVendor are dereferenced without a check; if
                    // either is null, the NullReferenceException is caught below and the form
                    // closes with the print error.
                    ReportParameter rpCategory = new ReportParameter("Category", ((ItemListViewModel)DataContext).ItemFilterViewModel.SelectedCategory.CategoryName);
                    this.reportViewer1.LocalReport.SetParameters(rpCategory);

                    ReportParameter rpVendorText = new ReportParameter("VendorText", StringResource.Vendor);
                    this.reportViewer1.LocalReport.SetParameters(rpVendorText);

                    ReportParameter rpVendor = new ReportParameter("Vendor", ((ItemListViewModel)DataContext).ItemFilterViewModel.SelectedVendor.VendorName);
                    this.reportViewer1.LocalReport.SetParameters(rpVendor);

                    ReportParameter rpPurchasePriceText = new ReportParameter("PurchasePriceText", StringResource.PurchasePrice);
                    this.reportViewer1.LocalReport.SetParameters(rpPurchasePriceText);

                    // Starts as the NotSpecified text and is replaced only when the filter reports
                    // a range. For example, From text 10 and To text 50 give 10, a space, the
                    // StringResource.To word, a space, and 50.
                    string purchasePriceRange = StringResource.NotSpecified;
                    if (((ItemListViewModel)DataContext).ItemFilterViewModel.IsPurchasePriceRangeSpecified)
                    {
                        purchasePriceRange = ((ItemListViewModel)DataContext).ItemFilterViewModel.FromPurchasePriceText + " "
                            + StringResource.To + " " +
                            ((ItemListViewModel)DataContext).ItemFilterViewModel.ToPurchasePriceText;
                    }
                    ReportParameter rpPurchasePriceRange = new ReportParameter("PurchasePriceRange", purchasePriceRange);
                    this.reportViewer1.LocalReport.SetParameters(rpPurchasePriceRange);

                    ReportParameter rpSellingPriceText = new ReportParameter("SellingPriceText", StringResource.SellingPrice);
                    this.reportViewer1.LocalReport.SetParameters(rpSellingPriceText);

                    string sellingPriceRange = StringResource.NotSpecified;
                    // Same pattern as the purchase price range, built from the selling price
                    // filter texts.
                    if (((ItemListViewModel)DataContext).ItemFilterViewModel.IsSellingPriceRangeSpecified)
                    {
                        sellingPriceRange = ((ItemListViewModel)DataContext).ItemFilterViewModel.FromSellingPriceText + " "
                            + StringResource.To + " " +
                            ((ItemListViewModel)DataContext).ItemFilterViewModel.ToSellingPriceText;
                    }
                    ReportParameter rpSellingPriceRange = new ReportParameter("SellingPriceRange", sellingPriceRange);
                    this.reportViewer1.LocalReport.SetParameters(rpSellingPriceRange);

                    ReportParameter rpQuantityText = new ReportParameter("QuantityInStockText", StringResource.QuantityInStock);
                    this.reportViewer1.LocalReport.SetParameters(rpQuantityText);

                    string quantityText = StringResource.NotSpecified;
                    // Same From/To pattern for stock quantity, sent to the report as
                    // QuantityInStockRange.
                    if (((ItemListViewModel)DataContext).ItemFilterViewModel.IsQuantityInStockRangeSpecified)
                    {
                        quantityText = ((ItemListViewModel)DataContext).ItemFilterViewModel.FromQuantityInStockText + " " 
                            + StringResource.To + " " + 
                            ((ItemListViewModel)DataContext).ItemFilterViewModel.ToQuantityInStockText;
                    }
                    ReportParameter rpQuantityInStockRange = new ReportParameter("QuantityInStockRange", quantityText);
                    this.reportViewer1.LocalReport.SetParameters(rpQuantityInStockRange);

                    // Rendering happens only here, after all parameters are set.
                    this.reportViewer1.RefreshReport();
                }
                else
                {
                    // The form is closed right after the message, so no empty report viewer is
                    // left open.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_ItemList_CanNotPrint, StringResource.Close);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception text is shown under the details heading, and the form is then
                // closed the same way as when no template exists.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_ItemList_CanNotPrint, StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
                this.Close();
            }
        }
        
        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Attached to the form's Load event in the designer code, so DataContext has to be
        /// assigned between construction and showing the form.
        /// </summary>
        private void ItemListForm_Load(object sender, EventArgs e)
        {
            this.PreLoadingSettings();
            this.LoadReportParameters();
        }
    }
}
