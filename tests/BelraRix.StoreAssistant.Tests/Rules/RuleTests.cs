/*
 * Exercises the core's filters, financial-year bounds and model validation directly on objects in
 * memory. The filter tests build small entity lists and set filter fields as the dialogs would.
 * They then pass the filter's Predicates to Select, which compiles them and keeps, in input order,
 * the entities that all of them accept. The validation theory feeds each model from Mistakes to
 * IsValid and compares the resulting messages, in order, with the expected ones. NewYear and
 * NewCategory build the minimal year, firm and category objects these tests need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Rules
{
    /// <summary>
    /// The rules the jobs rest on, with no database: the filters' predicates run over entities in
    /// memory as the repositories chain them (every non-null predicate must hold), the date texts
    /// the filters read, the financial year's bounds and the models' validation messages.
    /// </summary>
    public class RuleTests
    {
        #region Filters

        /// <summary>
        /// Of the six vendors, vendor 4 bears the default vendor name and vendor 5 belongs to firm
        /// 2, and no option keeps either of them. "All" keeps the other four whatever the name
        /// text, "Exactly matches with" keeps only vendor 3, "Starts with" keeps vendors 1 and 3,
        /// and "Ends with" keeps vendors 2 and 3.
        /// </summary>
        [Theory]
        [InlineData("All", new[] { "Apex Traders", "Traders Apex", "Apex", "Zenith" })]
        [InlineData("Exactly matches with", new[] { "Apex" })]
        [InlineData("Starts with", new[] { "Apex Traders", "Apex" })]
        [InlineData("Contains", new[] { "Apex Traders", "Traders Apex", "Apex" })]
        [InlineData("Ends with", new[] { "Traders Apex", "Apex" })]
        public void VendorNameSearchOptionsKeepTheFirmsVendorsTheyNameButNotTheDefaultVendor(string option, string[] expected)
        {
            List<Vendor> vendors = new List<Vendor>()
            {
                new Vendor() { VendorId = 1, FirmId = 1, VendorName = "Apex Traders" },
                new Vendor() { VendorId = 2, FirmId = 1, VendorName = "Traders Apex" },
                new Vendor() { VendorId = 3, FirmId = 1, VendorName = "Apex" },
                new Vendor() { VendorId = 4, FirmId = 1, VendorName = StringResource.DefaultVendorName },
                new Vendor() { VendorId = 5, FirmId = 2, VendorName = "Apex" },
                new Vendor() { VendorId = 6, FirmId = 1, VendorName = "Zenith" },
            };
            VendorFilter filter = new VendorFilter() { FirmId = 1, VendorName = "Apex", VendorNameSearchOption = option };

            // The names are compared as ordered sequences, so the expected arrays also pin that
            // Select keeps the vendors in list order.
            Assert.Equal(expected, Select(vendors, filter.Predicates).Select(v => v.VendorName));
        }

        [Fact]
        public void ItemFilterTakesAChosenCategoryWithAllItsSubCategoriesAndNoCategoryMeansAll()
        {
            // The tree is Clothes over Shirts and Trousers, with Formal under Shirts, while Shoes
            // stands alone; it is used to check that sub-categories two levels down are reached.
            Category clothes = NewCategory(1, "Clothes");
            Category shirts = NewCategory(2, "Shirts");
            Category trousers = NewCategory(3, "Trousers");
            Category formal = NewCategory(4, "Formal");
            Category shoes = NewCategory(5, "Shoes");
            clothes.Categories.Add(shirts);
            clothes.Categories.Add(trousers);
            shirts.Categories.Add(formal);
            // One item per category, named after it with a three-letter short code: Clo, Shi, Tro,
            // For and Sho.
            List<Item> items = new[] { clothes, shirts, trousers, formal, shoes }
                .Select(c => new Item() { ItemName = c.CategoryName + " Item", ShortCode = c.CategoryName.Substring(0, 3), Category = c })
                .ToList();

            // As the filter dialogs do: the chosen category, then its sub-categories at any depth.
            ItemFilter filter = new ItemFilter() { FirmId = 1 };
            filter.CategoryIds.Add(clothes.CategoryId);
            // Category ids become 1 plus 2, 3 and 4, Formal being reached through Shirts, so four
            // items are kept and Shoes Item is left out.
            filter.CategoryIds.AddRange(clothes.ChildrenCategoryIds);
            Assert.Equal(new[] { "Clothes Item", "Shirts Item", "Trousers Item", "Formal Item" }, Select(items, filter.Predicates).Select(i => i.ItemName));

            // The name and short code options add to the categories; with no category chosen the
            // category predicate stays empty and restricts nothing.
            filter.CategoryIds.Clear();
            filter.ItemNameSearchOption = "Starts with";
            filter.ItemName = "S";
            filter.ItemShortCodeSearchOption = "Contains";
            filter.ItemShortCode = "o";
            // Names starting with "S" are Shirts Item and Shoes Item. Of their short codes, only
            // "Sho" contains "o" ("Shi" does not), so Shoes Item alone passes both predicates.
            Assert.Equal(new[] { "Shoes Item" }, Select(items, filter.Predicates).Select(i => i.ItemName));
        }

        [Fact]
        public void BillFilterKeepsBillsOfTheYearWithinInclusiveDateAndNumberRangesAndOfTheChosenStaff()
        {
            FYInfo year = NewYear(2024, 4);
            // The bills' FYInfoId is compared with this id, which leaves out the last bill: it has
            // the same number and date as bill 3 but belongs to year 8.
            year.FYInfoId = 7;
            List<Bill> bills = new List<Bill>()
            {
                new Bill() { BillNumber = 1, FYInfoId = 7, StaffId = 1, BillDate = new DateTime(2024, 4, 9) },
                new Bill() { BillNumber = 2, FYInfoId = 7, StaffId = 1, BillDate = new DateTime(2024, 4, 10) },
                new Bill() { BillNumber = 3, FYInfoId = 7, StaffId = 2, BillDate = new DateTime(2024, 4, 15) },
                new Bill() { BillNumber = 4, FYInfoId = 7, StaffId = 3, BillDate = new DateTime(2024, 4, 20) },
                new Bill() { BillNumber = 5, FYInfoId = 7, StaffId = 1, BillDate = new DateTime(2024, 4, 21) },
                new Bill() { BillNumber = 3, FYInfoId = 8, StaffId = 2, BillDate = new DateTime(2024, 4, 15) },
            };
            BillFilter filter = new BillFilter() { FYInfo = year };
            // With both ends inclusive, 10 to 20 April keeps bills 2, 3 and 4 and drops bill 1
            // (dated the 9th) and bill 5 (dated the 21st).
            filter.FromBillDateText = "10/04/2024";
            filter.ToBillDateText = "20/04/2024";

            Assert.Equal(new long[] { 2, 3, 4 }, Select(bills, filter.Predicates).Select(b => b.BillNumber));

            filter.StaffIds.AddRange(new long[] { 1, 3 });
            // Staff 1 and 3 leave bill 2 (staff 1) and bill 4 (staff 3); bill 3 belongs to staff
            // 2.
            Assert.Equal(new long[] { 2, 4 }, Select(bills, filter.Predicates).Select(b => b.BillNumber));

            filter.IsBillNumberRangeSpecified = true;
            filter.FromBillNumberText = "3";
            filter.ToBillNumberText = "4";
            // The number range applies only once IsBillNumberRangeSpecified is set. Numbers 3 to 4
            // within the remaining bills 2 and 4 leave bill 4.
            Assert.Equal(new long[] { 4 }, Select(bills, filter.Predicates).Select(b => b.BillNumber));
        }

        [Fact]
        public void FilterDateTextsAreReadAsDayMonthYearAndBadOnesAreShownBackWithTheFiltersMessages()
        {
            BillFilter filter = new BillFilter() { FYInfo = NewYear(2024, 4) };
            filter.FromBillDateText = "05/04/2024";
            filter.ToBillDateText = "05/04/2025";
            filter.IsBillNumberRangeSpecified = true;
            filter.FromBillNumberText = "12a";
            filter.ToBillNumberText = "20";
            List<string> errors = new List<string>();

            // "05/04/2024" is read day first, so it becomes 5 April rather than 4 May.
            Assert.Equal(new DateTime(2024, 4, 5), filter.FromBillDate);
            Assert.False(filter.IsValid(ref errors));
            // A year starting April 2024 ends on 31 March 2025, so 5 April 2025 is outside it, and
            // "12a" is no number. The to-date message comes before the bill-number message.
            Assert.Equal(new[] { StringResource.Error_BillFilter_ToBillDateOutOfCurrentFYInfo, StringResource.Error_BillFilter_InvalidFromBillNumber }, errors);
            // The rejected text is kept as entered so the user sees it again.
            Assert.Equal("12a", filter.FromBillNumberText);

            // April has no 31st, and "2024-04-30" is not in day/month/year form, so both dates are
            // invalid. With the number now "12", no number message remains.
            filter.FromBillDateText = "31/04/2024";
            filter.ToBillDateText = "2024-04-30";
            filter.FromBillNumberText = "12";
            Assert.False(filter.IsValid(ref errors));
            // Only this call's two messages are in the list, so messages from the earlier call do
            // not carry over into it.
            Assert.Equal(new[] { StringResource.Error_BillFilter_InvalidFromBillDate, StringResource.Error_BillFilter_InvalidToBillDate }, errors);
            Assert.Equal("2024-04-30", filter.ToBillDateText);
        }

        [Fact]
        public void LotFilterRangeEndingTodayKeepsALotMadeTodayAndLeavesHiddenLotsOutWhenAsked()
        {
            // Both ends of the range are today's date in day/month/year form, so any time later
            // today must still count as inside the range.
            string today = DateTime.Now.ToStringInDDMMYYYYFormat();
            Lot shown = new Lot() { ItemId = 1, VendorId = 1 };
            // The lots that call SetDefaultValues are the ones expected to fall on today;
            // yesterday's lot is given a date one day back instead.
            shown.SetDefaultValues();
            Lot hidden = new Lot() { ItemId = 1, VendorId = 2, IsHidden = true };
            hidden.SetDefaultValues();
            Lot yesterday = new Lot() { ItemId = 1, VendorId = 1, LotDate = DateTime.Now.AddDays(-1) };
            Lot otherItem = new Lot() { ItemId = 2, VendorId = 1 };
            otherItem.SetDefaultValues();
            List<Lot> lots = new List<Lot>() { shown, hidden, yesterday, otherItem };
            LotFilter filter = new LotFilter(false) { ItemId = 1, FromLotDateText = today, ToLotDateText = today };

            // Yesterday's lot fails the date range and otherItem fails the ItemId, while the
            // hidden lot stays until ExcludeHidden is set.
            Assert.Equal(new[] { shown, hidden }, Select(lots, filter.Predicates));

            filter.ExcludeHidden = true;
            Assert.Equal(new[] { shown }, Select(lots, filter.Predicates));
        }

        #endregion

        #region Financial year

        [Theory]
        [InlineData(4, "01/04/2024 00:00", true)]
        [InlineData(4, "31/03/2025 23:59", true)]
        [InlineData(4, "01/04/2025 00:00", false)]
        [InlineData(4, "31/03/2024 23:59", false)]
        public void FinancialYearHoldsEveryMomentFromItsFirstToItsLastDay(int startMonth, string moment, bool contained)
        {
            // Parsing with the invariant culture and an exact pattern keeps the test independent
            // of the machine's date settings.
            DateTime date = DateTime.ParseExact(moment, "dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);

            // With start month 4 and year 2024, the year holds 1 April 2024 00:00 through 31 March
            // 2025 23:59; each row tests one moment on either side of a bound.
            Assert.Equal(contained, NewYear(2024, startMonth).Contains(date));
        }

        #endregion

        #region Validation messages

        /// <summary>
        /// Each case holds a label, a model with the faulty fields set, and the messages expected
        /// in order. A case with no messages must come out valid.
        /// </summary>
        public static IEnumerable<object[]> Mistakes()
        {
            FYInfo year = NewYear(2024, 4);
            // Seventeen characters, which the change-of-password case expects to fall outside the
            // confirm password's allowed length range.
            string tooLong = new string('a', 17);

            yield return Case("vendor", new Vendor() { VendorName = "Apex#", ShortName = " ", VendorPhone = "98x" },
                StringResource.Error_Vendor_VendorName_SymbolsPresent, StringResource.Error_Vendor_ShortName_Empty, StringResource.Error_Vendor_InvalidPhoneNumber);
            // Ampersand, parentheses, dot, hyphen and plus in these fields raise no message, so
            // this vendor must be valid.
            yield return Case("vendor with its allowed symbols", new Vendor() { VendorName = "Apex & Sons (P) Ltd.", ShortName = "A-S", VendorPhone = "+91-98765" });
            // A start day of 30 with month 2 is not a date in February. The one-letter currency
            // symbol yields the length-range message built from the firm's bounds, and the regular
            // and hidden signs being equal yields the last message.
            yield return Case("firm", new Firm() { FirmName = "", ShortName = "C#S", FYStartDay = 30, FYStartMonth = 2, CurrencySymbol = "R", BSIRegular = "R", BSIHidden = "R" },
                StringResource.Error_Firm_FirmName_Empty, StringResource.Error_Firm_ShortName_SymbolsPresent, StringResource.Error_Firm_InvalidFYDayMonthCombination,
                String.Format(StringResource.Error_Validation_LengthOutOfRange, StringResource.CurrencySymbol, Firm.MinCurrencySymbolLength, Firm.MaxCurrencySymbolLength),
                StringResource.Error_Firm_BSI_SameRegularAndHidden);
            // FYStartDay and BSIHidden are left unset here, and each gives its own message.
            yield return Case("firm without start day or hidden sign", new Firm() { FirmName = "Corner Store", ShortName = "CS", FYStartMonth = 4, CurrencySymbol = "Rs", BSIRegular = "R" },
                StringResource.Error_Firm_NoFYStartDaySpecified, StringResource.Error_Firm_BSI_HiddenEmpty);
            yield return Case("tax", new Tax() { TaxName = "", NameOnBill = "V A T", TaxCodeText = "0", TaxRateText = "abc" },
                StringResource.Error_Tax_TaxName_Empty, StringResource.Error_Tax_NameOnBill_SymbolsPresent, StringResource.Error_Tax_InvalidTaxCode, StringResource.Error_Tax_InvalidTaxRate);
            // A parent id equal to the category's own id gives the same-parent message, and a
            // TaxId of 0 gives the no-tax message.
            yield return Case("category", new Category() { CategoryId = 5, CategoryName = "Shirts#", ParentCategoryId = 5, TaxId = 0 },
                StringResource.Error_Category_CategoryName_SymbolsPresent, StringResource.Error_Category_SameParentCategory, StringResource.Error_Category_TaxNotSpecified);
            // 1 April 2025 is the first day after the year built by NewYear(2024, 4). No VendorId
            // is set, and with IsSpecial and IsFlatIncentive on, a zero flat incentive is reported
            // next to the bad prices and zero quantity.
            yield return Case("lot", new Lot() { FYInfo = year, LotDateText = "01/04/2025", PurchasePriceText = "-5", SellingPriceText = "x", IsSpecial = true, IsFlatIncentive = true, FlatIncentiveAmountText = "0", QuantityOrderedText = "0" },
                StringResource.Error_Lot_LotDateOutOfCurrentFYInfo, StringResource.Error_Lot_VendorNotSpecified, StringResource.Error_Lot_InvalidPurchasePrice,
                StringResource.Error_Lot_InvalidSellingPrice, StringResource.Error_Lot_InvalidFlatIncentiveAmount, StringResource.Error_Lot_InvalidQuantity);
            // The two empty printer names give the one bill-template message. BillCopiesText "1"
            // and left margin "10" pass, while top margin "x" fails.
            yield return Case("option", new Option() { BillPrinterName = "", BarcodeLabelPrinterName = "", TaxName = "GST!", BillNote2 = "Thanks!", BillCopiesText = "1", BarcodeLeftMarginText = "10", BarcodeTopMarginText = "x" },
                StringResource.Error_Option_BillTemplate_Empty, StringResource.Error_Option_TaxName_SymbolsPresent, StringResource.Error_Option_BillNote2_SymbolsPresent, StringResource.Error_Option_InvalidBarcodeTopMargin);
            // CurrentPassword is left unset. The length message is formatted with
            // StringResource.Name as the field label and the confirm-password bounds.
            yield return Case("change of password", new ChangePassword() { NewPassword = "new pass", ConfirmPassword = tooLong },
                StringResource.Error_ChangePassword_CurrentPassword_Empty, StringResource.Error_ChangePassword_NewPassword_SymbolsPresent,
                String.Format(StringResource.Error_Validation_LengthOutOfRange, StringResource.Name, ChangePassword.MinConfirmPasswordLength, ChangePassword.MaxConfirmPasswordLength));
            yield return Case("item", new Item() { ItemName = "", ShortCode = "SH-1", DefaultQuantityText = "0", IsLowStockAlert = true, MinQtyForLowStockAlertText = "abc" },
                StringResource.Error_Item_ItemName_Empty, StringResource.Error_Item_ShortCode_SymbolsPresent, StringResource.Error_Item_InvalidQuantity, StringResource.Error_Item_InvalidMinQtyForLowStockAlert);
            yield return Case("staff", new Staff() { StaffCodeText = "0", StaffName = "Ram.K", StaffPhone = "98x" },
                StringResource.Error_Staff_InvalidStaffCode, StringResource.Error_Staff_StaffName_SymbolsPresent, StringResource.Error_Staff_InvalidPhoneNumber);
            // With IsFlat and IsGross both on, both the zero flat amount and the non-numeric gross
            // rate are reported; the extra-charge case below mirrors this.
            yield return Case("discount", new Discount() { IsGiven = true, IsFlat = true, IsGross = true, FlatAmountText = "0", GrossRateText = "abc" },
                StringResource.Error_Discount_InvalidFlatAmount, StringResource.Error_Discount_InvalidGrossRate);
            yield return Case("extra charge", new ExtraCharge() { IsTaken = true, IsFlat = true, IsGross = true, FlatAmountText = "0", GrossRateText = "abc" },
                StringResource.Error_ExtraCharge_InvalidFlatAmount, StringResource.Error_ExtraCharge_InvalidGrossRate);
            yield return Case("incentive rate", new IncentiveRate() { RateText = "-2" }, StringResource.Error_IncentiveRate_InvalidRate);
            yield return Case("bill line", new BillItemDetail() { QuantityText = "0", SellingPriceText = "-3" },
                StringResource.Error_BillItemDetail_InvalidQuantity, StringResource.Error_BillItemDetail_InvalidSellingPrice);
        }

        [Theory]
        [MemberData(nameof(Mistakes))]
        public void EachRuleOfTheModelsGivesItsOwnMessageInTheOrderOfTheFields(string what, ModelBase model, string[] expected)
        {
            List<string> errors = new List<string>();

            bool valid = model.IsValid(ref errors);

            // Assert.True with a message is used so that a failure names the case and lists the
            // messages actually produced.
            Assert.True(expected.SequenceEqual(errors), what + ": " + String.Join(" | ", errors));
            // IsValid must return true exactly when no message was produced.
            Assert.Equal(expected.Length == 0, valid);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The array's order matches the theory's parameters: label, model, then the expected
        /// messages.
        /// </summary>
        private static object[] Case(string what, ModelBase model, params string[] expected)
        {
            return new object[] { what, model, expected };
        }

        /// <summary>
        /// The entities that every non-null predicate keeps, as the repositories chain them.
        /// </summary>
        private static IEnumerable<T> Select<T>(IEnumerable<T> entities, IEnumerable<Expression<Func<T, bool>>> predicates)
        {
            // Each predicate is compiled once here rather than once per entity. With no non-null
            // predicates, All is true for every entity, so everything is kept.
            List<Func<T, bool>> tests = predicates.Where(p => p != null).Select(p => p.Compile()).ToList();
            // ToList fixes the result, so later changes to the filter within a test do not alter
            // an earlier selection.
            return entities.Where(e => tests.All(t => t(e))).ToList();
        }

        private static Category NewCategory(long id, string name)
        {
            // Every category belongs to firm 1, the firm the item filter test selects.
            return new Category() { CategoryId = id, CategoryName = name, FirmId = 1 };
        }

        private static FYInfo NewYear(int startYear, int startMonth)
        {
            // The start day is fixed at 1, so the year runs from the first of startMonth in
            // startYear to the day before that date a year later.
            Firm firm = new Firm() { FYStartDay = 1, FYStartMonth = startMonth };
            return new FYInfo() { FYStartYear = startYear, Firm = firm };
        }

        #endregion
    }
}
