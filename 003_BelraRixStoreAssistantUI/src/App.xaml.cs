/*
 * Maps navigation requests from the core view models onto WPF windows and report forms. Each
 * dialog method builds a new window, subscribes to the view model's RequestClose so the view model
 * can close it, makes the view model the window's DataContext, and for some screens binds an
 * embedded filter or bill control to a child view model, then blocks in ShowDialog and hands the
 * result back. The main window is kept in a field and shown modelessly, report forms are shown
 * modelessly with a dataset, and message boxes are forwarded to Dialog. The progress dialog picks
 * its owner by finding the open window bound to the parent view model.
 */
namespace BelraRix.StoreAssistant.UI
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using BelraRix.StoreAssistant.Core;
    using BelraRix.StoreAssistant.Core.BLL;
    using BelraRix.StoreAssistant.Core.Report.DataSet;
    using BelraRix.StoreAssistant.Core.Tool;
    using BelraRix.StoreAssistant.Core.ViewModel;
    using BelraRix.StoreAssistant.UI.Report;
    using BelraRix.StoreAssistant.UI.View;
    using Microsoft.Win32;    

    public partial class App : INavigationActions, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the one main window across calls to ShowMainView; it is created on first use and
        /// reused afterwards, so later calls only rebind and reshow it.
        /// </summary>
        private MainWnd _mainWindow;

        /// <summary>
        /// Has the signature of the application Startup event handler, and all startup work is
        /// delegated to the core controller.
        /// </summary>
        public void PerformStartup(object sender, StartupEventArgs e)
        {
            try
            {
                CoreController.Instance.PerformStartup();
            }
            catch(Exception exception)
            {
                // Any exception from startup is caught here and passed, with its message, to the
                // ReportException extension rather than propagating out of the event handler.
                exception.ReportException(exception.Message);
            }
        }

        public void ShowMainView(WorkspaceViewModel dataContext)
        {
            // On the first call the window is built; on later calls the same window is reused, so
            // a second view model replaces the DataContext of the existing window instead of
            // opening another one.
            if (_mainWindow == null)
            {
                _mainWindow = new MainWnd();
            }
            // Lets the view model close the main window by raising RequestClose; a new
            // subscription is added on each call.
            dataContext.RequestClose += (sender, e) => _mainWindow.Close();
            _mainWindow.DataContext = dataContext;
            // The bill panel inside the main window binds to the current bill view model, not to
            // the window's own context; the cast requires dataContext to be a MainWndViewModel, or
            // an InvalidCastException is thrown before the window is shown.
            _mainWindow.billDetailsUC.DataContext = ((MainWndViewModel)dataContext).CurrentBillViewModel;
            _mainWindow.Show();
        }

        /// <summary>
        /// Most dialogs below follow this pattern. The window is owned by the application's main
        /// window so it stays above it and minimizes with it. The RequestClose subscription lets
        /// the view model close it. ShowDialog then blocks until the window closes and returns its
        /// DialogResult to the caller.
        /// </summary>
        public bool? ShowLogInDialog(WorkspaceViewModel dataContext)
        {
            LogInWnd window = new LogInWnd();
            window.Owner = App.Current.MainWindow;
            // This must be wired before ShowDialog, because ShowDialog does not return until the
            // window closes; closing through this handler is what ends the modal loop from the
            // view model side.
            dataContext.RequestClose += (sender, e) => window.Close();
            // DataContext is set before showing so bindings resolve against the view model from
            // the first render.
            window.DataContext = dataContext;         
            return window.ShowDialog();
        }

        public bool? ShowAdvanceLogInDialog(WorkspaceViewModel dataContext)
        {
            AdvanceLogInWnd window = new AdvanceLogInWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;         
            return window.ShowDialog();
        }

        public bool? ShowFirmListDialog(WorkspaceViewModel dataContext)
        {
            FirmListWnd window = new FirmListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            // The embedded filter control binds to the list view model's filter child rather than
            // to the list itself, so dataContext must be a FirmListViewModel or the cast throws
            // before the dialog opens.
            window.firmFilterUC.DataContext = ((FirmListViewModel)dataContext).FirmFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowFirmDetailsDialog(WorkspaceViewModel dataContext)
        {
            FirmDetailsWnd window = new FirmDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;         
            return window.ShowDialog();
        }

        public bool? ShowFYInfoListDialog(WorkspaceViewModel dataContext)
        {
            FYInfoListWnd window = new FYInfoListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowFYInfoDetailsDialog(WorkspaceViewModel dataContext)
        {
            FYInfoDetailsWnd window = new FYInfoDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowStaffListDialog(WorkspaceViewModel dataContext)
        {
            StaffListWnd window = new StaffListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            // Same split binding as the firm list: the window binds to the StaffListViewModel and
            // its filter control binds to the StaffFilterViewModel it exposes.
            window.staffFilterUC.DataContext = ((StaffListViewModel)dataContext).StaffFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowTaxListDialog(WorkspaceViewModel dataContext)
        {
            TaxListWnd window = new TaxListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowStaffDetailsDialog(WorkspaceViewModel dataContext)
        {
            StaffDetailsWnd window = new StaffDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowTaxDetailsDialog(WorkspaceViewModel dataContext)
        {
            TaxDetailsWnd window = new TaxDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowChangePasswordDialog(WorkspaceViewModel dataContext)
        {
            ChangePasswordWnd window = new ChangePasswordWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowVendorListDialog(WorkspaceViewModel dataContext)
        {
            VendorListWnd window = new VendorListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.vendorFilterUC.DataContext = ((VendorListViewModel)dataContext).VendorFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowVendorDetailsDialog(WorkspaceViewModel dataContext)
        {
            VendorDetailsWnd window = new VendorDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowCategoryListDialog(WorkspaceViewModel dataContext)
        {
            CategoryListWnd window = new CategoryListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowCategoryDetailsDialog(WorkspaceViewModel dataContext)
        {
            CategoryDetailsWnd window = new CategoryDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowCategoryChoiceDialog(WorkspaceViewModel dataContext)
        {
            CategoryChoiceWnd window = new CategoryChoiceWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowItemListDialog(WorkspaceViewModel dataContext)
        {
            ItemListWnd window = new ItemListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            // The item filter control gets the ItemFilterViewModel of the list; passing any other
            // view model type fails at this cast.
            window.itemFilterUC.DataContext = ((ItemListViewModel)dataContext).ItemFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowItemDetailsDialog(WorkspaceViewModel dataContext)
        {
            ItemDetailsWnd window = new ItemDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowItemVarietyDistributionDetailsDialog(WorkspaceViewModel dataContext)
        {
            ItemVarietyDistributionDetailsWnd window = new ItemVarietyDistributionDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowVarietyListDialog(WorkspaceViewModel dataContext)
        {
            VarietyListWnd window = new VarietyListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowVarietyFeatureDetailsDialog(WorkspaceViewModel dataContext)
        {
            VarietyFeatureDetailsWnd window = new VarietyFeatureDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowVarietyValueDetailsDialog(WorkspaceViewModel dataContext)
        {
            VarietyValueDetailsWnd window = new VarietyValueDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowLotListDialog(WorkspaceViewModel dataContext)
        {
            LotListWnd window = new LotListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.lotFilterUC.DataContext = ((LotListViewModel)dataContext).LotFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowLotDetailsDialog(WorkspaceViewModel dataContext)
        {
            LotDetailsWnd window = new LotDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowVarietyDistributionInItemDialog(WorkspaceViewModel dataContext)
        {
            VarietyDistributionInItemWnd window = new VarietyDistributionInItemWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowAdvanceLotDetailsDialog(WorkspaceViewModel dataContext)
        {        
            AdvanceLotDetailsWnd window = new AdvanceLotDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowBillListDialog(WorkspaceViewModel dataContext)
        {
            BillListWnd window = new BillListWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            // The bill list filter control is bound the same way; the window itself still binds to
            // the BillListViewModel for the list contents.
            window.billFilterUC.DataContext = ((BillListViewModel)dataContext).BillFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowBillDetailsDialog(WorkspaceViewModel dataContext)
        {
            BillDetailsWnd window = new BillDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            // Unlike the main window, here the bill panel shares the window's own view model
            // instead of a child bill view model.
            window.billDetailsUC.DataContext = window.DataContext;
            return window.ShowDialog();
        }

        public bool? ShowBillItemDetailsDialog(WorkspaceViewModel dataContext)
        {
            BillItemDetailsWnd window = new BillItemDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowError(string heading, string detailsHeading, string details, string buttonText)
        {
            // Message boxes are thin forwards to the Dialog helper, keeping them behind the same
            // navigation interface as the windows; the helper's result is returned unchanged.
            return Dialog.ShowError(heading, detailsHeading, details, buttonText);
        }

        public bool? ShowError(string details, string buttonText)
        {
            return Dialog.ShowError(details, buttonText);
        }

        public bool? ShowInformation(string details, string buttonText)
        {
            return Dialog.ShowInformation(details, buttonText);
        }

        public bool? ShowBarcodeDetailsDialog(WorkspaceViewModel dataContext)
        {
            BarcodeDetailsWnd window = new BarcodeDetailsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowBarcodePrintDialog(WorkspaceViewModel dataContext)
        {
            TempBarcodePrintWnd window = new TempBarcodePrintWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowDayWiseSalesDialog(WorkspaceViewModel dataContext)
        {
            DayWiseSalesWnd window = new DayWiseSalesWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            // The sales, incentive, purchase, tax and profit screens follow the list pattern: the
            // filter control binds to the view model's filter child, and the cast fixes which view
            // model type each method accepts.
            window.dayWiseSalesFilterUC.DataContext = ((DayWiseSalesViewModel)dataContext).DayWiseSalesFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowMonthWiseSalesDialog(WorkspaceViewModel dataContext)
        {
            MonthWiseSalesWnd window = new MonthWiseSalesWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.monthWiseSalesFilterUC.DataContext = ((MonthWiseSalesViewModel)dataContext).MonthWiseSalesFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowDayWiseIncentiveDialog(WorkspaceViewModel dataContext)
        {
            DayWiseIncentiveWnd window = new DayWiseIncentiveWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.dayWiseIncentiveFilterUC.DataContext = ((DayWiseIncentiveViewModel)dataContext).DayWiseIncentiveFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowMonthWiseIncentiveDialog(WorkspaceViewModel dataContext)
        {
            MonthWiseIncentiveWnd window = new MonthWiseIncentiveWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.monthWiseIncentiveFilterUC.DataContext = ((MonthWiseIncentiveViewModel)dataContext).MonthWiseIncentiveFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowAboutDialog(WorkspaceViewModel dataContext)
        {
            AboutWnd window = new AboutWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowSearchableObjectInformationDialog(WorkspaceViewModel dataContext)
        {
            SearchableObjectInformationWnd window = new SearchableObjectInformationWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        /// <summary>
        /// Unlike the other dialogs, the owner here is chosen from the parent view model, so the
        /// progress window can sit over whichever dialog started the work.
        /// </summary>
        public bool? ShowProgressDialog(WorkspaceViewModel dataContext)
        {
            ProgressWnd window = new ProgressWnd();
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            // The circular progress bar binds to the same view model as the window, so both read
            // the same progress state.
            window.circularProgressBarUC.DataContext = dataContext;
            // With a parent view model, the open window bound to it becomes the owner. If there is
            // no parent, or no open window has that parent as its DataContext, the main window is
            // used. For example, a parent that is the view model of an open lot list dialog puts
            // the progress window over that dialog rather than over the main window.
            if (dataContext.ParentViewModel != null)
            {
                Window win = GetWindow(dataContext.ParentViewModel);

                if (win != null)
                {
                    window.Owner = win;
                }
                else
                {
                    window.Owner = App.Current.MainWindow;
                }
            }
            else
            {
                window.Owner = App.Current.MainWindow;
            }
            // Blocks until the view model raises RequestClose or the user closes the window.
            return window.ShowDialog();
        }

        public bool? ShowStaffWiseIncentiveDialog(WorkspaceViewModel dataContext)
        {
            StaffWiseIncentiveWnd window = new StaffWiseIncentiveWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.staffWiseIncentiveFilterUC.DataContext = ((StaffWiseIncentiveViewModel)dataContext).StaffWiseIncentiveFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowPurchasesDialog(WorkspaceViewModel dataContext)
        {
            PurchaseWnd window = new PurchaseWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.purchaseFilterUC.DataContext = ((PurchaseViewModel)dataContext).PurchaseFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowTaxCalculationsDialog(WorkspaceViewModel dataContext)
        {
            TaxCalculationWnd window = new TaxCalculationWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.taxCalculationFilterUC.DataContext = ((TaxCalculationViewModel)dataContext).TaxCalculationFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowProfitLossDialog(WorkspaceViewModel dataContext)
        {
            ProfitLossWnd window = new ProfitLossWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            window.profitLossFilterUC.DataContext = ((ProfitLossViewModel)dataContext).ProfitLossFilterViewModel;
            return window.ShowDialog();
        }

        public bool? ShowOptionsDialog(WorkspaceViewModel dataContext)
        {
            OptionsWnd window = new OptionsWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowStockAlertsDialog(WorkspaceViewModel dataContext)
        {
            StockAlertWnd window = new StockAlertWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        /// <summary>
        /// Report forms are shown modelessly with Show, so this method returns at once and gives no
        /// result to the caller. The dataset is passed by ref into the form's constructor, which
        /// lets that constructor replace the caller's dataset reference.
        /// </summary>
        public void ShowBillListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            BillListForm report = new BillListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowDayWiseSalesListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            DayWiseSalesListForm report = new DayWiseSalesListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowDayWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            DayWiseIncentiveListForm report = new DayWiseIncentiveListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowItemListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            ItemListForm report = new ItemListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowLotListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            LotListForm report = new LotListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowMonthWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            MonthWiseIncentiveListForm report = new MonthWiseIncentiveListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowMonthWiseSalesListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            MonthWiseSalesListForm report = new MonthWiseSalesListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowPurchaseListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            PurchaseListForm report = new PurchaseListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowTaxCalculationListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            TaxCalculationListForm report = new TaxCalculationListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowProfitLossListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            ProfitLossListForm report = new ProfitLossListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowStaffListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            StaffListForm report = new StaffListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowStaffWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            StaffWiseIncentiveListForm report = new StaffWiseIncentiveListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowVendorListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet)
        {
            VendorListForm report = new VendorListForm(ref storeAssistantDataSet);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowBillItemDetailsReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet, int currentPageNumber, int totalPages, short copies)
        {
            // Page position and copy count go straight to the bill form's constructor; no range
            // checks are made here.
            BillForm report = new BillForm(ref storeAssistantDataSet, currentPageNumber, totalPages, copies);
            report.DataContext = dataContext;
            report.Show();
        }

        public void ShowBarcodeReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet, short barcodeQuantity)
        {
            // The barcode quantity is passed unchanged to the barcode form, which is shown
            // modelessly like the other reports.
            BarcodeForm report = new BarcodeForm(ref storeAssistantDataSet, barcodeQuantity);
            report.DataContext = dataContext;
            report.Show();
        }

        public bool? ShowLicenseDialog(WorkspaceViewModel dataContext)
        {
            LicenseWnd window = new LicenseWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        public bool? ShowDemoWarningDialog(WorkspaceViewModel dataContext)
        {
            DemoWarningWnd window = new DemoWarningWnd();
            window.Owner = App.Current.MainWindow;
            dataContext.RequestClose += (sender, e) => window.Close();
            window.DataContext = dataContext;
            return window.ShowDialog();
        }

        /// <summary>
        /// Returns the chosen file path, or null when the user cancels.
        /// </summary>
        public string ShowFileFolderDialog()
        {
            string path = null;
            OpenFileDialog dlg = new OpenFileDialog();
            // When the user types a name without an extension, the dialog appends DefaultExt.
            dlg.DefaultExt = GlobalUtilities.LicenseFileExtension;
            // The filter string is display text, a bar, then the wildcard pattern, so only files
            // with the .salf extension are listed.
            dlg.Filter = "StoreAssistant License File (.salf)|*.salf";
            // OpenFileDialog.ShowDialog returns a nullable bool; comparing with true treats both
            // false and null as a cancel, leaving path null.
            if (dlg.ShowDialog() == true)
            {
                path = dlg.FileName;
            }
            return path;
        }

        public CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(string details, string button1Text, string button2Text)
        {
            // Confirmation boxes forward to Dialog with the two button captions and return its
            // MessageBoxResult unchanged.
            return Dialog.ShowConfirmation(details, button1Text, button2Text);
        }

        public CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(string heading, string detailsHeading, string details, string button1Text, string button2Text)
        {
            return Dialog.ShowConfirmation(heading, detailsHeading, details, button1Text, button2Text);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // the following code is to preserve the original signature of PropertyChanged
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            // Builds the event args from the property name and defers to the overload that raises
            // the event, so there is a single raising point.
            OnPropertyChanged(e);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // this should be the only instance of OnPropertyChanged which directly
            // invokes PropertyChanged delegates.
            if (PropertyChanged != null)
            {
                // The null check skips raising when there are no subscribers, since invoking a
                // null delegate would throw.
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Finds an open window whose DataContext is the given view model and returns null when
        /// none matches; the progress dialog uses it to pick its owner.
        /// </summary>
        private Window GetWindow(WorkspaceViewModel dataContext)
        {
            // The scan runs from the highest index of Application.Windows downward, so if several
            // open windows share the view model, the one at the highest index is returned.
            for (int idx = App.Current.Windows.Count - 1; idx >= 0; idx--)
            {
                Window win = App.Current.Windows[idx];
                // DataContext is typed as object, so this is a reference comparison: a window
                // matches only if it holds this exact view model instance.
                if (win.DataContext == dataContext)
                {
                    return win;
                }
            }
            return null;
        }
    }
}
