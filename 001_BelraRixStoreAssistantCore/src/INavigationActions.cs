using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.Tool;

namespace BelraRix.StoreAssistant.Core
{
    /// <summary>
    /// An interface for navigation action, that is shared by two or more view-model(s)
    /// </summary>
    public interface INavigationActions : INotifyPropertyChanged
    {
        /// <summary>
        /// Show Main View | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        void ShowMainView(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows LogIn Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowLogInDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows Advance LogIn Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowAdvanceLogInDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the firm list dialog.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <returns></returns>
        bool? ShowFirmListDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Firm Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowFirmDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the Financial Year Information list dialog.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <returns></returns>
        bool? ShowFYInfoListDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Financial Year Information Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowFYInfoDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Show Change Password [Dialog/Window]
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowChangePasswordDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows Error Dialog/Window
        /// </summary>
        /// <param name="heading">Heading</param>
        /// <param name="detailsHeading">Details Heading</param>
        /// <param name="details">Details</param>
        /// <param name="buttonText">Button Text</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowError(String heading, String detailsHeading, String details, String buttonText);
        
        /// <summary>
        /// Shows Error Dialog/Window (without heading)
        /// </summary>
        /// <param name="details">Details</param>
        /// <param name="buttonText">Button Text</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowError(String details, String buttonText);

        /// <summary>
        /// Shows Information Dialog/Window
        /// </summary>
        /// <param name="details">Details</param>
        /// <param name="buttonText">Button Text</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowInformation(String details, String buttonText);
        
        /// <summary>
        /// Shows Confirmation Dialog/Window
        /// </summary>
        /// <param name="details">Details</param>
        /// <param name="button1Text">Button-1 Text</param>
        /// <param name="button2Text">Button-2 Text</param>
        /// <returns>Confirmation Result</returns>
        CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(String details, String button1Text, String button2Text);

        /// <summary>
        /// Shows Confirmation Dialog/Window
        /// </summary>
        /// <param name="heading">Heading</param>
        /// <param name="details">Details</param>
        /// <param name="button1Text">Button-1 Text</param>
        /// <param name="button2Text">Button-2 Text</param>
        /// <returns>Confirmation Result</returns>
        CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(String heading, String detailsHeading, String details, String button1Text, String button2Text);
        
        /// <summary>
        /// Shows the staff list dialog.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <returns></returns>
        bool? ShowStaffListDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows Staff Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowStaffDetailsDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows Staff List Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowStaffListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows the vendor list dialog.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <returns></returns>
        bool? ShowVendorListDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Vendor Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowVendorDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Vendor List Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowVendorListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);
        
        /// <summary>
        /// Shows the category list dialog.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <returns></returns>
        bool? ShowCategoryListDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Category Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowCategoryDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Category Choice Dialog/Window, and then retuns the DialogResult (bool)
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowCategoryChoiceDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows the item list dialog.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <returns></returns>
        bool? ShowItemListDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Item Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowItemDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the Item Variety Distribution Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowItemVarietyDistributionDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Item List Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowItemListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows Searchable Object's Information Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowSearchableObjectInformationDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows The Variety List Dialog
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowVarietyListDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows The Variety Distribution in Item Dialog
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowVarietyDistributionInItemDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the Variety Feature Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowVarietyFeatureDetailsDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows the Variety Value Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowVarietyValueDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the Lot list dialog.
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowLotListDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows the Lot Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowLotDetailsDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows the Advance Lot Details Dialog/Window
        /// </summary>        
        bool? ShowAdvanceLotDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Lot List Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowLotListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);
        
        /// <summary>
        /// Shows Bill List Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowBillListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows Bill List Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowBillListDialog(WorkspaceViewModel dataContext);


        /// <summary>
        /// Shows Bill Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowBillDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Bill Item Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowBillItemDetailsDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows Bill Item Details Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowBillItemDetailsReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet, Int32 currentPageNumber, Int32 totalPages, Int16 copies);
        
        /// <summary>
        /// Shows Barcode Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowBarcodeDetailsDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows The Barcode Print Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowBarcodePrintDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows Barcode Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowBarcodeReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet, Int16 barcodeQuantity);

        /// <summary>
        /// Shows The Day Wise Sales Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowDayWiseSalesDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows The Month Wise Sales Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowMonthWiseSalesDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the day wise sales list report.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="storeAssistantDataSet">The store assistant data set.</param>
        void ShowDayWiseSalesListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows the month wise sales list report.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="storeAssistantDataSet">The store assistant data set.</param>
        void ShowMonthWiseSalesListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);
        
        /// <summary>
        /// Shows The Staff Wise Incentive Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowStaffWiseIncentiveDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows The Day Wise Incentive Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowDayWiseIncentiveDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows The Month Wise Incentive Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowMonthWiseIncentiveDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the day wise incentive list report.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="storeAssistantDataSet">The store assistant data set.</param>
        void ShowDayWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows the month wise incentive list report.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="storeAssistantDataSet">The store assistant data set.</param>
        void ShowMonthWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows the staff wise incentive list report. It takes the same parameters as the day wise
        /// and month wise incentive reports, and the data set is likewise passed by ref, so the
        /// implementation may replace the caller's instance.
        /// </summary>
        void ShowStaffWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows the purchases dialog and returns its DialogResult (bool). The result is nullable,
        /// so callers should treat only true as acceptance and handle both false and null.
        /// </summary>
        bool? ShowPurchasesDialog(WorkspaceViewModel dataContext);
        /// <summary>
        /// Shows the purchase list report for the given data context. The data set is passed by
        /// ref, so the implementation can assign a new StoreAssistantDataSet and the caller's
        /// variable will then refer to it. Callers should read the data set again after the call,
        /// not use a copy taken before it.
        /// </summary>
        void ShowPurchaseListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);

        /// <summary>
        /// Shows the profit and loss dialog and returns its DialogResult (bool). A null result is
        /// possible, so comparing with true is the reliable way to test for acceptance.
        /// </summary>
        bool? ShowProfitLossDialog(WorkspaceViewModel dataContext);
        /// <summary>
        /// Shows the profit and loss list report. As with the other reports, the data set is passed
        /// by ref, so the caller's variable may refer to a different instance once the call
        /// returns.
        /// </summary>
        void ShowProfitLossListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);
        
        /// <summary>
        /// Shows the stock alerts dialog and returns its DialogResult (bool). Any alert data comes
        /// only through the data context, because this method takes no other input.
        /// </summary>
        bool? ShowStockAlertsDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows the progress dialog and returns its DialogResult (bool). Progress state comes only
        /// through the data context, because this method takes no other parameters.
        /// </summary>
        bool? ShowProgressDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows the options dialog and returns its DialogResult (bool). Changed settings come back
        /// through the data context, because the return value carries only the dialog result.
        /// </summary>
        bool? ShowOptionsDialog(WorkspaceViewModel dataContext);
        
        /// <summary>
        /// Shows the license dialog and returns its DialogResult (bool). A null result is possible,
        /// so callers should compare with true rather than treat a non-false result as success.
        /// </summary>
        bool? ShowLicenseDialog(WorkspaceViewModel dataContext);
        /// <summary>
        /// Shows the demo warning dialog and returns its DialogResult (bool). It has the same
        /// signature as the license dialog, so both are called the same way.
        /// </summary>
        bool? ShowDemoWarningDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows the file folder dialog.
        /// </summary>
        /// <returns></returns>
        String ShowFileFolderDialog();

        /// <summary>
        /// Shows About Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowAboutDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Tax List Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowTaxListDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Tax Details Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowTaxDetailsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows The Tax Calculations Dialog/Window
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <returns>DialogResult (bool)</returns>
        bool? ShowTaxCalculationsDialog(WorkspaceViewModel dataContext);

        /// <summary>
        /// Shows Tax Calculations List Report | Navigation
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        /// <param name="storeAssistantDataSet">StoreAssistantDataSet</param>
        void ShowTaxCalculationListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet);
    }
}
