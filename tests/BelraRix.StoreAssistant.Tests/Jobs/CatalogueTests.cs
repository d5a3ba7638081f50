/*
 * Drives the store's catalogue screens through the same view-model commands the main window uses,
 * and checks what they store and show. Before each command that opens a window, a test registers a
 * handler on Navigation for every view model the chain will open, and that handler acts as the
 * user when its window comes up. The helpers build the starting state (categories, varieties,
 * items, lots, vendors, financial years) by replaying those window chains, and they end with a
 * Main command. Results are read from view models captured inside handlers and from Navigation's
 * recorded Errors, Confirmations and Reports. Errors build up over a test, so the counts asserted
 * at the end include every refusal made along the way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Tests.Support;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Jobs
{
    /// <summary>
    /// The catalogue: the category tree, items, variety features and values, lots with their
    /// variety distribution, purchases and barcodes, each opened as the main window opens them.
    /// </summary>
    public class CatalogueTests : StoreTest
    {
        [Fact]
        public void CategoryTreeTakesTopAndChildCategoriesAndRenamesThem()
        {
            StartStore();
            string name = null;
            CategoryListViewModel tree = null;
            // The handler reads the shared name variable when the dialog opens, not when it is
            // registered, so each assignment just before NewCategoryCommand names the category
            // that command creates.
            Navigation.On<CategoryViewModel>(vm => { vm.CategoryName = name; vm.SaveCommand.Execute(null); });
            Navigation.On<CategoryListViewModel>(vm =>
            {
                // The view model is captured so the tree can be checked after the chain returns.
                tree = vm;
                name = "Clothes"; vm.NewCategoryCommand.Execute(null);
                name = "Toys"; vm.NewCategoryCommand.Execute(null);
                // Clothes is selected before each new category so that category is created under
                // it; the assertion on Shirts as its only child depends on this.
                vm.SelectedCategory = Node(vm.FirstGeneration, "Clothes").Category;
                name = "Shirts"; vm.NewCategoryCommand.Execute(null);
                vm.SelectedCategory = Node(vm.FirstGeneration, "Clothes").Category;
                // The empty name is refused, which gives Errors[0] with both the cannot-save text
                // and the empty-name text.
                name = ""; vm.NewCategoryCommand.Execute(null);
                vm.SelectedCategory = Node(vm.FirstGeneration, "Clothes").Category;
                // A 65-character name is one over the 1 to 64 range, so it is refused as Errors[1]
                // with the length message.
                name = new string('a', 65); vm.NewCategoryCommand.Execute(null);
                vm.SelectedCategory = Node(vm.FirstGeneration, "Toys").Category;
                // The same CategoryViewModel handler serves the edit dialog, so Toys is renamed to
                // Games.
                name = "Games"; vm.EditCategoryCommand.Execute(null);
            });

            Main.ShowCategoriesCommand.Execute(null);

            // Names sorts its input, so these checks don't depend on the tree's order. Only the
            // two named top categories are expected here.
            Assert.Equal(new[] { "Clothes", "Games" }, Names(tree.FirstGeneration));
            Assert.Equal(new[] { "Shirts" }, Names(Node(tree.FirstGeneration, "Clothes").ChildrenCategoryViewModelForTreeView));
            // Only the empty and over-long names fail; Shirts and the rename give no error.
            Assert.Equal(2, Navigation.Errors.Count);
            Assert.Contains(StringResource.Error_CategoryViewModel_CannotSave, Navigation.Errors[0]);
            Assert.Contains(StringResource.Error_Category_CategoryName_Empty, Navigation.Errors[0]);
            Assert.Contains(string.Format(StringResource.Error_Validation_LengthOutOfRange, StringResource.Name, 1, 64), Navigation.Errors[1]);
        }

        [Fact]
        public void DeletedCategoryHandsItsItemsWithTheirStockToTheDefaultCategoryAndItsChildrenToItsParent()
        {
            StartStore();
            // This builds the tree Shirts > Formal > Slim, so deleting Shirts has both a child to
            // hand up and an item to move.
            AddCategory("Shirts");
            AddCategory("Formal", "Shirts");
            AddCategory("Slim", "Formal");
            AddVarieties("Shirts", "Size", "M", "L");
            AddItem("Tee", "T1", "Shirts");
            // Tee's ten in stock are split as four M and six L of the Shirts size feature.
            AddSplitLot("Tee");
            CategoryListViewModel tree = null;
            Navigation.On<CategoryListViewModel>(vm =>
            {
                tree = vm;
                vm.SelectedCategory = Node(vm.FirstGeneration, "Shirts").Category;
                // Shirts is deleted from the tree window, and the test later checks that two
                // confirmations were asked.
                vm.DeleteCategoryCommand.Execute(null);
            });

            Main.ShowCategoriesCommand.Execute(null);

            Assert.Equal(2, Navigation.Confirmations.Count);
            // Formal takes Shirts' place at the top level and keeps Slim under it.
            Assert.Equal(new[] { "Formal" }, Names(tree.FirstGeneration));
            Assert.Equal(new[] { "Slim" }, Names(Node(tree.FirstGeneration, "Formal").ChildrenCategoryViewModelForTreeView));
            Item tee = ItemList().Single(i => i.ItemName == "Tee");
            // Tee moves to the default category with all ten units.
            Assert.Equal(StringResource.DefaultCategoryName, tee.Category.CategoryName);
            Assert.Equal(10, tee.QuantityInStock);
            // The M and L rows (4 + 6) become one row of 10, because the default category has no
            // Size feature.
            Assert.Equal(new[] { StringResource.NotSpecified + "|10" }, VarietyRows("Tee"));
            Assert.Empty(Navigation.Errors);
        }

        [Fact]
        public void ItemsAreAddedRefusingAnEmptyNameAndADuplicateShortCodeAndListedInTheReport()
        {
            StartStore();
            AddItem("Tee", "T1");
            AddItem("Cap", "C1");
            // An empty item name is refused, which gives Errors[0].
            AddItem("", "X1");
            // "t1" differs from Tee's "T1" only in case, yet it is refused as a duplicate. The
            // error is compared whole, not just for containment.
            AddItem("Top", "t1");
            AddLot("Tee", "10", "100", "150");

            Assert.Equal(2, Navigation.Errors.Count);
            Assert.Contains(StringResource.Error_Item_ItemName_Empty, Navigation.Errors[0]);
            Assert.Equal(StringResource.Error_Item_ShortCode_AlreadyExists, Navigation.Errors[1]);
            // The item list's print command stores its report in Navigation under the report name,
            // and that table is read below.
            Navigation.On<ItemListViewModel>(vm => vm.PrintCommand.Execute(null));
            Main.ShowItemsCommand.Execute(null);
            DataTable rows = Navigation.Reports["ShowItemListReport"].Tables["Items"];
            // Rows come in Cap, Tee order. Cap has no lot, so its prices and stock are 0. Tee
            // carries its one lot: bought at 100, sold at 150, 10 in stock.
            Assert.Equal(new[] { "Cap|C1|0|0|0", "Tee|T1|100|150|10" },
                rows.Rows.Cast<DataRow>().Select(r => r["ItemName"] + "|" + r["ShortCode"] + "|" + r["LatestPurchasePrice"] + "|" + r["LatestSellingPrice"] + "|" + r["QuantityInStock"]));
            // Neither item was given a category, so the report shows the default category.
            Assert.Equal(StringResource.DefaultCategoryName, rows.Rows[0]["Category"]);
        }

        [Fact]
        public void ItemsAreEditedAndDeleted()
        {
            StartStore();
            AddItem("Tee", "T1");
            AddItem("Cap", "C1");
            AddLot("Tee", "10", "100", "150");
            ItemListViewModel list = null;
            // Every item dialog opened in this test renames its item to Hat and saves.
            Navigation.On<ItemViewModel>(vm => { vm.ItemName = "Hat"; vm.SaveCommand.Execute(null); });
            Navigation.On<ItemListViewModel>(vm =>
            {
                list = vm;
                Item cap = vm.ItemList.Single(i => i.ItemName == "Cap");
                vm.SelectedItem = cap;
                // Cap is renamed to Hat through the edit dialog.
                vm.EditItemCommand.Execute(new List<Item> { cap });
                Item tee = vm.ItemList.Single(i => i.ItemName == "Tee");
                vm.SelectedItem = tee;
                // Cancel is pressed during the delete, which can't be cancelled and goes on.
                Navigation.CancelsNextProgress = true;
                // Tee is deleted even though it has a lot, and the cancel request does not stop
                // the delete.
                vm.DeleteItemCommand.Execute(new List<Item> { tee });
            });

            Main.ShowItemsCommand.Execute(null);

            // The open list and a freshly opened list both hold only Hat. Tee and its lot are
            // gone, and no error was recorded.
            Assert.Equal(new[] { "Hat" }, list.ItemList.Select(i => i.ItemName));
            Assert.Equal(new[] { "Hat" }, ItemList().Select(i => i.ItemName));
            Assert.Empty(Navigation.Errors);
        }

        [Fact]
        public void ItemMovedToAnotherCategoryKeepsItsStockOnTheNewCategorysVarieties()
        {
            StartStore();
            AddCategory("Shirts");
            AddCategory("Caps");
            AddVarieties("Shirts", "Size", "M", "L");
            AddVarieties("Caps", "Colour", "Red");
            AddItem("Tee", "T1", "Shirts");
            AddSplitLot("Tee");
            // The category chooser picks Caps when the item dialog asks for a category.
            Navigation.On<CategoryChoiceViewModel>(vm =>
            {
                vm.SelectedCategory = Node(vm.FirstGeneration, "Caps").Category;
                vm.UseSelectedCommand.Execute(null);
            });
            // The item dialog chooses the new category, then saves.
            Navigation.On<ItemViewModel>(vm => { vm.ChooseCategoryCommand.Execute(null); vm.SaveCommand.Execute(null); });
            EditItem("Tee");

            Assert.Empty(Navigation.Errors);
            // Tee's M and L stock (4 + 6) is merged into one row on the Colour feature's
            // not-specified value, because Caps has no Size.
            Assert.Equal(new[] { "Colour: " + StringResource.NotSpecifiedShort + "|10" }, VarietyRows("Tee"));
            Item tee = ItemList().Single();
            Assert.Equal("Caps", tee.Category.CategoryName);
            Assert.Equal(10, tee.QuantityInStock);
        }

        [Fact]
        public void VarietyListOfACategoryTakesFeaturesWithTheirValues()
        {
            StartStore();
            AddCategory("Shirts");
            VarietyListViewModel varieties = null;
            string name = null;
            Navigation.On<VarietyFeatureViewModel>(vm => { vm.VarietyFeatureName = name; vm.SaveCommand.Execute(null); });
            Navigation.On<VarietyValueViewModel>(vm => { vm.VarietyValueName = name; vm.SaveCommand.Execute(null); });
            // Both dialog handlers read the shared name variable, so each assignment names the
            // next feature or value.
            OpenVarietyList("Shirts", vm =>
            {
                varieties = vm;
                name = "Size"; vm.NewVarietyFeatureCommand.Execute(null);
                name = "Colour"; vm.NewVarietyFeatureCommand.Execute(null);
                // The list is refreshed after the features are saved, so Size can be found and
                // selected.
                vm.UpdateVarietyList();
                vm.SelectedVarietyFeature = vm.VarietyFeatureList.Single(f => f.VarietyFeatureName == "Size");
                name = "M"; vm.NewVarietyValueCommand.Execute(null);
                name = "L"; vm.NewVarietyValueCommand.Execute(null);
                // The empty value name is refused. This is the one error this test expects.
                name = ""; vm.NewVarietyValueCommand.Execute(null);
            });

            // The lists come back sorted by name: Colour before Size, and L before M.
            Assert.Equal(new[] { "Colour", "Size" }, varieties.VarietyFeatureList.Select(f => f.VarietyFeatureName));
            Assert.Equal(new[] { "L", "M" }, varieties.VarietyValueList.Select(v => v.VarietyValueName));
            Assert.Single(Navigation.Errors);
            Assert.Contains(StringResource.Error_VarietyValueViewModel_CannotSave, Navigation.Errors[0]);
        }

        [Fact]
        public void FeatureAddedToACategoryWithStockTakesTheStockOnItsDefaultValue()
        {
            StartStore();
            AddCategory("Shirts");
            AddItem("Tee", "T1", "Shirts");
            // Tee has ten in stock before Shirts has any feature, and the features are added
            // afterwards.
            AddLot("Tee", "10", "100", "150");
            AddVarieties("Shirts", "Size", "M");
            AddVarieties("Shirts", "Colour", "Red");

            // The combination keeps its value ids in stored order, so the text follows the features' ids.
            Assert.Equal(new[] { "Size: " + StringResource.NotSpecifiedShort + ", Colour: " + StringResource.NotSpecifiedShort + "|10" },
                VarietyRows("Tee"));
            // Adding features changes only how the stock is divided, not the item's total.
            Assert.Equal(10, ItemList().Single().QuantityInStock);
        }

        [Fact]
        public void FeatureInUseIsKeptAndAnUnusedOneIsDeletedFromTheStocksVarieties()
        {
            StartStore();
            AddCategory("Shirts");
            AddVarieties("Shirts", "Size", "M", "L");
            AddVarieties("Shirts", "Colour", "Red");
            AddItem("Tee", "T1", "Shirts");
            // The lot's first distribution row is edited to Size M before saving, so the lot's ten
            // units are all on M and Size is in use.
            Navigation.On<LotViewModel>(vm =>
            {
                FillLot(vm, "10", "100", "150");
                vm.EditItemVarietyDistributionCommand.Execute(new List<VarietyDistribution> { vm.VarietyDistributionList[0] });
                vm.SaveCommand.Execute(null);
            });
            Navigation.On<ItemVarietyDistributionViewModel>(vm =>
            {
                // Only Size is picked here. Colour keeps whatever the dialog starts with, and the
                // quantity stays as the row had it.
                VarietyFeatureValueSelection size = vm.VarietyFeatureValueSelectionList.Single(f => f.VarietyFeatureName == "Size");
                size.SelectedVarietyValue = size.VarietyValueList.Single(v => v.VarietyValueName == "M");
                vm.SaveCommand.Execute(null);
            });
            // The item dialog opens the lot list, which opens a new lot, which is played by the
            // handler above.
            Navigation.On<LotListViewModel>(vm => vm.NewLotCommand.Execute(null));
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem("Tee");
            VarietyListViewModel varieties = null;
            OpenVarietyList("Shirts", vm =>
            {
                varieties = vm;
                vm.SelectedVarietyFeature = vm.VarietyFeatureList.Single(f => f.VarietyFeatureName == "Size");
                // Size is in use by Tee's stock, so deleting it is refused with the in-use error.
                vm.DeleteVarietyFeatureCommand.Execute(null);
                vm.SelectedVarietyFeature = vm.VarietyFeatureList.Single(f => f.VarietyFeatureName == "Colour");
                // Colour has no stock on a chosen value, so it is deleted, and the variety text
                // then loses its Colour part.
                vm.DeleteVarietyFeatureCommand.Execute(null);
            });

            Assert.Equal(new[] { StringResource.Error_VarietyFeature_List_FeatureInUse }, Navigation.Errors);
            Assert.Equal(new[] { "Size" }, varieties.VarietyFeatureList.Select(f => f.VarietyFeatureName));
            Assert.Equal(new[] { "Size: M|10" }, VarietyRows("Tee"));
            // Deleting Colour leaves the item's ten units in place.
            Assert.Equal(10, ItemList().Single().QuantityInStock);
        }

        [Fact]
        public void LotOfAnItemIsSplitOverVarietiesAndCountedInTheItemsStock()
        {
            StartStore();
            AddCategory("Shirts");
            AddVarieties("Shirts", "Size", "M", "L");
            AddItem("Tee", "T1", "Shirts");
            LotListViewModel lots = null;
            // The lot list is captured before the first NewLotCommand, so the lot handler can read
            // how many lots are already saved. Two new lots are started one after the other.
            Navigation.On<LotListViewModel>(vm => { lots = vm; vm.NewLotCommand.Execute(null); vm.NewLotCommand.Execute(null); });
            Navigation.On<LotViewModel>(vm =>
            {
                FillLot(vm, "10", "100", "150");
                // The first distribution row is set to M with 4.
                SetVariety(vm, vm.VarietyDistributionList[0], "M", "4");
                // In the first lot, L is given 5, so 4 + 5 = 9 does not match the 10 ordered. The
                // first save is refused with the quantities error. Once one lot is saved, the
                // second lot gets 6 straight away.
                NewVariety(vm, "L", lots.LotList.Count == 0 ? "5" : "6");
                vm.SaveCommand.Execute(null);
                // Row 1 is corrected to L with 6, so 4 + 6 = 10 and the save goes through. In the
                // second lot this second save adds no lot and no error.
                SetVariety(vm, vm.VarietyDistributionList[1], "L", "6");
                vm.SaveCommand.Execute(null);
            });
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem("Tee");

            // Only the first lot's 4 + 5 mismatch is recorded.
            Assert.Single(Navigation.Errors);
            Assert.Contains(StringResource.Error_Lot_VarietyQuantitiesDoNotMatch, Navigation.Errors[0]);
            Assert.Equal(2, lots.LotList.Count);
            Assert.Equal(20, lots.TotalQuantityInStock);
            // The two lots add up per variety: M 4 + 4 = 8 and L 6 + 6 = 12, 20 in all, the same
            // as the item's stock.
            Assert.Equal(new[] { "Size: L|12", "Size: M|8" }, VarietyRows("Tee"));
            Assert.Equal(20, ItemList().Single().QuantityInStock);
        }

        [Fact]
        public void LotsAreEditedAndDeletedAndTheReportHoldsTheRest()
        {
            StartStore();
            AddItem("Tee", "T1");
            AddLot("Tee", "10", "100", "150");
            AddLot("Tee", "5", "90", "140");
            AddLot("Tee", "3", "80", "130");
            LotListViewModel lots = null;
            // Every lot dialog opened from this list changes the quantity ordered to 12 and saves.
            Navigation.On<LotViewModel>(vm => { vm.QuantityOrderedText = "12"; vm.SaveCommand.Execute(null); });
            Navigation.On<LotListViewModel>(vm =>
            {
                lots = vm;
                Lot ten = vm.LotList.Single(l => l.QuantityOrdered == 10);
                vm.SelectedItem = ten;
                // The lot of 10 is edited to 12.
                vm.EditLotCommand.Execute(new List<Lot> { ten });
                Lot three = vm.LotList.Single(l => l.QuantityOrdered == 3);
                vm.SelectedItem = three;
                // The lot of 3 is deleted, leaving 12 + 5 = 17 in stock.
                vm.DeleteLotCommand.Execute(new List<Lot> { three });
                vm.PrintCommand.Execute(null);
            });
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem("Tee");

            Assert.Empty(Navigation.Errors);
            Assert.Equal(17, lots.TotalQuantityInStock);
            DataTable rows = Navigation.Reports["ShowLotListReport"].Tables["Lots"];
            // Report rows are sorted as text, so the check does not depend on the report's row
            // order. Each row's stock equals its quantity ordered, since nothing is sold.
            Assert.Equal(new[] { "12|100|150|12", "5|90|140|5" },
                rows.Rows.Cast<DataRow>().Select(r => r["QuantityOrdered"] + "|" + r["PurchasePrice"] + "|" + r["SellingPrice"] + "|" + r["QuantityInStock"]).OrderBy(t => t));
            // Lots filled by FillLot use the default vendor.
            Assert.Equal(StringResource.DefaultVendorName, rows.Rows[0]["Vendor"]);
            Assert.Equal(17, ItemList().Single().QuantityInStock);
        }

        [Fact]
        public void PurchasesListTheLotsBoughtInTheDateRangeWithTheirTotals()
        {
            StartStore();
            AddItem("Tee", "T1");
            AddItem("Cap", "C1");
            AddLot("Tee", "10", "100", "150");
            AddLot("Tee", "5", "90", "140");
            AddLot("Cap", "3", "50", "80");
            // The list opens on the month in use; the fourth lot is bought in another month.
            FYInfo year = Main.CurrentFirm.CurrentFYInfo;
            // The fourth lot is placed outside the month the list opens on: the month after the
            // year's start when the date in use is in the start month, otherwise the start date.
            AddLot("Cap", "7", "40", "70", year.DateInUse.Month == year.StartDate.Month ? year.StartDate.AddMonths(1) : year.StartDate);
            PurchaseViewModel purchases = null;
            Navigation.On<PurchaseViewModel>(vm => { purchases = vm; vm.PrintCommand.Execute(null); });

            Main.ShowPurchasesCommand.Execute(null);

            // The month's lots are summed per item. Tee is 10 × 100 + 5 × 90 = 1450 over 15 units,
            // and Cap is 3 × 50 = 150. Together that makes 18 units and 1600.
            Assert.Equal(new[] { "Cap|3|150", "Tee|15|1450" }, Rows(purchases));
            Assert.Equal(18, purchases.TotalQuantity);
            Assert.Equal(1600, purchases.TotalAmount);
            DataTable rows = Navigation.Reports["ShowPurchaseListReport"].Tables["Purchases"];
            // The report table has one row per item, with its short code. The rows are sorted as
            // text before comparing.
            Assert.Equal(new[] { "Cap|C1|3|150", "Tee|T1|15|1450" },
                rows.Rows.Cast<DataRow>().Select(r => r["ItemName"] + "|" + r["ShortCode"] + "|" + r["Quantity"] + "|" + r["Amount"]).OrderBy(t => t));

            // The range widened to the whole year takes the fourth lot in; a date out of the year
            // is refused.
            Navigation.On<PurchaseViewModel>(vm =>
            {
                purchases = vm;
                // A from-date in 2000 falls outside the financial year, so creating the filter is
                // refused. This is the single error this test expects.
                vm.PurchaseFilterViewModel.FromPurchaseDateText = "01/01/2000";
                vm.PurchaseFilterViewModel.CreateCommand.Execute(null);
                vm.PurchaseFilterViewModel.FromPurchaseDateText = year.StartDate.ToString("dd/MM/yyyy");
                // The dates are typed in day/month/year form, and the range spans the loaded year
                // from start to end.
                vm.PurchaseFilterViewModel.ToPurchaseDateText = year.StartDate.GetEndDateOfYear().ToString("dd/MM/yyyy");
                vm.PurchaseFilterViewModel.CreateCommand.Execute(null);
            });
            Main.ShowPurchasesCommand.Execute(null);

            Assert.Single(Navigation.Errors);
            Assert.Contains(StringResource.Error_PurchaseFilterViewModel_CannotCreate, Navigation.Errors[0]);
            // The whole-year range adds the fourth lot to Cap: 3 + 7 = 10 units and 150 + 7 × 40 =
            // 430. Tee is unchanged.
            Assert.Equal(new[] { "Cap|10|430", "Tee|15|1450" }, Rows(purchases));
        }

        [Fact]
        public void PurchasesOfOneVendorSumItsLotsOnlyAndTheirLotListTakesNewLotsAndShowsBarcodes()
        {
            StartStore();
            AddVendor("Sharma Textiles");
            AddVendor("Patel Traders");
            AddItem("Linen Kurta", "LK");
            // Each vendor sells Linen Kurta one lot at its own price.
            AddLot("Linen Kurta", "10", "300", "450", vendorName: "Sharma Textiles");
            AddLot("Linen Kurta", "4", "320", "480", vendorName: "Patel Traders");
            LotListViewModel lots = null;
            BarcodeListViewModel barcodes = null;
            Navigation.On<BarcodeListViewModel>(vm => barcodes = vm);
            // The new lot of 2 uses the default vendor.
            Navigation.On<LotViewModel>(vm => { FillLot(vm, "2", "300", "450"); vm.SaveCommand.Execute(null); });
            Navigation.On<LotListViewModel>(vm =>
            {
                lots = vm;
                vm.NewLotCommand.Execute(null);
                // Barcodes are opened for the first lot in the list. It has no varieties, so there
                // is one barcode row.
                vm.SelectedItem = vm.LotList[0];
                vm.BarcodeCommand.Execute(new List<Lot> { vm.LotList[0] });
            });
            List<string> rows = new List<string>();
            Navigation.On<PurchaseViewModel>(vm =>
            {
                foreach (string vendor in new[] { "Patel Traders", "Sharma Textiles" })
                {
                    // Each vendor filter is applied in turn, and the rows are added in that order:
                    // Patel, then Sharma.
                    vm.PurchaseFilterViewModel.SelectedVendor = vm.PurchaseFilterViewModel.VendorList.Single(v => v.VendorName == vendor);
                    vm.PurchaseFilterViewModel.CreateCommand.Execute(null);
                    // Patel's row is 4 × 320 = 1280, and Sharma's is 10 × 300 = 3000.
                    rows.AddRange(Rows(vm));
                }
                // Sharma's filter is still applied after the loop, so the purchase list holds only
                // Sharma's purchase.
                vm.SelectedItem = vm.PurchaseList.Single();
                vm.ShowLotsCommand.Execute(new List<Purchase> { vm.SelectedItem });
            });

            Main.ShowPurchasesCommand.Execute(null);

            Assert.Equal(new[] { "Linen Kurta|4|1280", "Linen Kurta|10|3000" }, rows);
            Assert.Empty(Navigation.Errors);
            // The lot list opened from that purchase holds its lot of 10, then the new lot of 2,
            // which makes 12 ordered.
            Assert.Equal(new[] { 10.0, 2.0 }, lots.LotList.Select(l => l.QuantityOrdered));
            Assert.Equal(12, lots.TotalQuantityOrdered);
            Assert.Single(barcodes.BarcodeList);
        }

        [Fact]
        public void LotListSumsAnEarlierFinancialYearInOneRowCountedInItsTotalsAndReportFromTheItemAndThePurchases()
        {
            StartStore();
            AddItem("Jeans", "J1");
            AddLot("Jeans", "8", "400", "700");
            // The year's ToString text is kept because the lot list shows the earlier year under
            // that text rather than under a lot date.
            string earlierYear = Main.CurrentFirm.CurrentFYInfo.ToString();
            AddAndLoadNextYear();
            DateTime day = Main.CurrentFirm.CurrentFYInfo.DateInUse;
            // The second lot is bought on the new year's date in use.
            AddLot("Jeans", "12", "450", "799", day);
            LotListViewModel lots = null;
            Navigation.On<LotListViewModel>(vm => { lots = vm; vm.PrintCommand.Execute(null); });
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem("Jeans");

            // The totals count both years: 8 + 12 = 20 ordered, none sold, 20 in stock.
            Assert.Equal(new double[] { 20, 0, 20 }, new[] { lots.TotalQuantityOrdered, lots.TotalQuantitySold, lots.TotalQuantityInStock });
            DataTable rows = Navigation.Reports["ShowLotListReport"].Tables["Lots"];
            // The report has one row for the earlier year and one dated row for this year's lot,
            // in that order.
            Assert.Equal(new[] { earlierYear + "|400|700|8|0|8", day.ToString("dd/MM/yyyy") + "|450|799|12|0|12" },
                rows.Rows.Cast<DataRow>().Select(r => r["Date"] + "|" + r["PurchasePrice"] + "|" + r["SellingPrice"] + "|" + r["QuantityOrdered"] + "|" + r["QuantitySold"] + "|" + r["QuantityInStock"]));

            // The captured list is reset so the next assertions read the lot list opened from the
            // purchases.
            lots = null;
            Navigation.On<LotListViewModel>(vm => lots = vm);
            Navigation.On<PurchaseViewModel>(vm =>
            {
                // The purchase list opens on the month in use, which holds only this year's lot of
                // 12.
                vm.SelectedItem = vm.PurchaseList.Single();
                vm.ShowLotsCommand.Execute(new List<Purchase> { vm.SelectedItem });
            });
            Main.ShowPurchasesCommand.Execute(null);

            // The lot list opened from the purchase still has the earlier year's row first and
            // counts it in its total of 20.
            Assert.Equal(new[] { earlierYear, day.ToString("dd/MM/yyyy") }, lots.LotList.Select(l => l.LotDateText));
            Assert.Equal(20, lots.TotalQuantityOrdered);
            Assert.Empty(Navigation.Errors);
        }

        [Fact]
        public void VarietiesOfALotAndOfItsBarcodesGiveEachFeatureItsOwnValue()
        {
            StartStore();
            AddCategory("Footwear");
            AddVarieties("Footwear", "Size", "7", "8");
            AddVarieties("Footwear", "Colour", "Black", "Brown");
            AddItem("Running Shoe", "RS", "Footwear");
            // The split gives four of "7,Black" and six of "8,Brown". PlayVariety picks, for each
            // feature, the one value named in the pair.
            AddSplitLot("Running Shoe", "7,Black", "8,Brown");
            List<string> rows = new List<string>();
            // Barcode rows and lot distribution rows are both turned into text with each feature
            // of the view's feature list and that row's value.
            Navigation.On<BarcodeListViewModel>(vm => rows.AddRange(vm.BarcodeList.Select(b => Variety(vm.GetVarietyFeatureList(), b.VarietyDistribution))));
            Navigation.On<LotViewModel>(vm => rows.AddRange(vm.VarietyDistributionList.Select(d => Variety(vm.GetVarietyFeatureList(), d))));
            Navigation.On<LotListViewModel>(vm =>
            {
                vm.SelectedItem = vm.LotList[0];
                // The lot is edited first and then its barcodes are opened, so both handlers add
                // their rows.
                vm.EditLotCommand.Execute(new List<Lot> { vm.LotList[0] });
                vm.BarcodeCommand.Execute(new List<Lot> { vm.LotList[0] });
            });
            EditItem("Running Shoe");

            Assert.Empty(Navigation.Errors);
            // The lot and the barcodes show the same two varieties, each feature with its own
            // value. In both lists Colour comes before Size.
            Assert.Equal(new[] { "Colour = Black, Size = 7", "Colour = Brown, Size = 8" }, rows.Distinct().OrderBy(t => t));
            // There are two lot rows and two barcode rows, so the Distinct call above merges four
            // rows into two.
            Assert.Equal(4, rows.Count);
        }

        [Fact]
        public void BarcodesOfALotAreEncodedAsCode39()
        {
            StartStore();
            AddItem("Tee", "T1");
            AddLot("Tee", "10", "100", "150");
            BarcodePrintViewModel print = null;
            Navigation.On<BarcodePrintViewModel>(vm => print = vm);
            Navigation.On<BarcodeListViewModel>(vm =>
            {
                // The first generate runs before any quantity is set and is refused with the
                // cannot-print error. After the quantity is set to 3, the second generate goes
                // through.
                vm.GenerateBarcodesCommand.Execute(null);
                vm.BarcodeList[0].BarcodeQuantity = 3;
                vm.GenerateBarcodesCommand.Execute(null);
            });
            Navigation.On<LotListViewModel>(vm =>
            {
                vm.SelectedItem = vm.LotList[0];
                vm.BarcodeCommand.Execute(new List<Lot> { vm.LotList[0] });
            });
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem("Tee");

            Assert.Single(Navigation.Errors);
            Assert.Contains(StringResource.Error_Barcode_CannotPrint, Navigation.Errors[0]);
            PrintableBarcode label = print.PrintableBarcodeList.Single();
            Assert.Equal(3, label.Quantity);
            // The label's ItemName carries the item's short code, T1.
            Assert.Equal("T1", label.ItemName);
            // The price text is the selling price 150, with its currency prefix and two decimals.
            Assert.Equal("Rs 150.00", label.PriceText);
            // The first lot's default row is the first distribution row stored, so its code is 1.
            // Code 39, bar and space in turn, narrow 't' and wide 'w': '*' is NwNnWnWnN and '1' is
            // WnNwNnNnW, each followed by a narrow gap.
            Assert.Equal("1", label.Data);
            Assert.Equal("twttwtwtt" + "t" + "wttwttttw" + "t" + "twttwtwtt" + "t", label.EncodedData);
        }

        [Fact]
        public void BarcodesOfALotWithVarietiesAreOnePerVariety()
        {
            StartStore();
            AddCategory("Shirts");
            AddVarieties("Shirts", "Size", "M", "L");
            AddItem("Tee", "T1", "Shirts");
            AddSplitLot("Tee");
            BarcodeListViewModel barcodes = null;
            BarcodePrintViewModel print = null;
            Navigation.On<BarcodePrintViewModel>(vm => print = vm);
            Navigation.On<BarcodeListViewModel>(vm =>
            {
                barcodes = vm;
                // Only the L barcode gets a quantity, so only L is printed.
                vm.BarcodeList.Single(b => b.VarietyDistribution.VarietyValueList.Single().VarietyValueName == "L").BarcodeQuantity = 2;
                vm.GenerateBarcodesCommand.Execute(null);
            });
            Navigation.On<LotListViewModel>(vm =>
            {
                vm.SelectedItem = vm.LotList[0];
                vm.BarcodeCommand.Execute(new List<Lot> { vm.LotList[0] });
            });
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem("Tee");

            Assert.Equal(2, barcodes.BarcodeList.Count);
            PrintableBarcode label = print.PrintableBarcodeList.Single();
            // The description ends with a space after the value.
            Assert.Equal("Size: L ", label.DescriptionText);
            // The label's data is the L row's item code written as text.
            Assert.Equal(barcodes.BarcodeList.Single(b => b.BarcodeQuantity == 2).ItemCode.ToString(), label.Data);
        }

        #region Helpers

        private void StartStore()
        {
            // The error list is cleared after Start, so each test counts only its own errors.
            Start();
            Navigation.Errors.Clear();
        }

        private static IEnumerable<string> Names(IEnumerable<CategoryViewModelForTreeView> nodes)
        {
            // Names are sorted so checks on a level of the tree don't depend on its order.
            return nodes.Select(n => n.Category.CategoryName).OrderBy(n => n).ToList();
        }

        /// <summary>
        /// A variety as the variety grids show it: each feature's column with its value.
        /// </summary>
        private static string Variety(List<VarietyFeature> features, VarietyDistribution variety)
        {
            // The variety is looked up by each feature's id. The output follows the order of the
            // given feature list, not the variety's stored order.
            return string.Join(", ", features.Select(f => f.VarietyFeatureName + " = " + variety[f.VarietyFeatureId].VarietyValueName));
        }

        private static IEnumerable<string> Rows(PurchaseViewModel purchases)
        {
            // Sorted as text, so the vendor and date checks compare fixed orders.
            return purchases.PurchaseList.Select(p => p.Item.ItemName + "|" + p.Quantity + "|" + p.Amount).OrderBy(t => t).ToList();
        }

        /// <summary>
        /// Opens the variety list from the category details dialog of the category list.
        /// </summary>
        private void OpenVarietyList(string categoryName, Action<VarietyListViewModel> play)
        {
            // The handlers are registered for the whole chain before the command runs: category
            // list, then edit category, then the category dialog's varieties command, then the
            // variety list played by the caller.
            Navigation.On<VarietyListViewModel>(play);
            Navigation.On<CategoryViewModel>(vm => vm.ShowVarietiesCommand.Execute(null));
            Navigation.On<CategoryListViewModel>(vm =>
            {
                vm.SelectedCategory = Node(vm.FirstGeneration, categoryName).Category;
                vm.EditCategoryCommand.Execute(null);
            });
            Main.ShowCategoriesCommand.Execute(null);
        }

        private void AddVarieties(string categoryName, string featureName, params string[] valueNames)
        {
            // One variable serves both dialogs. It starts as the feature name for the feature
            // dialog and is then set to each value name before that value's dialog opens.
            string name = featureName;
            Navigation.On<VarietyFeatureViewModel>(vm => { vm.VarietyFeatureName = name; vm.SaveCommand.Execute(null); });
            Navigation.On<VarietyValueViewModel>(vm => { vm.VarietyValueName = name; vm.SaveCommand.Execute(null); });
            OpenVarietyList(categoryName, vm =>
            {
                vm.NewVarietyFeatureCommand.Execute(null);
                // The list is refreshed after the new feature is saved and before its values are
                // added.
                vm.UpdateVarietyList();
                foreach (string valueName in valueNames)
                {
                    name = valueName;
                    vm.NewVarietyValueCommand.Execute(null);
                }
            });
        }

        private void AddVendor(string name)
        {
            // The short name is the vendor name's first three characters, so the name must have at
            // least three.
            Navigation.On<VendorViewModel>(vm => { vm.VendorName = name; vm.ShortName = name.Substring(0, 3); vm.SaveCommand.Execute(null); });
            Navigation.On<VendorListViewModel>(vm => vm.NewVendorCommand.Execute(null));
            Main.ShowVendorsCommand.Execute(null);
        }

        /// <summary>
        /// Makes the financial year after the current one and loads it.
        /// </summary>
        private void AddAndLoadNextYear()
        {
            // The next year starts one year after the current start year. It is created, then
            // found in the list by that start year and loaded.
            int next = Main.CurrentFirm.CurrentFYInfo.FYStartYear + 1;
            Navigation.On<FYInfoViewModel>(vm => { vm.FYStartYearText = next.ToString(); vm.SaveCommand.Execute(null); });
            Navigation.On<FYInfoListViewModel>(vm =>
            {
                vm.NewFYInfoCommand.Execute(null);
                vm.SelectedItem = vm.FYInfoList.Single(y => y.FYStartYear == next);
                vm.LoadFYInfoCommand.Execute(new List<FYInfo> { vm.SelectedItem });
            });
            Main.ShowFYInfosCommand.Execute(null);
        }

        private void AddItem(string name, string shortCode, string categoryName = null)
        {
            // The chooser handler is always registered, but it only runs when a category name is
            // given, because only then does the item dialog open the chooser.
            Navigation.On<CategoryChoiceViewModel>(vm =>
            {
                vm.SelectedCategory = Node(vm.FirstGeneration, categoryName).Category;
                vm.UseSelectedCommand.Execute(null);
            });
            Navigation.On<ItemViewModel>(vm =>
            {
                vm.ItemName = name;
                vm.ShortCode = shortCode;
                if (categoryName != null)
                {
                    vm.ChooseCategoryCommand.Execute(null);
                }
                vm.SaveCommand.Execute(null);
            });
            // The item list opens a new item dialog, which is filled and saved by the handler
            // above.
            Navigation.On<ItemListViewModel>(vm => vm.NewItemCommand.Execute(null));
            Main.ShowItemsCommand.Execute(null);
        }

        /// <summary>
        /// Opens the item's details from the item list; the test gives the ItemViewModel handler.
        /// </summary>
        private void EditItem(string name)
        {
            Navigation.On<ItemListViewModel>(vm =>
            {
                Item item = vm.ItemList.Single(i => i.ItemName == name);
                vm.SelectedItem = item;
                vm.EditItemCommand.Execute(new List<Item> { item });
            });
            Main.ShowItemsCommand.Execute(null);
        }

        private IList<Item> ItemList()
        {
            IList<Item> items = null;
            // This returns the list held by the item view model, read after the window chain has
            // run.
            Navigation.On<ItemListViewModel>(vm => items = vm.ItemList);
            Main.ShowItemsCommand.Execute(null);
            return items;
        }

        private void AddLot(string itemName, string quantity, string purchasePrice, string sellingPrice, DateTime? lotDate = null, string vendorName = null)
        {
            Navigation.On<LotViewModel>(vm =>
            {
                FillLot(vm, quantity, purchasePrice, sellingPrice);
                if (lotDate != null)
                {
                    // The date is set after FillLot, so it replaces the date the dialog started
                    // with.
                    vm.LotDate = lotDate.Value;
                }
                if (vendorName != null)
                {
                    // The vendor is set after FillLot, so it replaces the default vendor FillLot
                    // picked.
                    vm.SelectedVendor = vm.VendorList.Single(v => v.VendorName == vendorName);
                }
                vm.SaveCommand.Execute(null);
            });
            // The chain runs item list, item dialog, lot list, new lot, played by the handler
            // above.
            Navigation.On<LotListViewModel>(vm => vm.NewLotCommand.Execute(null));
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem(itemName);
        }

        /// <summary>
        /// Adds a lot of ten split into four of the first variety and six of the second, each
        /// given by its comma-separated value names.
        /// </summary>
        private void AddSplitLot(string itemName, string firstVariety = "M", string secondVariety = "L")
        {
            // The quantities 4 and 6 add up to the 10 ordered, so the save passes the distribution
            // check.
            Navigation.On<LotViewModel>(vm =>
            {
                FillLot(vm, "10", "100", "150");
                SetVariety(vm, vm.VarietyDistributionList[0], firstVariety, "4");
                NewVariety(vm, secondVariety, "6");
                vm.SaveCommand.Execute(null);
            });
            Navigation.On<LotListViewModel>(vm => vm.NewLotCommand.Execute(null));
            Navigation.On<ItemViewModel>(vm => vm.ShowLotsCommand.Execute(null));
            EditItem(itemName);
        }

        /// <summary>
        /// The item's stock per variety as its variety distribution dialog shows it.
        /// </summary>
        private IList<string> VarietyRows(string itemName)
        {
            VarietyDistributionInItemViewModel distribution = null;
            Navigation.On<VarietyDistributionInItemViewModel>(vm => distribution = vm);
            Navigation.On<ItemViewModel>(vm => vm.ShowVarietyDistributionCommand.Execute(null));
            EditItem(itemName);
            // Each row is the variety text and its stock, sorted as text.
            return distribution.VarietyDistributionInItemList.Select(r => r.Variety + "|" + r.QuantityInStock).OrderBy(t => t).ToList();
        }

        /// <summary>
        /// Fills the lot as the window does: the default vendor, the quantity (then the window's
        /// quantity-entered call) and the prices.
        /// </summary>
        private static void FillLot(LotViewModel vm, string quantity, string purchasePrice, string sellingPrice)
        {
            // The default vendor is picked by its name, and Single throws unless exactly one
            // vendor has that name.
            vm.SelectedVendor = vm.VendorList.Single(v => v.VendorName == StringResource.DefaultVendorName);
            vm.QuantityOrderedText = quantity;
            vm.HandleQuaniityEnteredEvent();
            vm.PurchasePriceText = purchasePrice;
            vm.SellingPriceText = sellingPrice;
        }

        private void SetVariety(LotViewModel lot, VarietyDistribution row, string valueName, string quantity)
        {
            PlayVariety(valueName, quantity);
            lot.EditItemVarietyDistributionCommand.Execute(new List<VarietyDistribution> { row });
        }

        private void NewVariety(LotViewModel lot, string valueName, string quantity)
        {
            // The value and quantity are queued the same way, then a new distribution row is
            // opened.
            PlayVariety(valueName, quantity);
            lot.NewItemVarietyDistributionCommand.Execute(null);
        }

        /// <summary>
        /// Picks, for each feature, its value among the comma-separated value names.
        /// </summary>
        private void PlayVariety(string valueNames, string quantity)
        {
            Navigation.On<ItemVarietyDistributionViewModel>(vm =>
            {
                foreach (VarietyFeatureValueSelection selection in vm.VarietyFeatureValueSelectionList)
                {
                    // Each feature takes the one value whose name appears in the list. Single
                    // throws if no value or more than one value of a feature is named.
                    selection.SelectedVarietyValue = selection.VarietyValueList.Single(v => valueNames.Split(',').Contains(v.VarietyValueName));
                }
                // The quantity is set after the values and before saving.
                vm.QuantityOrderedText = quantity;
                vm.SaveCommand.Execute(null);
            });
        }

        #endregion
    }
}
