using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core
{
    /// <summary>
    /// Constants, limits and helpers shared by Core and the UI. Values that the user chooses in
    /// Options are read from Core's Settings.
    /// </summary>
    public static class GlobalUtilities
    {
        #region Characters
        public const char Space = ' ';
        public const char Colon = ':';
        public const char SemiColon = ';';
        public const char Comma = ',';
        public const char FullStop = '.';
        public const char Hyphan = '-';
        public const char Underscore = '_';
        public const char BackSlash = '\\';
        public const char ForwardSlash = '/';
        public const char OpeningRoundBrace = '(';
        public const char ClosingRoundBrace = ')';
        public const char OpeningSquareBrace = '[';
        public const char ClosingSquareBrace = ']';
        public const char OpeningCurlyBrace = '{';
        public const char ClosingCurlyBrace = '}';
        public const char Ambsand = '&';
        public const char AtTheRate = '@';
        public const char AsterikChar = '*';
        public const char QuestionChar = '?';
        #endregion

        #region Texts
        public const string NewLine = "\r\n";
        public const string Asterik = "*";
        public const string Arrow = "->";
        public const string ListSeparator = ",";
        public const string TaxPrefix = "T";
        public const string PercentText = "%";
        public const string ID = "ID";
        public const string Name = "Name";
        public const string Key = "Key";
        public const string Email = "Email";
        public const string Address = "Address";
        public const string User = "Users";
        public const string LicenseFileName = "StoreAssistant";
        public const string LicenseFileExtension = "salf";
        #endregion

        #region Values and limits
        /// <summary>
        /// Marks a number that could not be read from its text.
        /// </summary>
        public const int InvalidNumber = -1;

        /// <summary>
        /// Marks a date that could not be read from its text.
        /// </summary>
        public static readonly DateTime InvalidDate = DateTime.MinValue;

        public const int DefaultStaffCode = 0;
        public const int DefaultTaxCode = 0;
        public const int MaxAllowedBillItems = 100;
        public const int MaxAllowedVarietyFeatures = 5;
        public const int MaxBillsToPrintInOneCommand = 10;

        /// <summary>
        /// Days the program may be used without a licence.
        /// </summary>
        public const int MaxEvaluationPeriode = 30;
        #endregion

        #region Report templates
        /// <summary>
        /// Page orientation of a report template.
        /// </summary>
        public enum PageOrientation
        {
            Portrait,
            Landscape
        }

        /// <summary>
        /// Page details of a report template, read from its name:
        /// Type_Width_Height_Orientation_LeftMargin_TopMargin, for example
        /// A4_8.27_11.69_Portrait_0_0 (width and height in inches, margins in hundredths of an
        /// inch).
        /// </summary>
        public class ReportTemplate
        {
            public string Type { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public PageOrientation PageOrientation { get; set; }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
        }

        /// <summary>
        /// Reads the page details from a template's name.
        /// </summary>
        public static ReportTemplate ExtractReportTemplateInformation(string templateName)
        {
            string[] parts = templateName.Split(Underscore);
            ReportTemplate reportTemplate = new ReportTemplate();
            reportTemplate.Type = parts[0];
            reportTemplate.Width = Convert.ToDouble(parts[1], CultureInfo.InvariantCulture);
            reportTemplate.Height = Convert.ToDouble(parts[2], CultureInfo.InvariantCulture);
            reportTemplate.PageOrientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), parts[3], true);
            reportTemplate.LeftMargin = Convert.ToInt32(parts[4], CultureInfo.InvariantCulture);
            reportTemplate.TopMargin = Convert.ToInt32(parts[5], CultureInfo.InvariantCulture);
            return reportTemplate;
        }

        /// <summary>
        /// The folder of one report kind's templates, under the installation folder.
        /// </summary>
        private static string GetTemplateFolder(string reportKind)
        {
            return GetInstallationPath() + "Templates" + Path.DirectorySeparatorChar + reportKind + Path.DirectorySeparatorChar;
        }

        public static string GetBillTemplateFolder() { return GetTemplateFolder("Bill"); }
        public static string GetBillListTemplateFolder() { return GetTemplateFolder("BillList"); }
        public static string GetDayWiseIncentiveListTemplateFolder() { return GetTemplateFolder("DayWiseIncentiveList"); }
        public static string GetDayWiseSalesListTemplateFolder() { return GetTemplateFolder("DayWiseSalesList"); }
        public static string GetItemListTemplateFolder() { return GetTemplateFolder("ItemList"); }
        public static string GetLotListTemplateFolder() { return GetTemplateFolder("LotList"); }
        public static string GetMonthWiseIncentiveListTemplateFolder() { return GetTemplateFolder("MonthWiseIncentiveList"); }
        public static string GetMonthWiseSalesListTemplateFolder() { return GetTemplateFolder("MonthWiseSalesList"); }
        public static string GetProfitLossListTemplateFolder() { return GetTemplateFolder("ProfitLossList"); }
        public static string GetPurchaseListTemplateFolder() { return GetTemplateFolder("PurchaseList"); }
        public static string GetStaffListTemplateFolder() { return GetTemplateFolder("StaffList"); }
        public static string GetStaffWiseIncentiveListTemplateFolder() { return GetTemplateFolder("StaffWiseIncentiveList"); }
        public static string GetTaxCalculationListTemplateFolder() { return GetTemplateFolder("TaxCalculationList"); }
        public static string GetVendorListTemplateFolder() { return GetTemplateFolder("VendorList"); }

        public static string GetDefaultBillTemplate() { return Settings.Default.BillTemplate; }
        public static string GetDefaultBillListTemplate() { return Settings.Default.BillListTemplate; }
        public static string GetDefaultDayWiseIncentiveListTemplate() { return Settings.Default.DayWiseIncentiveListTemplate; }
        public static string GetDefaultDayWiseSalesListTemplate() { return Settings.Default.DayWiseSalesListTemplate; }
        public static string GetDefaultItemListTemplate() { return Settings.Default.ItemListTemplate; }
        public static string GetDefaultLotListTemplate() { return Settings.Default.LotListTemplate; }
        public static string GetDefaultMonthWiseIncentiveListTemplate() { return Settings.Default.MonthWiseIncentiveListTemplate; }
        public static string GetDefaultMonthWiseSalesListTemplate() { return Settings.Default.MonthWiseSalesListTemplate; }
        public static string GetDefaultProfitLossListTemplate() { return Settings.Default.ProfitLossListTemplate; }
        public static string GetDefaultPurchaseListTemplate() { return Settings.Default.PurchaseListTemplate; }
        public static string GetDefaultStaffListTemplate() { return Settings.Default.StaffListTemplate; }
        public static string GetDefaultStaffWiseIncentiveListTemplate() { return Settings.Default.StaffWiseIncentiveListTemplate; }
        public static string GetDefaultTaxCalculationListTemplate() { return Settings.Default.TaxCalculationListTemplate; }
        public static string GetDefaultVendorListTemplate() { return Settings.Default.VendorListTemplate; }

        /// <summary>
        /// The names of the bill templates shipped in the bill template folder.
        /// </summary>
        public static List<string> GetBillTemplates()
        {
            return Directory.GetFiles(GetBillTemplateFolder(), "*.rdlc").Select(f => Path.GetFileNameWithoutExtension(f)).ToList();
        }

        /// <summary>
        /// The barcode label sizes that the barcode print window offers.
        /// </summary>
        public static List<string> GetBarcodeTemplates()
        {
            return new List<string>() { "Small", "Medium", "Large" };
        }

        public static string GetDefaultBarcodeTemplate()
        {
            return "Medium";
        }
        #endregion

        #region Printing options
        public static string GetDefaultBillPrinterName() { return Settings.Default.BillPrinterName; }
        public static string GetDefaultBarcodeLabelPrinterName() { return Settings.Default.BarcodeLabelPrinterName; }
        public static string GetNote1() { return Settings.Default.BillNote1; }
        public static string GetNote2() { return Settings.Default.BillNote2; }
        public static string GetNote3() { return Settings.Default.BillNote3; }
        public static string GetSignatureHeading() { return Settings.Default.SignatureHeading; }
        public static bool ShouldShowFirmName() { return Settings.Default.PrintFirmNameOnBill; }
        public static bool ShouldShowFirmAddress() { return Settings.Default.PrintFirmAddressOnBill; }
        public static bool IsEditableSellingPrice() { return Settings.Default.EditableSellingPrice; }
        public static int GetBarcodeLeftMargin() { return Settings.Default.BarcodeLeftMargin; }
        public static int GetBarcodeTopMargin() { return Settings.Default.BarcodeTopMargin; }
        #endregion

        #region Folders
        /// <summary>
        /// The program's folder, ending with a separator.
        /// </summary>
        public static string GetInstallationPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The user guide, shipped in the program's folder.
        /// </summary>
        public static string GetUserGuidePath()
        {
            return GetInstallationPath() + "StoreAssistantHelp.xps";
        }

        /// <summary>
        /// The folder for temporary barcode images, ending with a separator.
        /// </summary>
        public static string GetTemporaryBarcodeFolder()
        {
            return Path.GetTempPath();
        }
        #endregion

        #region Dates and months
        /// <summary>
        /// Reads a date typed as DD/MM/YYYY; null when the text is no such date.
        /// </summary>
        public static DateTime? GetDateFromText(string text)
        {
            DateTime date;
            if (DateTime.TryParseExact(text, DateTimeExtension.DDMMYYYYFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        public static DateTime GetEndDateOfYear(DateTime fyStartDate)
        {
            return fyStartDate.GetEndDateOfYear();
        }

        public static DateTime GetLastDayOfMonth(DateTime date)
        {
            return date.GetLastDayOfMonth();
        }

        /// <summary>
        /// The English name of a month (1 to 12); empty for any other number.
        /// </summary>
        public static string GetMonthText(int month)
        {
            if (month < 1 || month > 12)
            {
                return String.Empty;
            }
            return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month);
        }

        /// <summary>
        /// The number (1 to 12) of a month named in English; 0 when the text names no month.
        /// </summary>
        public static int GetMonthNumber(string monthText)
        {
            for (int month = 1; month <= 12; month++)
            {
                if (String.Equals(GetMonthText(month), monthText, StringComparison.OrdinalIgnoreCase))
                {
                    return month;
                }
            }
            return 0;
        }

        /// <summary>
        /// Whether the day exists in the month in every year; 29 February does not.
        /// </summary>
        public static bool IsValidDayMonth(int month, int day)
        {
            return month >= 1 && month <= 12 && day >= 1 && day <= DateTime.DaysInMonth(2001, month);
        }
        #endregion

        #region Other helpers
        /// <summary>
        /// Joins the lines into one text, one line each.
        /// </summary>
        public static string CreateSingleString(List<string> lines)
        {
            return String.Join(NewLine, lines);
        }

        /// <summary>
        /// The lot and the variety values of one entry of a lot's variety distribution.
        /// </summary>
        public static VarietyDistribution ItemVarietyDistributionDetailToVarietyDistribution(ItemVarietyDistributionDetail itemVarietyDistributionDetail, RepositoryManager repositoryManager)
        {
            VarietyDistribution varietyDistribution = new VarietyDistribution();
            varietyDistribution.Lot = repositoryManager.LotRepository.GetLot(itemVarietyDistributionDetail.LotId);
            ObservableCollection<VarietyValue> varietyValueList = new ObservableCollection<VarietyValue>();
            foreach (long varietyValueId in itemVarietyDistributionDetail.VarietyValueCombination)
            {
                varietyValueList.Add(repositoryManager.VarietyValueRepository.GetVarietyValue(varietyValueId));
            }
            varietyDistribution.VarietyValueList = varietyValueList;
            return varietyDistribution;
        }
        #endregion
    }
}
