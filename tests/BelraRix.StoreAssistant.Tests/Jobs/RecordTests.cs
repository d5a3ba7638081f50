/*
 * Runs the main window's record jobs through the Navigation helper. Each test registers handlers
 * with Navigation.On for the view models it expects to open, then runs the main window command
 * that opens them, so the handler code runs inside that window. Results are read back from what
 * Navigation collects (errors, confirmations, informations and printed report tables) or by
 * reopening a list with a handler that copies its contents out. The private helpers each fill and
 * save one form. Start must run first; the firm it loads, Corner Store, already holds a default
 * staff, vendor and tax that the staff, vendor and tax lists leave out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Tests.Support;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Jobs
{
    /// <summary>
    /// The record jobs of the main window: firms, financial years, staff with their incentive
    /// rates, vendors and taxes.
    /// </summary>
    public class RecordTests : StoreTest
    {
        /// <summary>
        /// The two failing saves come first: an empty name, then an empty hidden BSI on Lane Shop.
        /// Each gives one CannotSave error, in that order, while AddFirm's other fields stay valid.
        /// Main Road Store and Hill Shop then save, Hill Shop is renamed and Main Road Store is
        /// deleted, leaving Corner Store and Hill Top Shop.
        /// </summary>
        [Fact]
        public void FirmsAreAddedEditedDeletedAndChangedTo()
        {
            Start();
            // Cleared so that the asserted error list holds only what this test causes.
            Navigation.Errors.Clear();
            List<string> names = null;
            // Kept from before the deletion so that a later change of firm can be tried with an id
            // that no longer exists.
            long mainRoadId = 0;
            Navigation.On<FirmListViewModel>(list =>
            {
                AddFirm(list, "");
                AddFirm(list, "Lane Shop", "");
                AddFirm(list, "Main Road Store");
                AddFirm(list, "Hill Shop");
                Firm hill = list.FirmList.Single(f => f.FirmName == "Hill Shop");
                list.SelectedFirm = hill;
                // Registered ahead of the edit command so that this runs on the form the edit
                // opens; only the name changes, and the other fields keep Hill Shop's values.
                Navigation.On<FirmViewModel>(vm => { vm.FirmName = "Hill Top Shop"; vm.SaveCommand.Execute(null); });
                list.EditFirmCommand.Execute(new List<Firm> { hill });
                Firm mainRoad = list.FirmList.Single(f => f.FirmName == "Main Road Store");
                mainRoadId = mainRoad.FirmId;
                list.SelectedFirm = mainRoad;
                list.DeleteFirmCommand.Execute(new List<Firm> { mainRoad });
                // Sorted so that the assertion does not depend on the list's own order.
                names = list.FirmList.Select(f => f.FirmName).OrderBy(n => n).ToList();
            });

            // Opening the firm list is what runs the handler above; nothing inside it has happened
            // before this line.
            Main.ManageFirmCommand.Execute(null);
            Assert.Equal(new[] { "Corner Store", "Hill Top Shop" }, names);
            // Only the two failed saves raise errors; the rename and the deletion add none.
            Assert.Equal(new[] { StringResource.Error_FirmViewModel_CannotSave + " " + StringResource.Error_Firm_FirmName_Empty,
                StringResource.Error_FirmViewModel_CannotSave + " " + StringResource.Error_Firm_BSI_HiddenEmpty }, Navigation.Errors);

            // The id is looked up by name because only Main Road Store's id was kept.
            long hillId = Main.GetAllFirmIds().Single(id => Main.GetFirmName(id) == "Hill Top Shop");
            Main.ChangeFirmCommand.Execute(hillId);

            Assert.Equal("Hill Top Shop", Main.CurrentFirm.FirmName);
            Assert.NotNull(Main.CurrentFirm.CurrentFYInfo);
            // A firm made through the list comes with a financial year and one staff, vendor and
            // tax each, the staff being the default one.
            Assert.Equal(new[] { StringResource.DefaultStaffName }, Main.CurrentFirm.Staffs.Select(s => s.StaffName));
            Assert.Single(Main.CurrentFirm.Vendors);
            Assert.Single(Main.CurrentFirm.Taxes);

            // A firm that is gone can not be changed to.
            Main.ChangeFirmCommand.Execute(mainRoadId);
            // Last is read because the two save errors from above are still in the list.
            Assert.Equal(StringResource.Error_Firm_Loading_Failed, Navigation.Errors.Last());
            Assert.Equal("Hill Top Shop", Main.CurrentFirm.FirmName);
        }

        /// <summary>
        /// The staff and their rates are made in the starting year before the next year exists, so
        /// the new year can only get those rates by copying them when it is created.
        /// </summary>
        [Fact]
        public void NewFinancialYearCopiesEachStaffsRateFromThePreviousYear()
        {
            Start();
            int year = Main.CurrentFirm.CurrentFYInfo.FYStartYear;
            Navigation.On<StaffListViewModel>(list =>
            {
                AddStaff(list, "1", "Ravi", "2.5");
                AddStaff(list, "2", "Meena", "3");
            });
            Main.ShowStaffsCommand.Execute(null);
            // Cleared here so that only the financial year errors are asserted below.
            Navigation.Errors.Clear();

            Navigation.On<FYInfoListViewModel>(list =>
            {
                AddYear(list, (year + 1).ToString());
                // The starting year already exists, so this save is the one refused; the year
                // after it saves without error.
                AddYear(list, year.ToString());
            });
            Main.ShowFYInfosCommand.Execute(null);
            Assert.Equal(new[] { StringResource.Error_FYInfo_FYAlreadyExists }, Navigation.Errors);

            LoadYear(year + 1);
            Assert.Equal(year + 1, Main.CurrentFirm.CurrentFYInfo.FYStartYear);
            // Ravi 2.5 and Meena 3 in the new year are the rates of the year it was made from.
            Assert.Equal(new[] { "Ravi 2.5", "Meena 3" }, StaffReport());
        }

        /// <summary>
        /// The next year is made before any staff exist, so nothing is copied into it, and the
        /// rates below are kept per year.
        /// </summary>
        [Fact]
        public void StaffAreAddedWithTheirRatesEditedAndDeleted()
        {
            Start();
            int year = Main.CurrentFirm.CurrentFYInfo.FYStartYear;
            Navigation.On<FYInfoListViewModel>(list => AddYear(list, (year + 1).ToString()));
            Main.ShowFYInfosCommand.Execute(null);
            Navigation.Errors.Clear();

            Navigation.On<StaffListViewModel>(list =>
            {
                AddStaff(list, "1", "Ravi", "2.5");
                AddStaff(list, "2", "Meena", "3");
                AddStaff(list, "3", "Arun", "1");
                // Code 1 is already Ravi's, so Kiran is refused with a bare duplicate-code error,
                // not the CannotSave form used for the empty name below.
                AddStaff(list, "1", "Kiran", "1");
                // A free code with an empty name fails on the name alone.
                AddStaff(list, "4", "", "1");
                Staff ravi = list.StaffList.Single(s => s.StaffName == "Ravi");
                list.SelectedItem = ravi;
                // Changes Ravi's phone, and his rate from 2.5 to 4.
                Navigation.On<StaffViewModel>(vm => { vm.StaffPhone = "9876543210"; vm.IncentiveRateText = "4"; vm.SaveCommand.Execute(null); });
                list.EditStaffCommand.Execute(new List<Staff> { ravi });
                Staff arun = list.StaffList.Single(s => s.StaffName == "Arun");
                list.SelectedItem = arun;
                list.DeleteStaffCommand.Execute(new List<Staff> { arun });
            });
            Main.ShowStaffsCommand.Execute(null);

            Assert.Equal(new[]
            {
                StringResource.Error_Staff_StaffCode_AlreadyExists,
                StringResource.Error_StaffViewModel_CannotSave + " " + StringResource.Error_Staff_StaffName_Empty
            }, Navigation.Errors);
            Assert.Equal(new[] { "Ravi 4", "Meena 3" }, StaffReport());
            // Row zero is Ravi's because the report lists Ravi before Meena; the phone saved on
            // edit comes through to the printed table.
            Assert.Equal("9876543210", Navigation.Reports["ShowStaffListReport"].Tables["Staffs"].Rows[0]["Phone"]);

            // In the other year the staff have the rate the list gave them: none yet.
            LoadYear(year + 1);
            // The edit of Ravi's rate to 4 was made in the starting year only, so here both show
            // 0.
            Assert.Equal(new[] { "Ravi 0", "Meena 0" }, StaffReport());
        }

        [Fact]
        public void VendorsAreAddedEditedDeletedOnTheSecondYesAndPrinted()
        {
            Start();
            Navigation.Errors.Clear();
            Navigation.On<VendorListViewModel>(list =>
            {
                AddVendor(list, "Sun Traders", "SUN");
                AddVendor(list, "Moon Agencies", "MOON");
                AddVendor(list, "Star Textiles", "STAR");
                // A different short name does not let a second Sun Traders in; it is refused for
                // its name.
                AddVendor(list, "Sun Traders", "SUN2");
                Vendor moon = list.VendorList.Single(v => v.VendorName == "Moon Agencies");
                list.SelectedItem = moon;
                Navigation.On<VendorViewModel>(vm => { vm.VendorAddress = "12 Lake Road"; vm.VendorPhone = "0441234567"; vm.SaveCommand.Execute(null); });
                list.EditVendorCommand.Execute(new List<Vendor> { moon });

                Vendor star = list.VendorList.Single(v => v.VendorName == "Star Textiles");
                list.SelectedItem = star;
                // Answers are queued in the order the prompts come: Yes to the delete
                // confirmation, then No to the one about its implications, so Star Textiles is
                // kept.
                Navigation.Answers.Enqueue(CustomMessageBoxHelper.MessageBoxResult.Yes);
                Navigation.Answers.Enqueue(CustomMessageBoxHelper.MessageBoxResult.No);
                list.DeleteVendorCommand.Execute(new List<Vendor> { star });
                Vendor sun = list.VendorList.Single(v => v.VendorName == "Sun Traders");
                list.SelectedItem = sun;
                // No answers are queued for Sun Traders, yet both prompts are still recorded and
                // the vendor is gone from the report, so this deletion goes ahead.
                list.DeleteVendorCommand.Execute(new List<Vendor> { sun });
                // Printing after both deletions puts the remaining vendors into the report read
                // below.
                list.PrintCommand.Execute(null);
            });
            Main.ShowVendorsCommand.Execute(null);

            Assert.Equal(new[] { StringResource.Error_Vendor_VendorName_AlreadyExists }, Navigation.Errors);
            Assert.Equal(new[]
            {
                StringResource.Confirm_Vendor_Delete, StringResource.Confirm_Vendor_Delete_WithImplications_Heading,
                StringResource.Confirm_Vendor_Delete, StringResource.Confirm_Vendor_Delete_WithImplications_Heading
            }, Navigation.Confirmations);
            // Star Textiles was saved without an address or phone, so those columns print empty;
            // the default vendor is not among the rows.
            Assert.Equal(new[] { "Moon Agencies|12 Lake Road|0441234567", "Star Textiles||" },
                Rows("ShowVendorListReport", "Vendors", r => r["VendorName"] + "|" + r["Address"] + "|" + r["Phone"]));
        }

        [Fact]
        public void TaxesAreAddedEditedAndDeletedUpToFourAFirm()
        {
            Start();
            Navigation.Errors.Clear();
            List<string> taxes = null;
            bool canAddMore = true;
            Navigation.On<TaxListViewModel>(list =>
            {
                AddTax(list, "1", "Sales Tax", "5");
                AddTax(list, "10", "Road Tax", "3");
                AddTax(list, "2", "Luxury Tax", "12");
                // Code 2 is already Luxury Tax's, so Service Tax is refused.
                AddTax(list, "2", "Service Tax", "8");
                AddTax(list, "3", "Entry Tax", "2");
                // Read once Sales, Luxury and Entry Tax are saved. With the default tax, the firm
                // then has four, and the new-tax command can no longer run.
                canAddMore = list.NewTaxCommand.CanExecute(null);
                Tax luxury = list.TaxList.Single(t => t.TaxName == "Luxury Tax");
                list.SelectedItem = luxury;
                Navigation.On<TaxViewModel>(vm => { vm.TaxRateText = "14"; vm.SaveCommand.Execute(null); });
                list.EditTaxCommand.Execute(new List<Tax> { luxury });
                Tax entry = list.TaxList.Single(t => t.TaxName == "Entry Tax");
                list.SelectedItem = entry;
                list.DeleteTaxCommand.Execute(new List<Tax> { entry });
            });
            Main.ShowTaxesCommand.Execute(null);

            // A second showing of the list reads the taxes after the edit and the deletion have
            // gone through.
            Navigation.On<TaxListViewModel>(list => taxes = list.TaxList.Select(t => t.TaxCode + " " + t.TaxName + " " + t.TaxRate).ToList());
            Main.ShowTaxesCommand.Execute(null);
            // Contains, not Equal, because the formatted range message for code 10 against the
            // maximum of 9 only needs to be part of the first error.
            Assert.Contains(string.Format(StringResource.Error_Validation_ValueAboveMaximum, StringResource.TaxCode, 9), Navigation.Errors[0]);
            Assert.Equal(StringResource.Error_Tax_TaxCode_AlreadyExists, Navigation.Errors[1]);
            Assert.False(canAddMore);
            // The edited rate shows as 14 and Entry Tax is gone; the default tax is not in the
            // list.
            Assert.Equal(new[] { "1 Sales Tax 5", "2 Luxury Tax 14" }, taxes);
        }

        /// <summary>
        /// The category is made taxable under Sales Tax so that deleting that tax has something to
        /// move.
        /// </summary>
        [Fact]
        public void DeletingATaxMovesItsCategoriesToTheDefaultTax()
        {
            Start();
            Navigation.Errors.Clear();
            Navigation.On<TaxListViewModel>(list => AddTax(list, "1", "Sales Tax", "5"));
            Main.ShowTaxesCommand.Execute(null);
            Navigation.On<CategoryListViewModel>(list => list.NewCategoryCommand.Execute(null));
            // Both handlers are registered before the category list opens; the list's new-category
            // command opens the form this second handler fills.
            Navigation.On<CategoryViewModel>(vm =>
            {
                vm.CategoryName = "Garments";
                vm.IsTaxable = true;
                vm.SelectedTax = vm.TaxList.Single(t => t.TaxName == "Sales Tax");
                vm.SaveCommand.Execute(null);
            });
            Main.ShowCategoriesCommand.Execute(null);

            Navigation.On<TaxListViewModel>(list =>
            {
                // Single holds because the tax list leaves out the default tax, so Sales Tax is
                // its only entry.
                list.SelectedItem = list.TaxList.Single();
                list.DeleteTaxCommand.Execute(new List<Tax> { list.SelectedItem });
            });
            Main.ShowTaxesCommand.Execute(null);

            Category garments = null;
            // Garments is a top-level category, so it is found among the first generation.
            Navigation.On<CategoryListViewModel>(list => garments = list.FirstGeneration.Single(c => c.Category.CategoryName == "Garments").Category);
            Main.ShowCategoriesCommand.Execute(null);
            Assert.Empty(Navigation.Errors);
            Assert.False(garments.IsTaxable);
            // After the deletion the category is no longer taxable and points at the default tax.
            Assert.Equal(StringResource.DefaultTaxName, garments.Tax.TaxName);
        }

        /// <summary>
        /// A pair of categories and an item with a lot are added first, so the firm being deleted
        /// holds dependent records.
        /// </summary>
        [Fact]
        public void DeletingTheLoadedFirmEndsTheProgramWithAWarning()
        {
            Start();
            AddCategory("Garments");
            AddCategory("Kids", "Garments");
            AddItemWithALotFrom(StringResource.DefaultVendorName, "Kids");
            int firmsLeft = -1;
            Navigation.On<FirmListViewModel>(list =>
            {
                // Corner Store is the only firm, and it is also the loaded one.
                list.SelectedFirm = list.FirmList.Single();
                list.DeleteFirmCommand.Execute(new List<Firm> { list.SelectedFirm });
                firmsLeft = list.FirmList.Count;
            });

            Main.ManageFirmCommand.Execute(null);

            Assert.Equal(0, firmsLeft);
            Assert.Empty(Main.GetAllFirmIds());
            // The shutdown warning is the only information shown.
            Assert.Equal(new[] { StringResource.ShutdownWarningOnDeletionOfDefaultFirm }, Navigation.Informations);
        }

        [Fact]
        public void DeletingAVendorOrAStaffMovesTheirLotsAndBillsToTheDefaultOnes()
        {
            Start();
            Navigation.Errors.Clear();
            Navigation.On<VendorListViewModel>(list => AddVendor(list, "Sun Traders", "SUN"));
            Main.ShowVendorsCommand.Execute(null);
            Navigation.On<StaffListViewModel>(list => AddStaff(list, "1", "Ravi", "2"));
            Main.ShowStaffsCommand.Execute(null);
            AddCategory("Garments");
            AddCategory("Kids", "Garments");
            // Kids sits under Garments because the helper only searches children of top-level
            // categories.
            Item shirt = AddItemWithALotFrom("Sun Traders", "Kids");
            // A fresh bill is started before the staff and the item are put on it.
            Main.ResetBillCommand.Execute(null);
            Main.CurrentBillViewModel.SelectedStaff = Main.CurrentBillViewModel.StaffList.Single(s => s.StaffName == "Ravi");
            // The code typed on the bill is the id of the lot's single distribution detail, and
            // OnItemCodeEntered is then called to act on it.
            Main.CurrentBillViewModel.EnteredItemCode = shirt.Lots.Single().ItemVarietyDistributionDetails.Single().ItemVarietyDistributionDetailId.ToString();
            Main.CurrentBillViewModel.OnItemCodeEntered();
            Main.SaveBillCommand.Execute(null);

            Navigation.On<VendorListViewModel>(list =>
            {
                // The default vendor is left out of this list, so Sun Traders is its only entry.
                list.SelectedItem = list.VendorList.Single();
                list.DeleteVendorCommand.Execute(new List<Vendor> { list.SelectedItem });
            });
            Main.ShowVendorsCommand.Execute(null);
            int vendorsLeft = -1;
            // Read in a separate showing, after the deletion has gone through.
            Navigation.On<VendorListViewModel>(list => vendorsLeft = list.VendorList.Count);
            Main.ShowVendorsCommand.Execute(null);
            Navigation.On<StaffListViewModel>(list =>
            {
                list.SelectedItem = list.StaffList.Single();
                list.DeleteStaffCommand.Execute(new List<Staff> { list.SelectedItem });
            });
            Main.ShowStaffsCommand.Execute(null);

            Assert.Empty(Navigation.Errors);
            Assert.Equal(0, vendorsLeft);
            Item stored = null;
            // Single holds because the shirt is the only item; its lot now names the default
            // vendor, and the bill below names the default staff.
            Navigation.On<ItemListViewModel>(list => stored = list.ItemList.Single());
            Main.ShowItemsCommand.Execute(null);
            Assert.Equal(StringResource.DefaultVendorName, stored.Lots.Single().Vendor.VendorName);
            List<Bill> bills = null;
            Navigation.On<BillListViewModel>(list => bills = list.BillList.ToList());
            Main.ShowBillsCommand.Execute(null);
            Assert.Equal(StringResource.DefaultStaffName, bills.Single().Staff.StaffName);
        }

        /// <summary>
        /// Every firm gets the same short name, F, so short names need not differ between firms.
        /// bsiHidden is the only other field a caller can vary, and it is used to make a save fail.
        /// </summary>
        private void AddFirm(FirmListViewModel list, string name, string bsiHidden = "H")
        {
            Navigation.On<FirmViewModel>(vm =>
            {
                vm.FirmName = name;
                vm.ShortName = "F";
                vm.FYStartDay = 1;
                vm.FYStartMonthText = "April";
                vm.CurrencySymbol = "Rs";
                vm.BSIRegular = "R";
                vm.BSIHidden = bsiHidden;
                vm.SaveCommand.Execute(null);
            });
            // The new-firm command opens the form that the handler above fills and saves.
            list.NewFirmCommand.Execute(null);
        }

        /// <summary>
        /// Only the start year is set, given as text the way it would be typed into the form.
        /// </summary>
        private void AddYear(FYInfoListViewModel list, string startYear)
        {
            Navigation.On<FYInfoViewModel>(vm => { vm.FYStartYearText = startYear; vm.SaveCommand.Execute(null); });
            list.NewFYInfoCommand.Execute(null);
        }

        /// <summary>
        /// Reopens the year list to make the year with that start the loaded one; the year must
        /// already exist, or Single throws.
        /// </summary>
        private void LoadYear(int startYear)
        {
            Navigation.On<FYInfoListViewModel>(list =>
            {
                FYInfo year = list.FYInfoList.Single(y => y.FYStartYear == startYear);
                list.SelectedItem = year;
                // The year is both selected and passed to the load command, the same way the other
                // list commands in these tests are used.
                list.LoadFYInfoCommand.Execute(new List<FYInfo> { year });
            });
            Main.ShowFYInfosCommand.Execute(null);
        }

        /// <summary>
        /// Code and rate are passed as text, as typed into the form; an empty name or a taken code
        /// makes the save fail.
        /// </summary>
        private void AddStaff(StaffListViewModel list, string code, string name, string rate)
        {
            Navigation.On<StaffViewModel>(vm =>
            {
                vm.StaffCodeText = code;
                vm.StaffName = name;
                vm.IncentiveRateText = rate;
                vm.SaveCommand.Execute(null);
            });
            list.NewStaffCommand.Execute(null);
        }

        /// <summary>
        /// The staff list report's rows as "name rate", printed from the staff list.
        /// </summary>
        private List<string> StaffReport()
        {
            Navigation.On<StaffListViewModel>(list => list.PrintCommand.Execute(null));
            Main.ShowStaffsCommand.Execute(null);
            return Rows("ShowStaffListReport", "Staffs", r => r["StaffName"] + " " + r["IncentiveRate"]);
        }

        /// <summary>
        /// Only the name and short name are set, so the vendor's address and phone stay empty.
        /// </summary>
        private void AddVendor(VendorListViewModel list, string name, string shortName)
        {
            Navigation.On<VendorViewModel>(vm => { vm.VendorName = name; vm.ShortName = shortName; vm.SaveCommand.Execute(null); });
            list.NewVendorCommand.Execute(null);
        }

        /// <summary>
        /// Makes the item "Shirt" in the given child of a top-level category with a lot of ten
        /// bought from the vendor, and gives it back as the item list shows it.
        /// </summary>
        private Item AddItemWithALotFrom(string vendorName, string categoryName)
        {
            // Filled in by the last handler, which is registered after the first showing of the
            // item list.
            Item shirt = null;
            Navigation.On<ItemListViewModel>(list =>
            {
                list.NewItemCommand.Execute(null);
                list.SelectedItem = list.ItemList.Single();
                list.EditItemCommand.Execute(new List<Item> { list.SelectedItem });
            });
            Navigation.On<ItemViewModel>(vm =>
            {
                // The same handler serves both openings of the item form. The new item is filled
                // in and saved; the second opening, from the edit command, goes on to the item's
                // lots.
                if (vm.IsNewItem)
                {
                    vm.ItemName = "Shirt";
                    vm.ShortCode = "SH";
                    vm.DefaultQuantityText = "1";
                    Navigation.On<CategoryChoiceViewModel>(choice =>
                    {
                        // Only children of top-level categories are searched, so categoryName must
                        // name a second-level category.
                        choice.SelectedCategory = choice.FirstGeneration.SelectMany(c => c.ChildrenCategoryViewModelForTreeView).Single(c => c.Category.CategoryName == categoryName).Category;
                        choice.UseSelectedCommand.Execute(null);
                    });
                    vm.ChooseCategoryCommand.Execute(null);
                    vm.SaveCommand.Execute(null);
                }
                else
                {
                    vm.ShowLotsCommand.Execute(null);
                }
            });
            Navigation.On<LotListViewModel>(list => list.NewLotCommand.Execute(null));
            Navigation.On<LotViewModel>(vm =>
            {
                vm.SelectedVendor = vm.VendorList.Single(v => v.VendorName == vendorName);
                // Ten units, bought at 20 and to be sold at 30.
                vm.QuantityOrderedText = "10";
                vm.PurchasePriceText = "20";
                vm.SellingPriceText = "30";
                vm.HandleQuaniityEnteredEvent();
                vm.SaveCommand.Execute(null);
            });
            // This showing runs the whole chain: item list, new item, edit, lots, new lot.
            Main.ShowItemsCommand.Execute(null);
            Navigation.On<ItemListViewModel>(list => shirt = list.ItemList.Single());
            // A second showing reads the saved item back along with its lot.
            Main.ShowItemsCommand.Execute(null);
            return shirt;
        }

        private void AddTax(TaxListViewModel list, string code, string name, string rate)
        {
            Navigation.On<TaxViewModel>(vm =>
            {
                vm.TaxCodeText = code;
                vm.TaxName = name;
                // The name on the bill is the first three characters of the name, so a name
                // shorter than three throws ArgumentOutOfRangeException.
                vm.NameOnBill = name.Substring(0, 3);
                vm.TaxRateText = rate;
                vm.SaveCommand.Execute(null);
            });
            list.NewTaxCommand.Execute(null);
        }

        /// <summary>
        /// Maps each row of one table of a recorded report to a string, keeping the table's row
        /// order.
        /// </summary>
        private List<string> Rows(string report, string table, Func<DataRow, string> row)
        {
            return Navigation.Reports[report].Tables[table].Rows.Cast<DataRow>().Select(row).ToList();
        }
    }
}
