/*
 * Drives the print commands of the list, purchase, sales, incentive, profit and tax views through
 * the test navigation, then opens each report it recorded in its Windows Forms form. The test
 * first sells one item and saves and prints a bill. It then registers, for each view model type, a
 * handler that presses Print, and runs the main view's show commands so those handlers fire as the
 * dialogs open. The navigation keeps each report's data set and view model under the name of the
 * method that showed it. OpenForm turns that name back into the form that displays the report, and
 * the loop shows each form with what was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.UI.Report;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Jobs
{
    public partial class ReportTests
    {
        /// <summary>
        /// Every report the jobs print is opened in its form as the UI's App does; the form loads
        /// its shipped template, whose stand-in viewer refuses any data source or parameter the
        /// template does not declare.
        /// </summary>
        [Fact]
        public void EveryReportFormLoadsItsShippedTemplate()
        {
            Start();
            // Errors raised while starting up are dropped, so the final assertions see only
            // messages from printing and from opening the forms.
            Navigation.Errors.Clear();
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { shirt });
            // Entering the sold item's code into the current bill and saving with printing leads
            // to the bill report that OpenForm opens under ShowBillItemDetailsReport.
            Main.CurrentBillViewModel.EnteredItemCode = shirt.ToString();
            Main.CurrentBillViewModel.OnItemCodeEntered();
            Main.SaveAndPrintBillCommand.Execute(null);

            // Each handler runs when a dialog whose view model has exactly that type opens. The
            // handlers must be registered before the show commands below run, because the
            // navigation looks them up at the moment each dialog opens.
            Navigation.On<StaffListViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<VendorListViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<ItemListViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<BillListViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<LotListViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<PurchaseViewModel>(vm =>
            {
                // Single fails the test unless exactly one purchase is listed. The same selection
                // is also passed, as a one-element list, to the command that shows its lots.
                vm.SelectedItem = vm.PurchaseList.Single();
                vm.ShowLotsCommand.Execute(new List<Purchase>() { vm.SelectedItem });
                vm.PrintCommand.Execute(null);
            });
            Navigation.On<DayWiseSalesViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<MonthWiseSalesViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<StaffWiseIncentiveViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<DayWiseIncentiveViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<MonthWiseIncentiveViewModel>(vm =>
            {
                // Picks the row whose start date falls in the current month; Single fails if there
                // is no such row or more than one.
                vm.SelectedItem = vm.MonthWiseIncentiveList.Single(m => m.StartDate.Month == DateTime.Today.Month);
                vm.ShowDayWiseDetailsCommand.Execute(new List<MonthWiseIncentive>() { vm.SelectedItem });
                vm.PrintCommand.Execute(null);
            });
            Navigation.On<ProfitLossViewModel>(vm => vm.PrintCommand.Execute(null));
            Navigation.On<TaxCalculationViewModel>(vm => vm.PrintCommand.Execute(null));
            Main.ShowStaffsCommand.Execute(null);
            Main.ShowVendorsCommand.Execute(null);
            Main.ShowItemsCommand.Execute(null);
            Main.ShowBillsCommand.Execute(null);
            Main.ShowPurchasesCommand.Execute(null);
            Main.ShowDayWiseSalesCommand.Execute(null);
            Main.ShowMonthWiseSalesCommand.Execute(null);
            Main.ShowStaffWiseIncentivesCommand.Execute(null);
            Main.ShowMonthWiseIncentivesCommand.Execute(null);
            Main.ShowProfitLossCommand.Execute(null);
            Main.ShowTaxCalculationsCommand.Execute(null);
            // No show, save or print step above may have raised an error box.
            Assert.Equal(new string[0], Navigation.Errors);
            // Fourteen reports, one for each name OpenForm has a case for.
            Assert.Equal(14, Navigation.Reports.Count);

            // Each report is opened with the data set and view model captured when it was shown.
            // DataContext is set by reflection because the variable is typed as plain Form.
            foreach (KeyValuePair<string, WorkspaceViewModel> report in Navigation.ReportViewModels)
            {
                StoreAssistantDataSet dataSet = Navigation.Reports[report.Key];
                Form form = OpenForm(report.Key, dataSet);
                form.GetType().GetProperty("DataContext").SetValue(form, report.Value);
                // Showing the form makes it load its template against the data, and disposing it
                // straight away keeps forms from piling up across the loop.
                form.Show();
                form.Dispose();
            }

            // The bill form prints what the viewer renders, and the stand-in renders nothing.
            Assert.Equal(new[] { StringResource.Error_Print_Bill_CanNotPrint + " Error: no stream to print." }, Navigation.Errors);
        }

        /// <summary>
        /// Maps the name of the navigation method that recorded a report to the form that displays
        /// it. BillForm also takes page number, total pages and copies, given here as one each, the
        /// same three values ShowBillItemDetailsReport receives.
        /// </summary>
        private static Form OpenForm(string report, StoreAssistantDataSet dataSet)
        {
            switch (report)
            {
                case "ShowBillItemDetailsReport": return new BillForm(ref dataSet, 1, 1, 1);
                case "ShowBillListReport": return new BillListForm(ref dataSet);
                case "ShowDayWiseSalesListReport": return new DayWiseSalesListForm(ref dataSet);
                case "ShowDayWiseIncentiveListReport": return new DayWiseIncentiveListForm(ref dataSet);
                case "ShowItemListReport": return new ItemListForm(ref dataSet);
                case "ShowLotListReport": return new LotListForm(ref dataSet);
                case "ShowMonthWiseIncentiveListReport": return new MonthWiseIncentiveListForm(ref dataSet);
                case "ShowMonthWiseSalesListReport": return new MonthWiseSalesListForm(ref dataSet);
                case "ShowPurchaseListReport": return new PurchaseListForm(ref dataSet);
                case "ShowTaxCalculationListReport": return new TaxCalculationListForm(ref dataSet);
                case "ShowProfitLossListReport": return new ProfitLossListForm(ref dataSet);
                case "ShowStaffListReport": return new StaffListForm(ref dataSet);
                case "ShowStaffWiseIncentiveListReport": return new StaffWiseIncentiveListForm(ref dataSet);
                case "ShowVendorListReport": return new VendorListForm(ref dataSet);
            }
            // A name with no case here fails the test with that name as the exception's message.
            throw new ArgumentException(report);
        }
    }
}
