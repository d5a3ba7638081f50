/*
 * Drives the store's report screens end to end through their view models and checks the figures
 * each one computes and prints. Helpers register Navigation.On handlers that play a dialog (fill
 * fields, run its commands), and the registered dialogs are opened by executing a Main command.
 * The seeding chain goes AddItem or AddLot, then the lot and barcode dialogs, and Sell plays the
 * counter. Each test registers its report handlers before running the Main show command, because
 * everything inside a handler happens while that command runs. Printed reports are read back from
 * Navigation.Reports as DataTables, found with Row and checked with AssertRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Tests.Support;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Jobs
{
    public partial class ReportTests : StoreTest
    {
        /// <summary>
        /// Checks day totals over a two-day range: sale, flat bill discount, each staff's rate on
        /// the bill, and a special lot's flat incentive.
        /// </summary>
        [Fact]
        public void DayWiseSalesSumsEachDaysBillsWithIncentivesAndDiscount()
        {
            Start();
            AddStaff(1, "Asha", "2");
            AddStaff(2, "Ravi", "5");
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            // The belt is a special lot with a flat incentive of 3 per piece, on top of the
            // seller's normal rate.
            long belt = AddItem("Belt", "BE", lot => { lot.SellingPriceText = "50"; lot.IsSpecial = true; lot.IsFlatIncentive = true; lot.FlatIncentiveAmountText = "3"; });
            DateTime day1 = OtherDay(), day2 = DateTime.Today;
            Sell(day1, "Asha", new[] { shirt, shirt });
            Sell(day1, "Ravi", new[] { belt });
            Sell(day2, "Asha", new[] { shirt, belt }, bill => { bill.IsDiscounted = true; bill.IsDiscountFlat = true; bill.FlatDiscountAmountText = "10"; });

            DataTable rows = null;
            Navigation.On<DayWiseSalesViewModel>(vm =>
            {
                // OtherDay may fall before or after today, so the earlier date goes into From. The
                // range covers exactly the two days that have bills.
                SetDates(vm.DayWiseSalesFilterViewModel, day1 < day2 ? day1 : day2, day1 < day2 ? day2 : day1);
                vm.DayWiseSalesFilterViewModel.CreateCommand.Execute(null);
                // An empty selection must be refused; the error is asserted after the command
                // returns.
                vm.ShowBillsCommand.Execute(new List<DayWiseSales>());
                // Printing stores the report's tables in Navigation.Reports, which is read back
                // just below.
                vm.PrintCommand.Execute(null);
                rows = Navigation.Reports["ShowDayWiseSalesListReport"].Tables["DayWiseSales"];
            });
            // The handler above runs inside this command, so the report rows are filled only once
            // this line returns.
            Main.ShowDayWiseSalesCommand.Execute(null);

            Assert.Equal(StringResource.Error_DayWiseSales_List_NoDayWiseSalesSelected, Navigation.Errors.Last());
            // One row per day of the two-day range.
            Assert.Equal(2, rows.Rows.Count);
            // Sale 250, incentives 200 x 2% + 50 x 5% and the belt's flat 3.
            AssertRow(Row(rows, "Date", day1.ToString("dd/MM/yyyy")), "Sale", 250.0, "Discount", 0.0, "Incentive", 6.5, "SpecialIncentive", 3.0, "NetSale", 240.5);
            // Day 2 is 100 + 50 = 150 at Asha's 2% = 3, with the belt's flat 3. The incentive is
            // taken on the undiscounted 150. Net is 150 - 10 - 3 - 3 = 134.
            AssertRow(Row(rows, "Date", day2.ToString("dd/MM/yyyy")), "Sale", 150.0, "Discount", 10.0, "Incentive", 3.0, "SpecialIncentive", 3.0, "NetSale", 134.0);
        }

        /// <summary>
        /// Narrows the same list first by staff and then by item, and reads the totals after each
        /// Create.
        /// </summary>
        [Fact]
        public void SalesOfOneStaffOrOneItemCountOnlyTheirBillsAndLines()
        {
            Start();
            AddStaff(1, "Asha", "2");
            AddStaff(2, "Ravi", "5");
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            long belt = AddItem("Belt", "BE", lot => lot.SellingPriceText = "50");
            Sell(DateTime.Today, "Asha", new[] { shirt, belt });
            Sell(DateTime.Today, "Ravi", new[] { shirt, shirt, belt });

            List<double> sales = new List<double>();
            Navigation.On<DayWiseSalesViewModel>(vm =>
            {
                DayWiseSalesFilterViewModel filter = vm.DayWiseSalesFilterViewModel;
                filter.SelectedStaff = filter.StaffList.Single(s => s.StaffName == "Ravi");
                filter.CreateCommand.Execute(null);
                sales.Add(vm.TotalSale);
                sales.Add(vm.TotalNormalIncentive);
                // The expected 300 for shirts spans both staffs' bills, so with the list's first
                // entry selected the staff filter does not narrow the sum.
                filter.SelectedStaff = filter.StaffList[0];
                filter.SelectedItem = filter.ItemList.Single(i => i.ItemName == "Shirt");
                filter.CreateCommand.Execute(null);
                sales.Add(vm.TotalSale);
                sales.Add(vm.TotalNormalIncentive);
            });
            Main.ShowDayWiseSalesCommand.Execute(null);

            // Ravi: 250 at 5%. Shirts: Asha's 100 at 2% and Ravi's 200 at 5%.
            Assert.Equal(new[] { 250.0, 12.5, 300.0, 12.0 }, sales);
        }

        /// <summary>
        /// Each lot is ten at 40. In advance mode the sale is 100 + 500 and the purchases are 400 +
        /// 400. In normal mode only the shirt's 100 and 400 remain.
        /// </summary>
        [Fact]
        public void HiddenLotsCountOnlyInTheAdvanceMode()
        {
            Start();
            Main.SwitchToAdvanceModeCommand.Execute(null);
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            long watch = AddItem("Watch", "WA", lot => { lot.SellingPriceText = "500"; lot.IsHidden = true; });
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { shirt, watch });

            List<double> totals = new List<double>();
            // These handlers fire on every opening, so totals collects the four values in the
            // order of the four Show commands below.
            Navigation.On<DayWiseSalesViewModel>(vm => totals.Add(vm.TotalSale));
            Navigation.On<PurchaseViewModel>(vm => totals.Add(vm.TotalAmount));
            Main.ShowDayWiseSalesCommand.Execute(null);
            Main.ShowPurchasesCommand.Execute(null);
            Main.SwitchToNormalModeCommand.Execute(null);
            Main.ShowDayWiseSalesCommand.Execute(null);
            Main.ShowPurchasesCommand.Execute(null);

            Assert.Equal(new[] { 600.0, 800.0, 100.0, 400.0 }, totals);
        }

        /// <summary>
        /// Checks that the month list covers the whole financial year, that each month sums its
        /// bills, and that a selected month drills into its days.
        /// </summary>
        [Fact]
        public void MonthWiseSalesListsTheYearsMonthsAndOpensTheDaysOfOne()
        {
            Start();
            AddStaff(1, "Asha", "2");
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            // A month other than today's, so the two months have separate rows.
            DateTime other = OtherMonthDay();
            Sell(other, "Asha", new[] { shirt });
            Sell(DateTime.Today, "Asha", new[] { shirt, shirt });
            Sell(DateTime.Today, "Asha", new[] { shirt });

            MonthWiseSalesViewModel months = null;
            DayWiseSalesViewModel days = null;
            Navigation.On<DayWiseSalesViewModel>(vm => days = vm);
            Navigation.On<MonthWiseSalesViewModel>(vm =>
            {
                months = vm;
                vm.SelectedItem = vm.MonthWiseSalesList.Single(m => m.StartDate.Month == DateTime.Today.Month);
                // Two months are passed, which is refused; the asserted error is for multiple
                // selections.
                vm.ShowBillsCommand.Execute(vm.MonthWiseSalesList.Take(2).ToList());
                // Opening the day-wise details with one month opens the day-wise dialog, which the
                // days handler captures.
                vm.ShowDayWiseDetailsCommand.Execute(new List<MonthWiseSales>() { vm.SelectedItem });
            });
            Main.ShowMonthWiseSalesCommand.Execute(null);

            Assert.Equal(StringResource.Error_MonthWiseSales_List_MultipleMonthWiseSalesSelected, Navigation.Errors.Last());
            // The month list has a row for each of the twelve months.
            Assert.Equal(12, months.MonthWiseSalesList.Count);
            Assert.Equal(300.0, months.MonthWiseSalesList.Single(m => m.StartDate.Month == DateTime.Today.Month).Sale);
            Assert.Equal(100.0, months.MonthWiseSalesList.Single(m => m.StartDate.Month == other.Month).Sale);
            // 100 from the other month plus 300 today, so the total spans the whole year.
            Assert.Equal(400.0, months.TotalSale);
            // The 400 at Asha's 2% gives 8.
            Assert.Equal(8.0, months.TotalNormalIncentive);
            // The day list has a row for every day of the chosen month, including days with no
            // sales.
            Assert.Equal(DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), days.DayWiseSalesList.Count);
            Assert.Equal(300.0, days.DayWiseSalesList.Single(d => d.Date == DateTime.Today).Sale);
            Assert.Equal(300.0, days.TotalSale);
        }

        /// <summary>
        /// Checks per-staff sale, incentivable sale, normal and special incentives, and their sum.
        /// </summary>
        [Fact]
        public void StaffWiseIncentiveTakesEachStaffsRateOnIncentivableSalesAndTheSpecialLotsOwn()
        {
            Start();
            AddStaff(1, "Asha", "2");
            AddStaff(2, "Ravi", "5");
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            long belt = AddItem("Belt", "BE", lot => { lot.SellingPriceText = "50"; lot.IsSpecial = true; lot.IsFlatIncentive = true; lot.FlatIncentiveAmountText = "3"; });
            // The cap is special with a gross rate of 10% of its price instead of a flat amount.
            long cap = AddItem("Cap", "CA", lot => { lot.SellingPriceText = "80"; lot.IsSpecial = true; lot.IsGrossIncentive = true; lot.GrossIncentiveRateText = "10"; });
            // fillItem runs after AddItem sets IsIncentivable to true, so it can turn it off for
            // the bag.
            long bag = AddItem("Bag", "BA", lot => lot.SellingPriceText = "200", item => item.IsIncentivable = false);
            Sell(DateTime.Today, "Asha", new[] { shirt, shirt, cap });
            Sell(DateTime.Today, "Ravi", new[] { belt, bag });
            // Errors from the setup are counted here, so the check below looks only at errors
            // raised by the report.
            int errors = Navigation.Errors.Count;

            DataTable rows = null;
            Navigation.On<StaffWiseIncentiveViewModel>(vm =>
            {
                vm.ShowBillsCommand.Execute(new List<StaffWiseIncentive>());
                vm.PrintCommand.Execute(null);
                rows = Navigation.Reports["ShowStaffWiseIncentiveListReport"].Tables["StaffWiseIncentives"];
            });
            Main.ShowStaffWiseIncentivesCommand.Execute(null);

            Assert.Equal(new[] { StringResource.Error_StaffWiseIncentiveList_NoStaffWiseIncentiveListSelected }, Navigation.Errors.Skip(errors));
            // Asha: 280 at 2% and 10% of the cap's 80; Ravi: only the belt's 50 is incentivable, at 5%, and its flat 3.
            AssertRow(Row(rows, "Name", "Asha"), "Sale", 280.0, "IncentivableSale", 280.0, "Incentive", 5.6, "SpecialIncentive", 8.0, "TotalIncentive", 13.6);
            // Ravi sells 50 + 200 = 250. The bag's 200 is left out of the incentivable sale, so 50
            // at 5% is 2.5, plus the flat 3 makes 5.5.
            AssertRow(Row(rows, "Name", "Ravi"), "Sale", 250.0, "IncentivableSale", 50.0, "Incentive", 2.5, "SpecialIncentive", 3.0, "TotalIncentive", 5.5);
        }

        /// <summary>
        /// Plays the month-wise incentive dialog, drills into the current month's days, and prints
        /// both lists.
        /// </summary>
        [Fact]
        public void MonthAndDayWiseIncentivesAddEachStaffsOwnRate()
        {
            Start();
            AddStaff(1, "Asha", "2");
            AddStaff(2, "Ravi", "5");
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            long belt = AddItem("Belt", "BE", lot => { lot.SellingPriceText = "50"; lot.IsSpecial = true; lot.IsFlatIncentive = true; lot.FlatIncentiveAmountText = "3"; });
            Sell(DateTime.Today, "Asha", new[] { shirt, shirt });
            Sell(DateTime.Today, "Ravi", new[] { belt });
            int errors = Navigation.Errors.Count;

            MonthWiseIncentiveViewModel months = null;
            DataTable days = null;
            Navigation.On<DayWiseIncentiveViewModel>(vm =>
            {
                vm.PrintCommand.Execute(null);
                days = Navigation.Reports["ShowDayWiseIncentiveListReport"].Tables["DayWiseIncentives"];
            });
            Navigation.On<MonthWiseIncentiveViewModel>(vm =>
            {
                months = vm;
                // An empty selection is refused and raises the one error checked below.
                vm.ShowDayWiseDetailsCommand.Execute(new List<MonthWiseIncentive>());
                vm.SelectedItem = vm.MonthWiseIncentiveList.Single(m => m.StartDate.Month == DateTime.Today.Month);
                // This opens the day-wise dialog, whose handler prints its list before control
                // returns here.
                vm.ShowDayWiseDetailsCommand.Execute(new List<MonthWiseIncentive>() { vm.SelectedItem });
                vm.PrintCommand.Execute(null);
            });
            Main.ShowMonthWiseIncentivesCommand.Execute(null);

            Assert.Equal(new[] { StringResource.Error_MonthWiseIncentive_List_NoMonthWiseIncentiveSelected }, Navigation.Errors.Skip(errors));
            // 200 x 2% + 50 x 5%, and the belt's flat 3.
            DataTable monthRows = Navigation.Reports["ShowMonthWiseIncentiveListReport"].Tables["MonthWiseIncentives"];
            // The month row is matched by the selected month's own DateText, so the check does not
            // depend on that text's format.
            AssertRow(Row(monthRows, "Month", months.SelectedItem.DateText), "Sale", 250.0, "Incentive", 6.5, "SpecialIncentive", 3.0, "TotalIncentive", 9.5);
            AssertRow(Row(days, "Date", DateTime.Today.ToString("dd/MM/yyyy")), "Sale", 250.0, "Incentive", 6.5, "SpecialIncentive", 3.0, "TotalIncentive", 9.5);
        }

        /// <summary>
        /// Each item's lots give quantity × purchase price. The shirt lot uses the helper default
        /// of 10 × 40 = 400, and the belt lot is 5 × 30 = 150.
        /// </summary>
        [Fact]
        public void PurchasesTotalEachItemsLotsAtTheirPurchasePrice()
        {
            Start();
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            long belt = AddItem("Belt", "BE", lot => { lot.QuantityOrderedText = "5"; lot.PurchasePriceText = "30"; lot.SellingPriceText = "50"; });
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { shirt });
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { belt });

            PurchaseViewModel purchases = null;
            List<string> drilled = new List<string>();
            // The drill-down dialogs record their list sizes in order: the bill list first, then
            // the lot list.
            Navigation.On<BillListViewModel>(vm => drilled.Add("bills " + vm.BillList.Count));
            Navigation.On<LotListViewModel>(vm => drilled.Add("lots " + vm.LotList.Count));
            Navigation.On<PurchaseViewModel>(vm =>
            {
                purchases = vm;
                // An empty selection is refused, which is the last error asserted below.
                vm.ShowBillsCommand.Execute(new List<Purchase>());
                vm.SelectedItem = vm.PurchaseList.Single(p => p.Item.ItemName == "Shirt");
                vm.ShowBillsCommand.Execute(new List<Purchase>() { vm.SelectedItem });
                vm.ShowLotsCommand.Execute(new List<Purchase>() { vm.SelectedItem });
                vm.PrintCommand.Execute(null);
            });
            Main.ShowPurchasesCommand.Execute(null);

            Assert.Equal(StringResource.Error_PurchaseList_NoPurchaseListSelected, Navigation.Errors.Last());
            DataTable rows = Navigation.Reports["ShowPurchaseListReport"].Tables["Purchases"];
            AssertRow(Row(rows, "ItemName", "Shirt"), "Quantity", 10.0, "Amount", 400.0);
            AssertRow(Row(rows, "ItemName", "Belt"), "Quantity", 5.0, "Amount", 150.0);
            Assert.Equal(15.0, purchases.TotalQuantity);
            Assert.Equal(550.0, purchases.TotalAmount);
            // The bill list takes the report's own lots and dates; the lot list only the chosen item's lots.
            Assert.Equal(new[] { "bills 2", "lots 1" }, drilled);
        }

        /// <summary>
        /// Profit is sales less purchase cost of the pieces sold and each line's incentive, with
        /// special flat incentives included.
        /// </summary>
        [Fact]
        public void ProfitLossTakesCostAndEachLinesIncentiveOffTheSales()
        {
            Start();
            AddStaff(1, "Asha", "2");
            AddStaff(2, "Ravi", "5");
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            long belt = AddItem("Belt", "BE", lot => { lot.SellingPriceText = "50"; lot.IsSpecial = true; lot.IsFlatIncentive = true; lot.FlatIncentiveAmountText = "3"; });
            Sell(DateTime.Today, "Asha", new[] { shirt });
            Sell(DateTime.Today, "Asha", new[] { shirt });
            Sell(DateTime.Today, "Ravi", new[] { belt });
            int errors = Navigation.Errors.Count;

            ProfitLossViewModel profitLoss = null;
            Navigation.On<ProfitLossViewModel>(vm =>
            {
                profitLoss = vm;
                // A From date one day before the financial year starts, which Create refuses. The
                // list loaded on opening stays and is printed.
                vm.ProfitLossFilterViewModel.FromProfitLossDateText = Main.CurrentFirm.CurrentFYInfo.StartDate.AddDays(-1).ToString("dd/MM/yyyy");
                vm.ProfitLossFilterViewModel.CreateCommand.Execute(null);
                vm.PrintCommand.Execute(null);
            });
            Main.ShowProfitLossCommand.Execute(null);

            // StartsWith is used because the error holds more text after the resource message.
            Assert.StartsWith(StringResource.Error_ProfitLossFilterViewModel_CannotCreate, Navigation.Errors.Skip(errors).Single());
            DataTable rows = Navigation.Reports["ShowProfitLossListReport"].Tables["ProfitLosses"];
            // Shirt: 200 sold, 2 x 40 cost, 2 x 2 incentive. Belt: 50 sold, 40 cost, 2.5 + 3 incentive.
            AssertRow(Row(rows, "ItemName", "Shirt"), "SoldStockQuantity", 2.0, "SoldStockAmount", 200.0, "Incentive", 4.0, "ProfitLossAmount", 116.0);
            AssertRow(Row(rows, "ItemName", "Belt"), "SoldStockQuantity", 1.0, "SoldStockAmount", 50.0, "Incentive", 5.5, "ProfitLossAmount", 4.5);
            // 116 + 4.5 = 120.5.
            Assert.Equal(120.5, profitLoss.TotalProfitLossAmount);
        }

        /// <summary>
        /// Adds a hidden second lot to the same item, then reads the profit list in both working
        /// modes.
        /// </summary>
        [Fact]
        public void ProfitLossTakesIncentivesOnIncentivableItemsOnlyAndHiddenLotsInTheAdvanceModeOnly()
        {
            Start();
            AddStaff(1, "Meena", "4");
            long kurta = AddItem("Kurta", "KU", lot => { lot.PurchasePriceText = "300"; lot.SellingPriceText = "487.60"; });
            long towel = AddItem("Towel", "TO", lot => { lot.PurchasePriceText = "60"; lot.SellingPriceText = "89.35"; }, item => item.IsIncentivable = false);
            // Advance mode is on while the hidden lot is added, sold and first reported on.
            Main.SwitchToAdvanceModeCommand.Execute(null);
            // These handlers open Kurta's existing lot list, so AddLot adds a second lot to Kurta
            // rather than a new item.
            Navigation.On<ItemListViewModel>(vm =>
            {
                vm.SelectedItem = vm.ItemList.Single(i => i.ItemName == "Kurta");
                vm.EditItemCommand.Execute(new List<Item>() { vm.SelectedItem });
            });
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            long hiddenKurta = AddLot(lot => { lot.PurchasePriceText = "300"; lot.SellingPriceText = "450"; lot.IsHidden = true; });
            Sell(DateTime.Today, "Meena", new[] { kurta, towel, hiddenKurta });

            List<string> rows = new List<string>();
            // Each row is flattened to name, quantity, amount, incentive and profit, so the rows
            // of both openings can be compared in one list.
            Navigation.On<ProfitLossViewModel>(vm => rows.AddRange(vm.ProfitLossList.Select(p => string.Join(" ", p.Item.ItemName, p.SoldStockQuantity, p.SoldStockAmount, p.Incentive, p.ProfitLossAmount))));
            Main.ShowProfitLossCommand.Execute(null);
            Main.SwitchToNormalModeCommand.Execute(null);
            Main.ShowProfitLossCommand.Execute(null);

            // Kurta at 4 %: 937.60 - 600 - 37.50 with the hidden lot, 487.60 - 300 - 19.50 without;
            // the Towel earns no incentive: 89.35 - 60.
            Assert.Equal(new[] { "Kurta 2 937.6 37.5 300.1", "Towel 1 89.35 0 29.35", "Kurta 1 487.6 19.5 168.1", "Towel 1 89.35 0 29.35" }, rows);
        }

        /// <summary>
        /// Taxable sales are grouped by the tax of each item's category. The belt has no category
        /// and appears in no tax row.
        /// </summary>
        [Fact]
        public void TaxCalculationsGroupTaxableSalesByTheCategorysTax()
        {
            Start();
            AddTax(2, "VAT", "5");
            AddTax(3, "GST", "12");
            AddCategory("Clothes", "VAT");
            AddCategory("Bags", "GST");
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100", item => ChooseCategory(item, "Clothes"));
            long bag = AddItem("Bag", "BA", lot => lot.SellingPriceText = "200", item => ChooseCategory(item, "Bags"));
            long belt = AddItem("Belt", "BE", lot => lot.SellingPriceText = "50");
            // Three shirts over two bills give VAT 300 × 5% = 15. The bag gives GST 200 × 12% =
            // 24. The total is 39.
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { shirt, shirt, bag, belt });
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { shirt });
            int errors = Navigation.Errors.Count;

            TaxCalculationViewModel taxes = null;
            Navigation.On<TaxCalculationViewModel>(vm =>
            {
                taxes = vm;
                // 31 February is not a date, so Create is refused and the list loaded on opening
                // is printed.
                vm.TaxCalculationFilterViewModel.ToTaxCalculationDateText = "31/02/2020";
                vm.TaxCalculationFilterViewModel.CreateCommand.Execute(null);
                vm.PrintCommand.Execute(null);
            });
            Main.ShowTaxCalculationsCommand.Execute(null);

            Assert.StartsWith(StringResource.Error_TaxCalculationFilterViewModel_CannotCreate, Navigation.Errors.Skip(errors).Single());
            DataTable rows = Navigation.Reports["ShowTaxCalculationListReport"].Tables["TaxCalculations"];
            // Only the two taxes with sales get rows; the uncategorised belt adds none.
            Assert.Equal(2, rows.Rows.Count);
            AssertRow(Row(rows, "TaxName", "VAT"), "TaxableAmount", 300.0, "TaxAmount", 15.0);
            AssertRow(Row(rows, "TaxName", "GST"), "TaxableAmount", 200.0, "TaxAmount", 24.0);
            Assert.Equal(39.0, taxes.TotalTax);
        }

        /// <summary>
        /// An item in a sub-category counts wherever its parent category is taken in, here with the
        /// parent's 5% tax on 100 + 50.
        /// </summary>
        [Fact]
        public void AllCategoriesTakeTheItemsOfSubCategoriesIntoTheItemListBillsAndSums()
        {
            Start();
            AddTax(2, "VAT", "5");
            AddCategory("Stationery", "VAT");
            // The third argument picks the parent category before the new one is created.
            AddCategory("Pens", "VAT", "Stationery");
            long notebook = AddItem("Notebook", "NB", lot => lot.SellingPriceText = "100", item => ChooseCategory(item, "Stationery"));
            long pen = AddItem("Gel Pen", "GP", lot => lot.SellingPriceText = "50", item => ChooseCategory(item, "Pens"));
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { notebook });
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { pen });

            List<string> items = null;
            int bills = 0;
            double tax = 0;
            Navigation.On<ItemListViewModel>(vm => items = vm.ItemList.Select(i => i.ItemName).OrderBy(n => n).ToList());
            Navigation.On<BillListViewModel>(vm => bills = vm.BillList.Count);
            Navigation.On<TaxCalculationViewModel>(vm => tax = vm.TotalTax);
            Main.ShowItemsCommand.Execute(null);
            Main.ShowBillsCommand.Execute(null);
            Main.ShowTaxCalculationsCommand.Execute(null);

            Assert.Equal(new[] { "Gel Pen", "Notebook" }, items);
            Assert.Equal(2, bills);
            // 5% of the 150 sold.
            Assert.Equal(7.5, tax);
        }

        /// <summary>
        /// Each lot is ten. After the first sale socks stand at 9 and no alert is raised. After the
        /// second they reach their minimum of 8 and are alerted, while the shirt's 9 stays above
        /// its 2.
        /// </summary>
        [Fact]
        public void LowStockIsAlertedAfterTheSaleAndOnFirmLoadUntilDisabled()
        {
            Start();
            long socks = AddItem("Socks", "SO", lot => lot.SellingPriceText = "20", item => { item.IsLowStockAlert = true; item.MinQtyForLowStockAlertText = "8"; });
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100", item => { item.IsLowStockAlert = true; item.MinQtyForLowStockAlertText = "2"; });
            List<string> alerted = null;
            Navigation.On<StockAlertViewModel>(vm => alerted = vm.StockAlertList.Select(a => a.Item.ItemName).ToList());

            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { socks, shirt });
            Assert.Null(alerted);
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { socks });
            Assert.Equal(new[] { "Socks" }, alerted);

            // The next start alerts on loading the firm; the alert is turned off there.
            alerted = null;
            Restart();
            // The demo warning must be continued for Start to go on and load the firm.
            Navigation.On<DemoWarningViewModel>(vm => vm.ContinueEvaluationCommand.Execute(null));
            Navigation.On<StockAlertViewModel>(vm =>
            {
                alerted = vm.StockAlertList.Select(a => a.Item.ItemName).ToList();
                // An empty selection is refused; this is the error asserted below.
                vm.DisableCommand.Execute(new List<StockAlert>());
                vm.SelectedItem = vm.StockAlertList[0];
                vm.DisableCommand.Execute(new List<StockAlert>() { vm.SelectedItem });
            });
            Start();
            Assert.Equal(new[] { "Socks" }, alerted);
            // The whole error list is compared here, not only the part after a saved count.
            Assert.Equal(new[] { StringResource.Error_StockAlertList_NoStockAlertListSelected }, Navigation.Errors);

            Restart();
            Navigation.On<DemoWarningViewModel>(vm => vm.ContinueEvaluationCommand.Execute(null));
            Start();
            // Once disabled, the stock alert dialog is no longer opened on start.
            Assert.DoesNotContain("ShowStockAlertsDialog", Navigation.Shown);
        }

        /// <summary>
        /// Looks up items by the code from their barcode and expects the lot's prices and remaining
        /// stock, or a not-found message.
        /// </summary>
        [Fact]
        public void ItemLookUpTellsTheLotsPricesAndStockByItemCode()
        {
            Start();
            long shirt = AddItem("Shirt", "SH", lot => lot.SellingPriceText = "100");
            long belt = AddItem("Belt", "BE", lot => lot.SellingPriceText = "50");
            Sell(DateTime.Today, StringResource.DefaultStaffName, new[] { shirt, shirt, belt });

            List<string> texts = new List<string>();
            Navigation.On<SearchableObjectInformationViewModel>(vm =>
            {
                // The shirt's own code is looked up first, then an id that is expected to match no
                // item.
                foreach (string id in new[] { shirt.ToString(), "999" })
                {
                    vm.Id = id;
                    vm.ShowDetailsCommand.Execute(null);
                    texts.Add(vm.InformationText);
                }
            });
            Main.ShowSearchableObjectInformationOnItemCommand.Execute(null);

            Assert.Contains(StringResource.ItemName + " : Shirt", texts[0]);
            Assert.Contains(StringResource.PurchasePrice + " : 40.00", texts[0]);
            Assert.Contains(StringResource.SellingPrice + " : 100.00", texts[0]);
            // Ten bought less two sold leaves 8.
            Assert.Contains(StringResource.QuantityInStock + " : 8", texts[0]);
            Assert.Equal(StringResource.Error_SearchableObjectInformation_Item_Not_Found, texts[1]);
        }

        #region Helpers

        /// <summary>
        /// A day of the current financial year other than today.
        /// </summary>
        private DateTime OtherDay()
        {
            // Yesterday when it is still in the financial year, otherwise tomorrow. For example,
            // on the year's first day this gives the second day.
            DateTime today = DateTime.Today;
            return Main.CurrentFirm.CurrentFYInfo.Contains(today.AddDays(-1)) ? today.AddDays(-1) : today.AddDays(1);
        }

        /// <summary>
        /// A day of the current financial year in another month than today's.
        /// </summary>
        private DateTime OtherMonthDay()
        {
            DateTime start = Main.CurrentFirm.CurrentFYInfo.StartDate;
            // For example, if the year starts in April and today is in April, this gives today
            // plus one month, in May.
            return start.Month != DateTime.Today.Month ? start : DateTime.Today.AddMonths(1);
        }

        private static void SetDates(DayWiseSalesFilterViewModel filter, DateTime from, DateTime to)
        {
            filter.FromDayWiseSalesDateText = from.ToString("dd/MM/yyyy");
            filter.ToDayWiseSalesDateText = to.ToString("dd/MM/yyyy");
        }

        private static DataRow Row(DataTable table, string column, string value)
        {
            // Single also checks that exactly one row matches. The cast to string means the key
            // column must hold text.
            return table.Rows.Cast<DataRow>().Single(r => (string)r[column] == value);
        }

        /// <summary>
        /// Checks the row's figures, given as column and value pairs.
        /// </summary>
        private static void AssertRow(DataRow row, params object[] columnsAndValues)
        {
            // Arguments come in pairs: a column name, then its expected value.
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                // Equals on boxed values is exact and type-sensitive, so expected values must be
                // passed as doubles (250.0, not 250).
                Assert.True(Equals(columnsAndValues[i + 1], Convert.ToDouble(row[(string)columnsAndValues[i]])),
                    columnsAndValues[i] + ": expected " + columnsAndValues[i + 1] + ", was " + row[(string)columnsAndValues[i]]);
            }
        }

        private void AddTax(int code, string name, string rate)
        {
            // Both handlers fire when ShowTaxesCommand opens the tax list: the list opens a new
            // tax, and the tax dialog fills it and saves.
            Navigation.On<TaxListViewModel>(vm => vm.NewTaxCommand.Execute(null));
            Navigation.On<TaxViewModel>(vm =>
            {
                vm.TaxCodeText = code.ToString();
                vm.TaxName = name;
                vm.NameOnBill = name;
                vm.TaxRateText = rate;
                vm.SaveCommand.Execute(null);
            });
            Main.ShowTaxesCommand.Execute(null);
        }

        private void AddCategory(string name, string taxName, string parentName = null)
        {
            Navigation.On<CategoryListViewModel>(vm =>
            {
                // Only top-level categories are searched for the parent, so a sub-category can be
                // placed only under a top-level one.
                vm.SelectedCategory = parentName == null ? null : vm.FirstGeneration.Single(c => c.Category.CategoryName == parentName).Category;
                vm.NewCategoryCommand.Execute(null);
            });
            Navigation.On<CategoryViewModel>(vm =>
            {
                vm.CategoryName = name;
                // Only taxable categories carry a tax, which the tax report groups by.
                vm.IsTaxable = true;
                vm.SelectedTax = vm.TaxList.Single(t => t.TaxName == taxName);
                vm.SaveCommand.Execute(null);
            });
            Main.ShowCategoriesCommand.Execute(null);
        }

        private void ChooseCategory(ItemViewModel item, string name)
        {
            Navigation.On<CategoryChoiceViewModel>(vm =>
            {
                // The search covers the top-level categories and their direct children only.
                vm.SelectedCategory = vm.FirstGeneration.SelectMany(c => c.ChildrenCategoryViewModelForTreeView.Concat(new[] { c }))
                    .Select(c => c.Category).Single(c => c.CategoryName == name);
                vm.UseSelectedCommand.Execute(new List<Category>() { vm.SelectedCategory });
            });
            // This is run from within an item handler, before its save, so the chosen category is
            // saved with the item.
            item.ChooseCategoryCommand.Execute(null);
        }

        private void AddStaff(int code, string name, string rate)
        {
            Navigation.On<StaffListViewModel>(vm => vm.NewStaffCommand.Execute(null));
            Navigation.On<StaffViewModel>(vm =>
            {
                vm.StaffCodeText = code.ToString();
                vm.StaffName = name;
                vm.IncentiveRateText = rate;
                vm.SaveCommand.Execute(null);
            });
            Main.ShowStaffsCommand.Execute(null);
        }

        /// <summary>
        /// Makes an item with one lot of ten, bought at 40 unless the lot's fields say otherwise,
        /// and returns the item code printed on the lot's barcode.
        /// </summary>
        private long AddItem(string name, string shortCode, Action<LotViewModel> fillLot, Action<ItemViewModel> fillItem = null)
        {
            // These two handlers only register. They run when AddLot's ShowItemsCommand opens the
            // item list.
            Navigation.On<ItemListViewModel>(vm => vm.NewItemCommand.Execute(null));
            Navigation.On<ItemViewModel>(vm =>
            {
                vm.ItemName = name;
                vm.ShortCode = shortCode;
                // Set before fillItem runs, so a test's fillItem can override it.
                vm.IsIncentivable = true;
                if (fillItem != null)
                {
                    fillItem(vm);
                }
                vm.SaveCommand.Execute(null);
                // Opening the lots after the save brings up the lot list that AddLot's handler
                // plays.
                vm.ShowLotsCommand.Execute(null);
            });
            return AddLot(fillLot);
        }

        /// <summary>
        /// Adds a lot of ten, bought at 40 unless the lot's fields say otherwise, through the item
        /// list and item dialog as their handlers play them, and returns the item code printed on
        /// the lot's barcode.
        /// </summary>
        private long AddLot(Action<LotViewModel> fillLot)
        {
            long itemCode = 0;
            Navigation.On<LotListViewModel>(vm =>
            {
                // The lot dialog is saved while this command runs, so the list's last entry
                // afterwards is the new lot.
                vm.NewLotCommand.Execute(null);
                vm.SelectedItem = vm.LotList.Last();
                // Printing the new lot's barcode opens the barcode list, whose only entry holds
                // the item code returned below.
                vm.BarcodeCommand.Execute(new List<Lot>() { vm.SelectedItem });
            });
            Navigation.On<LotViewModel>(vm =>
            {
                // Defaults are set before fillLot runs, so a test can override the quantity or
                // price.
                vm.QuantityOrderedText = "10";
                vm.PurchasePriceText = "40";
                vm.SelectedVendor = vm.VendorList[0];
                fillLot(vm);
                vm.SaveCommand.Execute(null);
            });
            Navigation.On<BarcodeListViewModel>(vm => itemCode = vm.BarcodeList.Single().ItemCode);
            // Runs every handler registered for this chain, including AddItem's when it called
            // AddLot. itemCode stays 0 if the barcode list is never shown.
            Main.ShowItemsCommand.Execute(null);
            return itemCode;
        }

        /// <summary>
        /// Sells at the counter as the cashier does: the date and staff, each item code scanned
        /// (once per piece), then the bill is saved.
        /// </summary>
        private void Sell(DateTime date, string staffName, long[] itemCodes, Action<BillViewModel> fill = null)
        {
            // Starts an empty bill, so lines from the previous Sell do not carry over.
            Main.ResetBillCommand.Execute(null);
            BillViewModel bill = Main.CurrentBillViewModel;
            bill.BillDateText = date.ToString("dd/MM/yyyy");
            bill.SelectedStaff = bill.StaffList.Single(s => s.StaffName == staffName);
            foreach (long itemCode in itemCodes)
            {
                bill.EnteredItemCode = itemCode.ToString();
                // Each entry adds one piece, so a repeated code sells that many pieces.
                bill.OnItemCodeEntered();
            }
            if (fill != null)
            {
                // Bill changes such as a discount are applied after all lines are scanned.
                fill(bill);
            }
            Main.SaveBillCommand.Execute(null);
        }

        #endregion
    }
}
