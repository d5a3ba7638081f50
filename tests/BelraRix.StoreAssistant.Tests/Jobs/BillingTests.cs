/*
 * These tests drive the store's view models the way a user would, with no window shown: each
 * dialog is worked by a handler registered with Navigation.On for its view model type before the
 * Main command that leads to it is run. SetUpItems has to come first in every test: it calls
 * Start, then makes a 5 % tax, a taxable category, the items and a lot for each, and stores their
 * codes in _codes, _shirtCode and _soapCode. Items are then sold by entering codes at the counter
 * (Main.CurrentBillViewModel) and saving. The tests check the totals, stock, saved bills and
 * printed reports, and Navigation collects the errors, confirmations and report data sets that the
 * asserts read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Tests.Support;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Jobs
{
    public class BillingTests : StoreTest
    {
        // Shirt: 10 in stock at 249.50, in a taxable category at 5 %; Soap: 20 in stock at 35.20,
        // in the firm's default category, which is not taxable.
        private long _shirtCode;
        private long _soapCode;
        /// <summary>
        /// Item codes in the order the items were made: Shirt, Soap, then Pen 1 to Pen n when
        /// SetUpItems is asked for pens.
        /// </summary>
        private List<long> _codes = new List<long>();

        /// <summary>
        /// Read from Main each time it is used, not kept in a field.
        /// </summary>
        private BillViewModel Counter { get { return Main.CurrentBillViewModel; } }

        [Fact]
        public void SavingABillSellsTheItemsAndWorksOutTheTotals()
        {
            SetUpItems();

            // The same code twice gives one line of 2; the soap line is changed to 3 in the grid.
            Enter(_shirtCode);
            // Entering the same code a second time adds 1 to the existing shirt line; it does not
            // add a second line.
            Enter(_shirtCode);
            Enter(_soapCode);
            BillItemDetail soap = Counter.BillItemDetailList.Single(b => b.ItemVarietyDistributionDetailId == _soapCode);
            soap.QuantityText = "3";
            // A quantity typed in the grid only counts once OnItemQuantityUpdated is called for
            // that line.
            Counter.OnItemQuantityUpdated(soap);
            Counter.IsDiscounted = true;
            Counter.IsDiscountGross = true;
            Counter.GrossDiscountRateText = "10";
            Counter.IsExtraCharged = true;
            Counter.IsExtraChargeFlat = true;
            Counter.FlatExtraChargeAmountText = "12.30";

            // Gross 2 x 249.50 + 3 x 35.20 = 604.60; discount 10 % = 60.46; 604.60 - 60.46 + 12.30
            // = 556.44, rounded down to 556.40; tax 5 % of the shirts' 499.00 = 24.95.
            Assert.Equal("604.60", Counter.GrossTotalText);
            Assert.Equal("60.46", Counter.DiscountText);
            Assert.Equal("12.30", Counter.ExtraChargeText);
            // The net total is rounded down to a multiple of 0.10, so 556.44 becomes 556.40 and
            // the round-off is shown as -0.04.
            Assert.Equal("-0.04", Counter.RoundOffText);
            Assert.Equal("556.40", Counter.NetTotalText);
            Assert.Equal("499.00", Counter.TotalTaxableAmountText);
            Assert.Equal("24.95", Counter.TotalTaxText);

            Main.SaveBillCommand.Execute(null);

            Assert.Empty(Navigation.Errors);
            // After a save the counter moves on to the next bill number and starts empty, while
            // the saved bill keeps number 1.
            Assert.Equal(2, Counter.Bill.BillNumber);
            Assert.Empty(Counter.BillItemDetailList);
            // Stock goes down by the quantities sold: 10 - 2 = 8 shirts and 20 - 3 = 17 soaps.
            Assert.Equal(8, StockOf("Shirt"));
            Assert.Equal(17, StockOf("Soap"));
            Bill saved = ListBills(null).Single();
            Assert.Equal(1, saved.BillNumber);
            Assert.Equal(556.40, saved.NetTotal);
            Assert.Equal(60.46, saved.TotalDiscount);
            Assert.Equal(12.30, saved.TotalExtraCharge);
        }

        [Fact]
        public void SaveAndPrintFillsTheBillReportWithItsLinesAndTax()
        {
            SetUpItems();
            Enter(_shirtCode);
            Enter(_shirtCode);
            Enter(_soapCode);
            // The shirts' rate is edited in the grid, as the editable selling price option allows.
            BillItemDetail shirt = Counter.BillItemDetailList.Single(b => b.ItemVarietyDistributionDetailId == _shirtCode);
            shirt.SellingPriceText = "240";
            Counter.OnItemQuantityUpdated(shirt);

            // Print reports are not shown on screen; Navigation.Reports keeps each report's data
            // set under its report name.
            Main.SaveAndPrintBillCommand.Execute(null);

            Assert.Empty(Navigation.Errors);
            Assert.Equal(2, Counter.Bill.BillNumber);
            DataTable lines = Navigation.Reports["ShowBillItemDetailsReport"].Tables["BillItemDetails"];
            Assert.Equal(new object[] { _shirtCode, 2.0, 240.00, 480.00 }, Row(lines.Rows[0], "ItemCode", "Quantity", "Rate", "Amount"));
            Assert.Equal(new object[] { _soapCode, 1.0, 35.20, 35.20 }, Row(lines.Rows[1], "ItemCode", "Quantity", "Rate", "Amount"));
            DataTable taxes = Navigation.Reports["ShowBillItemDetailsReport"].Tables["TaxCalculations"];
            // There is only one tax row because soap is in the default category, which is not
            // taxable: 5 % of 480.00 = 24.00.
            Assert.Equal(new object[] { "ST", 480.00, 24.00 }, Row(taxes.Rows.Cast<DataRow>().Single(), "NameOnBill", "TaxableAmount", "TaxAmount"));
        }

        [Fact]
        public void BillOfElevenLinesIsPrintedOnTwoPages()
        {
            // Nine pens plus the shirt and soap make eleven lines, one for each code entered.
            SetUpItems(9);
            foreach (long code in _codes)
            {
                Enter(code);
            }

            // The test reads the data set stored under the report's name once printing is done,
            // and expects it to hold only the eleventh line, so the earlier lines fill the first
            // page.
            Main.SaveAndPrintBillCommand.Execute(null);

            // The last page holds the eleventh line alone, and no tax: the pens are not taxable.
            DataSet lastPage = Navigation.Reports["ShowBillItemDetailsReport"];
            DataRow line = lastPage.Tables["BillItemDetails"].Rows.Cast<DataRow>().Single();
            // _codes[10] is Pen 9, the eleventh item, at 10.00.
            Assert.Equal(new object[] { 11, _codes[10], 10.00 }, Row(line, "SerialNumber", "ItemCode", "Amount"));
            Assert.Empty(lastPage.Tables["TaxCalculations"].Rows);
        }

        [Fact]
        public void UnknownItemCodesAreRefusedAndABillWithoutItemsOrOutOfTheYearIsNotSaved()
        {
            SetUpItems();

            // A code 1000 past the soap's is a number, but no item has it, so the counter shows
            // "not found" rather than "invalid".
            Enter(_soapCode + 1000);
            Assert.Equal(StringResource.Notification_BillViewModel_ItemNotFound, Counter.NotificationText);
            // "12x" cannot be read as a number, which gives a different notification from an
            // unknown code.
            Counter.EnteredItemCode = "12x";
            Counter.OnItemCodeEntered();
            Assert.Equal(StringResource.Notification_BillViewModel_InvalidItemCode, Counter.NotificationText);
            Assert.Empty(Counter.BillItemDetailList);

            // Saving a bill with no lines is refused. This is the first error recorded.
            Main.SaveBillCommand.Execute(null);
            Enter(_soapCode);
            // A bill date one year after the start of the current financial year falls outside
            // that year, so the next save is refused with the second error.
            Counter.BillDateText = Main.CurrentFirm.CurrentFYInfo.StartDate.AddYears(1).ToStringInDDMMYYYYFormat();
            Main.SaveBillCommand.Execute(null);

            Assert.Equal(2, Navigation.Errors.Count);
            Assert.Contains(StringResource.Error_Bill_NoItemFound, Navigation.Errors[0]);
            Assert.Contains(StringResource.Error_Bill_BillDateOutOfCurrentFYInfo, Navigation.Errors[1]);
            // Neither save went through, so the counter keeps bill number 1, the soap stock is
            // untouched and no bill is listed.
            Assert.Equal(1, Counter.Bill.BillNumber);
            Assert.Equal(20, StockOf("Soap"));
            Assert.Empty(ListBills(null));
        }

        [Fact]
        public void ResetAndStoppingBillingClearTheCounterWithoutSaving()
        {
            SetUpItems();
            Enter(_shirtCode);
            Counter.CustomerName = "Asha";

            // Reset clears the lines, the customer and the totals, and saves nothing.
            Main.ResetBillCommand.Execute(null);

            Assert.Empty(Counter.BillItemDetailList);
            Assert.Equal("", Counter.CustomerName);
            Assert.Equal("0.00", Counter.NetTotalText);

            Enter(_soapCode);
            // Stopping billing also throws away the soap line that had been entered, without a
            // save; the shirt stock stays at 10.
            Main.StartStopBillingCommand.Execute(null);

            Assert.False(Main.IsBilling);
            Assert.Empty(Counter.BillItemDetailList);
            Assert.Equal(1, Counter.Bill.BillNumber);
            Assert.Equal(10, StockOf("Shirt"));
            Assert.Empty(ListBills(null));
        }

        [Fact]
        public void CancelledNewDialogsLeaveNothingBehindAndBillsKeepTheDefaultStaff()
        {
            SetUpItems();
            // OK on an empty dialog is refused, then each dialog is cancelled.
            Navigation.On<StaffViewModel>(vm => vm.SaveCommand.Execute(null));
            Navigation.On<VendorViewModel>(vm => vm.SaveCommand.Execute(null));
            Navigation.On<TaxViewModel>(vm => vm.SaveCommand.Execute(null));
            Navigation.On<CategoryViewModel>(vm => vm.SaveCommand.Execute(null));
            Navigation.On<LotViewModel>(vm => vm.SaveCommand.Execute(null));
            Navigation.On<FYInfoViewModel>(vm => vm.SaveCommand.Execute(null));
            // The list handlers open a new, empty dialog. Each Show command below goes through its
            // list to reach that dialog.
            Navigation.On<FYInfoListViewModel>(vm => vm.NewFYInfoCommand.Execute(null));
            Navigation.On<StaffListViewModel>(vm => vm.NewStaffCommand.Execute(null));
            Navigation.On<VendorListViewModel>(vm => vm.NewVendorCommand.Execute(null));
            Navigation.On<TaxListViewModel>(vm => vm.NewTaxCommand.Execute(null));
            Navigation.On<CategoryListViewModel>(vm => vm.NewCategoryCommand.Execute(null));
            Navigation.On<LotListViewModel>(vm => vm.NewLotCommand.Execute(null));
            // Lots have no Main command of their own; the lot dialog is reached through the item
            // list, then editing the first item, then that item's lots.
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            Navigation.On<ItemListViewModel>(vm =>
            {
                vm.SelectedItem = vm.ItemList[0];
                vm.EditItemCommand.Execute(new List<Item>() { vm.SelectedItem });
            });
            Main.ShowStaffsCommand.Execute(null);
            Main.ShowVendorsCommand.Execute(null);
            Main.ShowTaxesCommand.Execute(null);
            Main.ShowCategoriesCommand.Execute(null);
            Main.ShowItemsCommand.Execute(null);
            Main.ShowFYInfosCommand.Execute(null);
            Assert.Equal(6, Navigation.Errors.Count);
            Navigation.Errors.Clear();

            // The counter picks the default staff again for the bill after the first.
            Sell(DateTime.Today, null, _soapCode);
            // The second bill is the one that checks the counter has gone back to the default
            // staff after the first bill was saved.
            Sell(DateTime.Today, null, _soapCode);

            Firm firm = Main.CurrentFirm;
            // An id of 0 in any of the firm's lists would be a new record left behind by a refused
            // or cancelled dialog; none may be there.
            Assert.DoesNotContain(0L, firm.Staffs.Select(s => s.StaffId).Concat(firm.Vendors.Select(v => v.VendorId))
                .Concat(firm.Taxes.Select(t => t.TaxId)).Concat(firm.Categories.Select(c => c.CategoryId))
                .Concat(firm.CurrentFYInfo.Lots.Select(l => l.LotId)).Concat(firm.FYInfos.Select(f => f.FYInfoId)));
            Assert.All(ListBills(null), b => Assert.Equal(StringResource.DefaultStaffName, b.Staff.StaffName));
        }

        [Fact]
        public void BillListFiltersByDateNumberStaffAndItem()
        {
            SetUpItems();
            // Ravi is added before any bill is sold, so Sell can choose him at the counter.
            AddStaff("Ravi");
            DateTime start = Main.CurrentFirm.CurrentFYInfo.StartDate;
            // Bill 1 is dated the first day of the year. Bills 2 (sold by Ravi) and 3 are dated
            // the next day, and bill 3 has both items.
            Sell(start, null, _shirtCode);
            Sell(start.AddDays(1), "Ravi", _soapCode);
            Sell(start.AddDays(1), null, _shirtCode, _soapCode);

            List<long[]> found = new List<long[]>();
            List<string> errors = null;
            ListBills(vm =>
            {
                BillFilterViewModel filter = vm.BillFilterViewModel;
                found.Add(Numbers(vm));
                filter.FromBillDateText = start.ToStringInDDMMYYYYFormat();
                filter.ToBillDateText = start.ToStringInDDMMYYYYFormat();
                filter.CreateCommand.Execute(null);
                found.Add(Numbers(vm));

                // The date range now covers both days, so only the number filter narrows the list.
                filter.ToBillDateText = start.AddDays(1).ToStringInDDMMYYYYFormat();
                filter.IsBillNumberRangeSpecified = true;
                // "two" is not a number. The filter records the error and is not applied; the
                // range "2" to "3" is then run again.
                filter.FromBillNumberText = "two";
                filter.ToBillNumberText = "3";
                filter.CreateCommand.Execute(null);
                errors = Navigation.Errors.ToList();
                filter.FromBillNumberText = "2";
                filter.CreateCommand.Execute(null);
                found.Add(Numbers(vm));

                filter.IsBillNumberRangeSpecified = false;
                // Choosing Ravi leaves only bill 2, the one sold under his name.
                filter.SelectedStaff = filter.StaffList.Single(f => f.StaffName == "Ravi");
                filter.CreateCommand.Execute(null);
                found.Add(Numbers(vm));

                // The first staff entry brings back the bills of every staff, so only the item
                // filter decides the next list: the shirt is on bills 1 and 3.
                filter.SelectedStaff = filter.StaffList[0];
                filter.SelectedItem = filter.ItemList.Single(i => i.ItemName == "Shirt");
                filter.CreateCommand.Execute(null);
                found.Add(Numbers(vm));

                // In code mode the item is found by the code typed in rather than by the chosen
                // item; the soap is on bills 2 and 3.
                filter.IsItemSearchModeWithCode = true;
                filter.EnteredItemCode = _soapCode.ToString();
                filter.CreateCommand.Execute(null);
                found.Add(Numbers(vm));
            });

            // The list opens on the date of the last bill.
            Assert.Equal(new long[] { 2, 3 }, found[0]);
            Assert.Equal(new long[] { 1 }, found[1]);
            Assert.Contains(StringResource.Error_BillFilter_InvalidFromBillNumber, errors.Single());
            Assert.Equal(new long[] { 2, 3 }, found[2]);
            Assert.Equal(new long[] { 2 }, found[3]);
            Assert.Equal(new long[] { 1, 3 }, found[4]);
            Assert.Equal(new long[] { 2, 3 }, found[5]);
        }

        [Fact]
        public void BillOpenedFromTheListShowsItsLinesAndIsEditedThere()
        {
            SetUpItems();
            Sell(DateTime.Today, null, _shirtCode, _soapCode);
            Sell(DateTime.Today, null, _soapCode);
            List<string> shown = null;
            string netTotal = null;
            List<string> errors = null;
            Navigation.On<BillViewModel>(vm =>
            {
                shown = vm.BillItemDetailList.Select(b => b.Description + " " + b.QuantityText).ToList();
                netTotal = vm.NetTotalText;
                BillItemDetail shirt = vm.BillItemDetailList.Single(b => b.ItemVarietyDistributionDetailId == _shirtCode);
                BillItemDetail soap = vm.BillItemDetailList.Single(b => b.ItemVarietyDistributionDetailId == _soapCode);
                // A quantity of 0 is refused when the bill is saved, and the bill stays open for
                // editing.
                soap.QuantityText = "0";
                vm.OnItemQuantityUpdated(soap);
                vm.SaveCommand.Execute(null);
                errors = Navigation.Errors.ToList();

                soap.QuantityText = "4";
                vm.OnItemQuantityUpdated(soap);
                vm.SelectedBillItemDetail = shirt;
                // The shirt line is removed, so its stock goes back to 10 when the edited bill is
                // saved.
                vm.RemoveItemCommand.Execute(new List<BillItemDetail>() { shirt });
                vm.IsDiscounted = true;
                vm.FlatDiscountAmountText = "10";
                vm.SaveCommand.Execute(null);
            });

            List<Bill> bills = ListBills(vm =>
            {
                // BillList[0] is bill 1, the shirt and soap bill.
                vm.SelectedItem = vm.BillList[0];
                vm.EditBillCommand.Execute(new List<Bill>() { vm.SelectedItem });
            });

            // 249.50 + 35.20 = 284.70
            Assert.Equal(new[] { "Shirt 1.00", "Soap 1.00" }, shown);
            Assert.Equal("284.70", netTotal);
            Assert.Contains(StringResource.Error_BillItemDetail_InvalidQuantity, errors.Single());
            // Only the refused quantity counts as an error, so the second save of the edited bill
            // went through.
            Assert.Single(Navigation.Errors);
            // 4 x 35.20 - 10 = 130.80
            Assert.Equal(new[] { "1 130.8", "2 35.2" }, bills.Select(b => b.BillNumber + " " + b.NetTotal));
            Assert.Equal(10, StockOf("Shirt"));
            // Soap 20, less 4 on the edited bill 1 and 1 on bill 2, leaves 15.
            Assert.Equal(15, StockOf("Soap"));
        }

        [Fact]
        public void DeletingBillsFromTheListPutsTheirItemsBackInStock()
        {
            SetUpItems();
            Sell(DateTime.Today, null, _shirtCode, _soapCode);
            Sell(DateTime.Today, null, _shirtCode);
            Sell(DateTime.Today, null, _soapCode);

            List<Bill> left = ListBills(vm =>
            {
                // Bills 1 and 2 are deleted together; one confirmation covers both.
                List<Bill> selected = new List<Bill>() { vm.BillList[0], vm.BillList[1] };
                vm.SelectedItem = selected[0];
                vm.DeleteBillCommand.Execute(selected);
            });

            Assert.Equal(StringResource.Confirm_Bill_Delete, Navigation.Confirmations.Single());
            Assert.Equal(new long[] { 3 }, left.Select(b => b.BillNumber));
            Assert.Equal(10, StockOf("Shirt"));
            // Both shirts come back (10). Only bill 1's soap comes back; bill 3's stays sold,
            // which leaves 19.
            Assert.Equal(19, StockOf("Soap"));
            Assert.Equal(new long[] { 3 }, ListBills(null).Select(b => b.BillNumber));
        }

        [Fact]
        public void PrintingTheBillListGivesOneRowPerBill()
        {
            SetUpItems();
            Sell(DateTime.Today, null, _shirtCode, _soapCode);
            Sell(DateTime.Today, null, _soapCode);

            double total = 0;
            ListBills(vm =>
            {
                vm.PrintCommand.Execute(null);
                total = vm.TotalNetTotal;
            });

            DataTable bills = Navigation.Reports["ShowBillListReport"].Tables["Bills"];
            // In this report the bill number is text, while the amount is a double.
            Assert.Equal(new object[] { "1", 284.70 }, Row(bills.Rows[0], "BillNumber", "Amount"));
            Assert.Equal(new object[] { "2", 35.20 }, Row(bills.Rows[1], "BillNumber", "Amount"));
            // TotalNetTotal is the sum of the listed bills: 284.70 + 35.20 = 319.90.
            Assert.Equal(319.90, total);
        }

        /// <summary>
        /// Gives the row's values for the named columns, in order. The expected arrays must use
        /// each column's own type (long codes, double amounts), because boxed values of different
        /// types are not equal.
        /// </summary>
        private static object[] Row(DataRow row, params string[] columns)
        {
            return columns.Select(c => row[c]).ToArray();
        }

        private static long[] Numbers(BillListViewModel vm)
        {
            return vm.BillList.Select(b => b.BillNumber).ToArray();
        }

        /// <summary>
        /// Sells one of each code at the counter on the given date, by the given staff (the
        /// default staff when null), and saves the bill.
        /// </summary>
        private void Sell(DateTime date, string staffName, params long[] codes)
        {
            // The date is set before any code is entered, and the staff is left alone when none is
            // named.
            Counter.BillDateText = date.ToStringInDDMMYYYYFormat();
            if (staffName != null)
            {
                Counter.SelectedStaff = Counter.StaffList.Single(s => s.StaffName == staffName);
            }
            foreach (long code in codes)
            {
                Enter(code);
            }
            Main.SaveBillCommand.Execute(null);
            // Every bill sold through this helper must save without an error.
            Assert.Empty(Navigation.Errors);
        }

        /// <summary>
        /// Adds a staff through the staff list's new-staff dialog with staff code 7, then resets
        /// the counter before any bill is sold.
        /// </summary>
        private void AddStaff(string name)
        {
            Navigation.On<StaffListViewModel>(vm => vm.NewStaffCommand.Execute(null));
            Navigation.On<StaffViewModel>(vm =>
            {
                vm.StaffCodeText = "7";
                vm.StaffName = name;
                vm.SaveCommand.Execute(null);
            });
            Main.ShowStaffsCommand.Execute(null);
            Main.ResetBillCommand.Execute(null);
        }

        /// <summary>
        /// Types the code and runs the same handler as pressing Enter at the counter.
        /// </summary>
        private void Enter(long code)
        {
            Counter.EnteredItemCode = code.ToString();
            Counter.OnItemCodeEntered();
        }

        /// <summary>
        /// Opens the bill list with today's bills and lets the handler work on it; returns the
        /// bills listed at the end.
        /// </summary>
        private List<Bill> ListBills(Action<BillListViewModel> handler)
        {
            // Stays null if the bill list dialog never opens. When it does, it holds the list as
            // it stands after the handler has run.
            List<Bill> bills = null;
            Navigation.On<BillListViewModel>(vm =>
            {
                if (handler != null)
                {
                    handler(vm);
                }
                bills = vm.BillList.ToList();
            });
            Main.ShowBillsCommand.Execute(null);
            return bills;
        }

        /// <summary>
        /// Reads QuantityInStock from the item list, opened fresh each time so that it shows the
        /// stock after the last save.
        /// </summary>
        private double StockOf(string itemName)
        {
            double stock = 0;
            Navigation.On<ItemListViewModel>(vm => stock = vm.ItemList.Single(i => i.ItemName == itemName).QuantityInStock);
            Main.ShowItemsCommand.Execute(null);
            return stock;
        }

        /// <summary>
        /// Makes the two items as a user does: a 5 % tax, a taxable category "Garments" with it,
        /// the items, and a lot of each; the item codes are the lots' default variety rows. Pens
        /// at 10.00 are added after them when asked for.
        /// </summary>
        private void SetUpItems(int pens = 0)
        {
            // Start comes first, and errors recorded during it are cleared, so the final
            // Assert.Empty only sees errors from making the items.
            Start();
            Navigation.Errors.Clear();
            Navigation.On<TaxListViewModel>(vm => vm.NewTaxCommand.Execute(null));
            Navigation.On<TaxViewModel>(vm =>
            {
                vm.TaxName = "Sales Tax";
                vm.NameOnBill = "ST";
                vm.TaxCodeText = "5";
                vm.TaxRateText = "5";
                vm.SaveCommand.Execute(null);
            });
            Main.ShowTaxesCommand.Execute(null);

            Navigation.On<CategoryListViewModel>(vm => vm.NewCategoryCommand.Execute(null));
            Navigation.On<CategoryViewModel>(vm =>
            {
                vm.CategoryName = "Garments";
                // Only Garments is taxable. Items that keep the default category are sold without
                // tax.
                vm.IsTaxable = true;
                vm.SelectedTax = vm.TaxList.Single(t => t.TaxName == "Sales Tax");
                vm.SaveCommand.Execute(null);
            });
            Main.ShowCategoriesCommand.Execute(null);

            List<string> names = new List<string>() { "Shirt", "Soap" };
            List<string> prices = new List<string>() { "249.50", "35.20" };
            List<string> quantities = new List<string>() { "10", "20" };
            for (int i = 1; i <= pens; i++)
            {
                names.Add("Pen " + i);
                prices.Add("10");
                quantities.Add("5");
            }
            // The item, category and lot handlers below all read this one index, which the item
            // list handler's loop moves along, so each dialog works on the item being made at that
            // moment.
            int current = 0;
            Navigation.On<ItemListViewModel>(vm =>
            {
                for (current = 0; current < names.Count; current++)
                {
                    // A new item is saved by the ItemViewModel handler. After that, the same item
                    // is opened for editing so its lots can be added.
                    vm.NewItemCommand.Execute(null);
                    Item item = vm.ItemList.Single(i => i.ItemName == names[current]);
                    vm.SelectedItem = item;
                    vm.EditItemCommand.Execute(new List<Item>() { item });
                }
            });
            Navigation.On<CategoryChoiceViewModel>(vm =>
            {
                vm.SelectedCategory = vm.FirstGeneration.Single(c => c.Category.CategoryName == "Garments").Category;
                vm.UseSelectedCommand.Execute(new List<Category>() { vm.SelectedCategory });
            });
            Navigation.On<ItemViewModel>(vm =>
            {
                if (vm.IsNewItem)
                {
                    vm.ItemName = names[current];
                    // Short codes are the first two letters plus the index, such as "SH0" and
                    // "SO1", which keeps them apart for the pens, whose names all start "Pe".
                    vm.ShortCode = names[current].Substring(0, 2).ToUpper() + current;
                    vm.DefaultQuantityText = "1";
                    // Only the shirt, index 0, is put in Garments; every other item keeps the
                    // default category.
                    if (current == 0)
                    {
                        vm.ChooseCategoryCommand.Execute(null);
                    }
                    vm.SaveCommand.Execute(null);
                }
                else
                {
                    // An existing item is being edited, which leads on to its lot list and from
                    // there to the new lot dialog.
                    vm.ShowLotsCommand.Execute(null);
                }
            });
            Navigation.On<LotListViewModel>(vm => vm.NewLotCommand.Execute(null));
            Navigation.On<LotViewModel>(vm =>
            {
                vm.SelectedVendor = vm.VendorList[0];
                vm.QuantityOrderedText = quantities[current];
                vm.PurchasePriceText = "20";
                vm.SellingPriceText = prices[current];
                // The typed quantity is handled before the save, as a user's entry would be.
                vm.HandleQuaniityEnteredEvent();
                vm.SaveCommand.Execute(null);
            });
            Main.ShowItemsCommand.Execute(null);

            // A second pass over the item list reads the codes once the lots and their variety
            // rows exist.
            Navigation.On<ItemListViewModel>(vm =>
            {
                _codes = names.Select(n => Code(vm.ItemList.Single(i => i.ItemName == n))).ToList();
            });
            Main.ShowItemsCommand.Execute(null);
            _shirtCode = _codes[0];
            _soapCode = _codes[1];
            Assert.Empty(Navigation.Errors);
        }

        /// <summary>
        /// An item's code is the id of the one variety row of its one lot. Single throws if an item
        /// has more or fewer.
        /// </summary>
        private static long Code(Item item)
        {
            return item.Lots.Single().ItemVarietyDistributionDetails.Single().ItemVarietyDistributionDetailId;
        }
    }
}
