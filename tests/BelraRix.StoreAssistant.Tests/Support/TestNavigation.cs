/*
 * Stands in for the program's navigation in tests, recording what the code under test asks to show
 * instead of opening windows. Each dialog method goes through Dialog, which logs its own method
 * name via CallerMemberName and runs a handler registered with On for the view model's exact type.
 * Each report method goes through Report, which stores the data set and view model under its
 * method name, so a second report from the same method replaces the first. Message boxes append to
 * lists, and confirmations take queued answers. ShowProgressDialog pumps the shared TestDispatcher
 * until the progress view model asks to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.Tests.Support
{
    /// <summary>
    /// Plays the program's windows for the tests, as the UI's App does: a dialog runs the
    /// handler the test gave for its view model's type (filling fields and pressing OK as a user
    /// would); message boxes and reports are kept for the test to read.
    /// </summary>
    public class TestNavigation : INavigationActions
    {
        /// <summary>
        /// Keyed by the view model's exact runtime type, as Dialog looks handlers up with GetType.
        /// A handler registered for a base type therefore never runs for a derived view model.
        /// </summary>
        private readonly Dictionary<Type, Func<WorkspaceViewModel, bool?>> _dialogs = new Dictionary<Type, Func<WorkspaceViewModel, bool?>>();

        /// <summary>
        /// The dispatcher is shared with the test so that work queued during a progress dialog can
        /// be run to completion here.
        /// </summary>
        public TestNavigation(TestDispatcher dispatcher)
        {
            Dispatcher = dispatcher;
            Errors = new List<string>();
            Informations = new List<string>();
            Confirmations = new List<string>();
            Answers = new Queue<CustomMessageBoxHelper.MessageBoxResult>();
            Shown = new List<string>();
            Reports = new Dictionary<string, StoreAssistantDataSet>();
            ReportViewModels = new Dictionary<string, WorkspaceViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TestDispatcher Dispatcher { get; private set; }
        public List<string> Errors { get; private set; }
        public List<string> Informations { get; private set; }
        public List<string> Confirmations { get; private set; }
        /// <summary>Answers to confirmations, in turn; Yes when none is queued.</summary>
        public Queue<CustomMessageBoxHelper.MessageBoxResult> Answers { get; private set; }
        /// <summary>The names of the main view and the dialogs shown, in order.</summary>
        public List<string> Shown { get; private set; }
        /// <summary>The data set of each report shown, by the method that showed it.</summary>
        public Dictionary<string, StoreAssistantDataSet> Reports { get; private set; }
        /// <summary>The view model of each report shown, by the method that showed it.</summary>
        public Dictionary<string, WorkspaceViewModel> ReportViewModels { get; private set; }
        /// <summary>
        /// Null until ShowMainView has run.
        /// </summary>
        public MainWndViewModel MainView { get; private set; }
        /// <summary>The file the file dialog picks.</summary>
        public string PickedFile { get; set; }
        /// <summary>Whether Cancel is pressed on the next progress dialog as it opens.</summary>
        public bool CancelsNextProgress { get; set; }

        /// <summary>
        /// Gives the handler for the dialogs whose view model is a T.
        /// </summary>
        public void On<T>(Action<T> handler) where T : WorkspaceViewModel
        {
            // Registering again for the same type replaces the earlier handler. The wrapper always
            // reports the dialog as accepted by returning true, whatever the handler did.
            _dialogs[typeof(T)] = vm => { handler((T)vm); return true; };
        }

        /// <summary>
        /// The compiler fills name with the calling method's name, for example
        /// "ShowStaffListDialog". When no handler is registered for the type, the dialog is still
        /// logged in Shown and the result is null.
        /// </summary>
        private bool? Dialog(WorkspaceViewModel dataContext, [CallerMemberName] string name = null)
        {
            Shown.Add(name);
            Func<WorkspaceViewModel, bool?> handler;
            if (_dialogs.TryGetValue(dataContext.GetType(), out handler))
            {
                return handler(dataContext);
            }
            return null;
        }

        /// <summary>
        /// The key is the calling method's name, for example "ShowStaffListReport", which is the
        /// name ReportTests' OpenForm switches on to find the matching form.
        /// </summary>
        private void Report(WorkspaceViewModel dataContext, StoreAssistantDataSet storeAssistantDataSet, [CallerMemberName] string name = null)
        {
            Reports[name] = storeAssistantDataSet;
            ReportViewModels[name] = dataContext;
        }

        public void ShowMainView(WorkspaceViewModel dataContext)
        {
            Shown.Add("ShowMainView");
            // The cast throws if the main view is given any other view model type.
            MainView = (MainWndViewModel)dataContext;
        }

        /// <summary>
        /// The close handler is attached before any cancel, so a close raised by the cancel itself
        /// is not missed. CancelsNextProgress is cleared first, so only one progress dialog is
        /// cancelled per setting, and the result is true whether or not it was cancelled.
        /// </summary>
        public bool? ShowProgressDialog(WorkspaceViewModel dataContext)
        {
            bool closed = false;
            dataContext.RequestClose += (sender, e) => closed = true;
            if (CancelsNextProgress)
            {
                CancelsNextProgress = false;
                ((ProgressViewModel)dataContext).CancelCommand.Execute(null);
            }
            // Queued dispatcher work runs here until RequestClose has set closed.
            Dispatcher.RunUntil(() => closed);
            return true;
        }

        public bool? ShowError(String heading, String detailsHeading, String details, String buttonText)
        {
            // Heading and details are joined by one space; for example, the bill print failure in
            // ReportTests arrives as the cannot-print heading followed by "Error: no stream to
            // print.".
            Errors.Add(heading + " " + details);
            return true;
        }

        public bool? ShowError(String details, String buttonText)
        {
            Errors.Add(details);
            return true;
        }

        public bool? ShowInformation(String details, String buttonText)
        {
            Informations.Add(details);
            return true;
        }

        public CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(String details, String button1Text, String button2Text)
        {
            // This overload records the details text, while the longer overload below records only
            // the heading, so tests must compare against whichever of the two the code passed.
            return Confirm(details);
        }

        public CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(String heading, String detailsHeading, String details, String button1Text, String button2Text)
        {
            return Confirm(heading);
        }

        private CustomMessageBoxHelper.MessageBoxResult Confirm(string question)
        {
            Confirmations.Add(question);
            // Queued answers are used in order, and once the queue is empty every further
            // confirmation is answered Yes.
            return Answers.Count > 0 ? Answers.Dequeue() : CustomMessageBoxHelper.MessageBoxResult.Yes;
        }

        public String ShowFileFolderDialog()
        {
            // Null unless the test has set PickedFile beforehand.
            return PickedFile;
        }

        /// <summary>
        /// Each dialog method passes its own name to Dialog through CallerMemberName, so Shown
        /// lists the dialogs by method name in the order they opened.
        /// </summary>
        public bool? ShowLogInDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowAdvanceLogInDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowFirmListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowFirmDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowFYInfoListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowFYInfoDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowChangePasswordDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowStaffListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowStaffDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        /// <summary>
        /// Only the view model and the data set as passed in are recorded; the ref data set is
        /// never reassigned.
        /// </summary>
        public void ShowStaffListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowVendorListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowVendorDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowVendorListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowCategoryListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowCategoryDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowCategoryChoiceDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowItemListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowItemDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowItemVarietyDistributionDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowItemListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowSearchableObjectInformationDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowVarietyListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowVarietyDistributionInItemDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowVarietyFeatureDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowVarietyValueDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowLotListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowLotDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowAdvanceLotDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowLotListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public void ShowBillListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowBillListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowBillDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowBillItemDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        /// <summary>
        /// Page number, total pages and copies are not recorded; only the data set and view model
        /// are kept.
        /// </summary>
        public void ShowBillItemDetailsReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet, int currentPageNumber, int totalPages, short copies) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowBarcodeDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowBarcodePrintDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        /// <summary>
        /// The barcode quantity is not recorded. The report is stored under "ShowBarcodeReport"
        /// like the other reports.
        /// </summary>
        public void ShowBarcodeReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet, short barcodeQuantity) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowDayWiseSalesDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowMonthWiseSalesDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowDayWiseSalesListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public void ShowMonthWiseSalesListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowStaffWiseIncentiveDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowDayWiseIncentiveDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowMonthWiseIncentiveDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowDayWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public void ShowMonthWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public void ShowStaffWiseIncentiveListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowPurchasesDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowPurchaseListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowProfitLossDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowProfitLossListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
        public bool? ShowStockAlertsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowOptionsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowLicenseDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowDemoWarningDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowAboutDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowTaxListDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowTaxDetailsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public bool? ShowTaxCalculationsDialog(WorkspaceViewModel dataContext) { return Dialog(dataContext); }
        public void ShowTaxCalculationListReport(WorkspaceViewModel dataContext, ref StoreAssistantDataSet storeAssistantDataSet) { Report(dataContext, storeAssistantDataSet); }
    }
}
