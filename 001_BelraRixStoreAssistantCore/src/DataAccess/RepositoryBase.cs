/*
 * Builds report rows for sales, incentives, purchases, profit and loss and low stock by querying a
 * LINQ to SQL data context and summing figures in memory. Each public report method opens its own
 * context on the lazily cached connection string and walks a period, a staff list or an item list.
 * The sales, incentive and profit reports read bills through the private GetBills, which trims
 * each bill's lines to the filter's lots. Errors are passed to the overridable HandleException
 * rather than thrown, so callers get whatever rows were built before a failure. Null filters raise
 * ArgumentNullException before any work, and an optional background worker receives progress
 * percentages and, where checked, ends a report early.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Data.Linq;
using System.Collections;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Base class for all repositories.
    /// </summary>
    public class RepositoryBase : IDisposable
    {
        #region Private fields.
        
        /// <summary>
        /// Holds the connection string once ConnectionString has been read the first time; null
        /// means it has not been fetched yet.
        /// </summary>
        private string _connectionString;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so instances come only from derived repositories; nothing is set up here
        /// because the connection string is fetched on first use.
        /// </summary>
        protected RepositoryBase()
        {
        }
        
        #endregion

        #region Protected properties.
        
        /// <summary>
        /// Every data context in this class is opened with this value, both in the report methods
        /// and in GetBills.
        /// </summary>
        protected string ConnectionString
        {
            get
            {
                // ConnectionManager is asked only once per instance; later reads return the cached
                // string, so a change in the manager after the first read is not seen by this
                // repository.
                if (_connectionString == null)
                    _connectionString = ConnectionManager.Instance.GetConnectionStringForWindowsAuthentication();

                return _connectionString;
            }
        }
        #endregion

        #region Protected methods.

        /// <summary>
        /// Every logging catch in this class calls this, so a derived repository can override it to
        /// change how report failures surface. The default reports the exception's message through
        /// the ReportException extension and returns, and the caller goes on with partial results.
        /// </summary>
        protected virtual void HandleException(Exception ex)
        {
            ex.ReportException(ex.Message);
        }

        #endregion

        #region Public methods.

        /// <summary>
        /// Returns one MonthWiseSales row per month of the financial year. Each row sums, over the
        /// chosen staff, the bills dated in that month: gross total, incentivable sale, tax,
        /// discount, extra charge, special lot incentive and each staff member's normal incentive.
        /// Once cancellation is pending, GetBills returns empty lists, so the remaining months are
        /// still added with zero totals.
        /// </summary>
        public IList<MonthWiseSales> GetMonthWiseSalesList(MonthWiseSalesFilter monthWiseSalesFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            // A null filter throws before any context is opened; null members inside the filter
            // are not checked here and end up in the outer catch.
            if (monthWiseSalesFilter == null)
                throw new ArgumentNullException("monthWiseSalesFilter");

            List<MonthWiseSales> monthWiseSalesList = new List<MonthWiseSales>();

            // This context serves only the staff lookups; bills are read through GetBills, which
            // opens its own context.
            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                DateTime startDate = new DateTime();
                DateTime endDate = new DateTime();

                //The start date and end date of financial year.
                startDate = monthWiseSalesFilter.FYInfo.StartDate.NullifyTimeComponant();
                // The first period runs from the financial-year start, with its time removed, to
                // whatever GetLastDayOfMonth returns for that start.
                endDate = GlobalUtilities.GetLastDayOfMonth(startDate);

                int totalSalesPerFinancialYear = 12; // 12 months is fixed hence hard coded
                // Integer division gives 100 / 12 = 8, so after twelve months the reported
                // progress reaches 96.
                int progressBarPerMonth = 100 / totalSalesPerFinancialYear;
                // Progress starts at one step because it is reported after a month is finished,
                // giving 8, 16 and so on up to 96.
                int progressBar = progressBarPerMonth;

                // A do-while, so at least one month is built even when the first period already
                // ends past the year end.
                do
                {
                    MonthWiseSales monthWiseSales = new MonthWiseSales();

                    monthWiseSales.StartDate = startDate;
                    monthWiseSales.EndDate = endDate;

                    //Add the aggregated corresponsding properties for each staff
                    foreach (long staffId in monthWiseSalesFilter.StaffIds)
                    {
                        Staff staff = null;
                        double normalIncentive = 0;
                        try
                        {
                            // Single throws when the id matches no row or several rows; the catch
                            // below turns either case into skipping this staff member for this
                            // month only. The lookup is repeated for every month.
                            staff = context.Staffs.Where(s => s.StaffId == staffId).Single();
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        // A filter for one staff member and one month; the financial year and the
                        // lot selection pass through unchanged, so GetBills trims each bill to the
                        // lines of the selected lots.
                        BillFilter funcBillFilter = new BillFilter();
                        funcBillFilter.FYInfo = monthWiseSalesFilter.FYInfo;
                        funcBillFilter.FromBillDate = monthWiseSales.StartDate;
                        funcBillFilter.ToBillDate = monthWiseSales.EndDate;
                        funcBillFilter.StaffIds = new List<long>() { staff.StaffId };
                        funcBillFilter.Lots = monthWiseSalesFilter.Lots;

                        List<Bill> bills = null;
                        try
                        {
                            // The same worker is passed down so that GetBills can stop reading
                            // bills when cancellation is pending.
                            bills = GetBills(funcBillFilter, ref backgroundWorker);

                            foreach (Bill bill in bills)
                            {
                                //Aggregate the various properties.
                                monthWiseSales.Sale += bill.GrossTotal;   //actual sale.
                                monthWiseSales.IncentivableSale += bill.IncentivableSale;
                                monthWiseSales.Tax += bill.TotalTax;
                                monthWiseSales.Discount += bill.TotalDiscount;
                                monthWiseSales.ExtraCharge += bill.TotalExtraCharge;

                                // Special incentive is added once per bill line whose lot is
                                // special: either the lot's flat amount, or its selling price
                                // times its gross rate. A line for a lot priced 400 at 5 percent
                                // adds 20 whatever the line quantity.
                                foreach (BillItemDetail billItemDetail in bill.BillItemDetails)
                                {
                                    Lot lot = billItemDetail.ItemVarietyDistributionDetail.Lot;
                                    if (lot.IsSpecial)
                                    {
                                        if (lot.IsFlatIncentive)
                                        {
                                            monthWiseSales.SpecialIncentive += lot.FlatIncentiveAmount;
                                        }
                                        else
                                        {
                                            monthWiseSales.SpecialIncentive += lot.SellingPrice * (lot.GrossIncentiveRate / 100.00);
                                        }
                                    }
                                }

                                //The formula must exclude the taxes and charges as the bill item details amount excludes the taxes and charges too.
                                normalIncentive += bill.IncentivableSale * (staff.IncentiveRate.Rate / 100.00);
                            }//Bill
                        }
                        catch (Exception ex)
                        {
                            // A failure while reading or summing this staff member's bills is
                            // reported and the staff loop goes on; totals already added to the row
                            // stay.
                            this.HandleException(ex);
                        }

                        // normalIncentive holds the sum of each bill's incentivable sale times
                        // this member's rate. For example, bills of 3000 and 2000 at rate 2 give
                        // 60 + 40 = 100. It is added even when the bill loop failed midway.
                        monthWiseSales.NormalIncentive += normalIncentive;
                    }//Staff loop

                    monthWiseSalesList.Add(monthWiseSales);

                    // The next period starts the day after the current end, with its time removed,
                    // and ends at the last day of that month.
                    startDate = endDate.AddDays(1).NullifyTimeComponant();
                    endDate = GlobalUtilities.GetLastDayOfMonth(startDate).NullifyTimeComponant();

                    // Progress is reported once per finished month, not per bill or per staff
                    // member.
                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(progressBar);

                    // The step is added after reporting, so the value sent for month n is 8 times
                    // n.
                    progressBar += progressBarPerMonth;
                } while (endDate <= GlobalUtilities.GetEndDateOfYear(monthWiseSalesFilter.FYInfo.StartDate.NullifyTimeComponant()));
            }
            catch (Exception ex)
            {
                // A failure outside the per-staff handling, such as a null FYInfo or StaffIds,
                // ends the loop; the months already added are returned.
                this.HandleException(ex);
            }

            return monthWiseSalesList;
        }

        /// <summary>
        /// Returns one DayWiseSales row for each day from FromDayWiseSalesDate to
        /// ToDayWiseSalesDate inclusive. Each row holds the same per-staff sums as the monthly
        /// report, but for bills dated that single day. When the from date is after the to date, no
        /// row is built and the list is empty.
        /// </summary>
        public IList<DayWiseSales> GetDayWiseSalesList(DayWiseSalesFilter dayWiseSalesFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (dayWiseSalesFilter == null)
                throw new ArgumentNullException("dayWiseSalesFilter");

            List<DayWiseSales> dayWiseSalesList = new List<DayWiseSales>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // The from date is advanced a day at a time and compared with the to date
                // including their time parts. A from date later in the day than the to date
                // therefore stops one day before the to date.
                DateTime fromDayWiseSalesDate = dayWiseSalesFilter.FromDayWiseSalesDate;
                DateTime toDayWiseSalesDate = dayWiseSalesFilter.ToDayWiseSalesDate;

                int totalNumberOfDays = 12;
                // The step is fixed at 100 / 12 = 8 whatever the range length, so progress rises
                // by 8 per day, for example 8, 16 and 24 for a three-day range.
                int progressBarPerDay = (int)(100 / totalNumberOfDays);
                int progressBar = progressBarPerDay;

                while (fromDayWiseSalesDate <= toDayWiseSalesDate)
                {
                    if (backgroundWorker != null)
                    {
                        // Cancellation is checked before each day and again before each bill. It
                        // returns only the days already added; the day in progress is dropped.
                        if (backgroundWorker.CancellationPending)
                            return dayWiseSalesList;
                    }

                    DayWiseSales dayWiseSales = new DayWiseSales();
                    dayWiseSales.Date = fromDayWiseSalesDate;

                    //Add the aggregated corresponsding properties for each staff
                    foreach (long id in dayWiseSalesFilter.StaffIds)
                    {
                        Staff staff = null;
                        double normalIncentive = 0;
                        try
                        {
                            // The lookup is the same as in the monthly report; an id that is
                            // missing or duplicated skips the staff member for that day only.
                            staff = context.Staffs.Where(s => s.StaffId == id).Single();
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        BillFilter funcBillFilter = new BillFilter();
                        funcBillFilter.FYInfo = dayWiseSalesFilter.FYInfo;
                        funcBillFilter.FromBillDate = fromDayWiseSalesDate;
                        // From and to are both the current day, so each bill query covers one day
                        // for one staff member.
                        funcBillFilter.ToBillDate = fromDayWiseSalesDate;
                        funcBillFilter.StaffIds = new List<long>() { staff.StaffId };
                        funcBillFilter.Lots = dayWiseSalesFilter.Lots;

                        List<Bill> bills = null;
                        try
                        {
                            bills = GetBills(funcBillFilter, ref backgroundWorker);

                            foreach (Bill bill in bills)
                            {
                                // Checking inside the bill loop lets a long day end early. The
                                // partly summed day is not added, because the return comes before
                                // the Add below.
                                if (backgroundWorker != null)
                                {
                                    if (backgroundWorker.CancellationPending)
                                        return dayWiseSalesList;
                                }

                                //Aggregate the various properties.
                                dayWiseSales.Sale += bill.GrossTotal;   //actual sale.
                                dayWiseSales.IncentivableSale += bill.IncentivableSale;
                                dayWiseSales.Tax += bill.TotalTax;
                                dayWiseSales.Discount += bill.TotalDiscount;
                                dayWiseSales.ExtraCharge += bill.TotalExtraCharge;

                                foreach (BillItemDetail billItemDetail in bill.BillItemDetails)
                                {
                                    Lot lot = billItemDetail.ItemVarietyDistributionDetail.Lot;
                                    if (lot.IsSpecial)
                                    {
                                        if (lot.IsFlatIncentive)
                                        {
                                            dayWiseSales.SpecialIncentive += lot.FlatIncentiveAmount;
                                        }
                                        else
                                        {
                                            dayWiseSales.SpecialIncentive += lot.SellingPrice * (lot.GrossIncentiveRate / 100.00);
                                        }
                                    }                                    
                                }

                                //The formula must exclude the taxes and charges as the bill item details amount excludes the taxes and charges too.
                                normalIncentive += bill.IncentivableSale * (staff.IncentiveRate.Rate / 100.00);
                            }//Bill
                        }
                        catch (Exception ex)
                        {
                            this.HandleException(ex);
                        }

                        // The per-bill normal incentive, as in the monthly report, is added even
                        // when the bill loop stopped on an error.
                        dayWiseSales.NormalIncentive += normalIncentive;
                    }//Staff loop

                    dayWiseSalesList.Add(dayWiseSales);

                    // AddDays keeps the time of day of the original from date, which keeps the
                    // comparison in the loop condition consistent.
                    fromDayWiseSalesDate = fromDayWiseSalesDate.AddDays(1);

                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(progressBar);

                    // The step is added after each day's report, so day n reports 8 times n.
                    progressBar += progressBarPerDay;
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-staff handling ends the loop, and the days already
                // added are returned.
                this.HandleException(ex);
            }

            return dayWiseSalesList;
        }

        /// <summary>
        /// Returns one MonthWiseIncentive row per month of the financial year. It walks the months
        /// as GetMonthWiseSalesList does, but sums only gross sale, incentivable sale, special
        /// incentive and normal incentive; tax, discount and extra charge are left out.
        /// </summary>
        public IList<MonthWiseIncentive> GetMonthWiseIncentiveList(MonthWiseIncentiveFilter monthWiseIncentiveFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (monthWiseIncentiveFilter == null)
                throw new ArgumentNullException("monthWiseIncentiveFilter");

            List<MonthWiseIncentive> monthWiseIncentiveList = new List<MonthWiseIncentive>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                DateTime startDate = new DateTime();
                DateTime endDate = new DateTime();

                //The start date and end date of financial year.
                startDate = monthWiseIncentiveFilter.FYInfo.StartDate.NullifyTimeComponant();
                endDate = GlobalUtilities.GetLastDayOfMonth(startDate);

                // As in the monthly sales report, the step is 100 / 12 = 8, so progress reaches 96
                // after twelve months.
                int totalSalesPerFinancialYear = 12; // 12 months is fixed hence hard coded
                int progressBarPerMonth = 100 / totalSalesPerFinancialYear;
                int progressBar = progressBarPerMonth;

                do
                {
                    MonthWiseIncentive monthWiseIncentive = new MonthWiseIncentive();

                    monthWiseIncentive.StartDate = startDate;
                    monthWiseIncentive.EndDate = endDate;

                    //Add the aggregated corresponsding properties for each staff
                    foreach (long staffId in monthWiseIncentiveFilter.StaffIds)
                    {
                        Staff staff = null;

                        try
                        {
                            // A staff id that matches no single row skips that member for this
                            // month.
                            staff = context.Staffs.Where(s => s.StaffId == staffId).Single();
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        BillFilter funcBillFilter = new BillFilter();
                        funcBillFilter.FYInfo = monthWiseIncentiveFilter.FYInfo;
                        funcBillFilter.FromBillDate = monthWiseIncentive.StartDate;
                        funcBillFilter.ToBillDate = monthWiseIncentive.EndDate;
                        funcBillFilter.StaffIds = new List<long>() { staff.StaffId };
                        funcBillFilter.Lots = monthWiseIncentiveFilter.Lots;

                        try
                        {
                            // bills is declared inside the try, so the normal incentive line below
                            // can use it. A failure inside GetBills is reported there and yields
                            // an empty list, which adds nothing.
                            List<Bill> bills = GetBills(funcBillFilter, ref backgroundWorker);

                            foreach (Bill bill in bills)
                            {
                                //Aggregate the various properties.
                                monthWiseIncentive.Sale += bill.GrossTotal;   //actual sale.
                                monthWiseIncentive.IncentivableSale += bill.IncentivableSale;

                                foreach (BillItemDetail billItemDetail in bill.BillItemDetails)
                                {
                                    Lot lot = billItemDetail.ItemVarietyDistributionDetail.Lot;
                                    if (lot.IsSpecial)
                                    {
                                        if (lot.IsFlatIncentive)
                                        {
                                            monthWiseIncentive.SpecialIncentive += lot.FlatIncentiveAmount;
                                        }
                                        else
                                        {
                                            monthWiseIncentive.SpecialIncentive += lot.SellingPrice * (lot.GrossIncentiveRate / 100.00);
                                        }
                                    }

                                }
                            }//Bill

                            // Each staff member's own incentivable sale at that member's rate.
                            monthWiseIncentive.NormalIncentive += (bills.Sum(b => b.IncentivableSale) * (staff.IncentiveRate.Rate / 100.00));
                        }
                        catch (Exception ex)
                        {
                            // A failure in the bill loop skips this member's normal incentive for
                            // the month entirely, while the sales and special incentive already
                            // summed remain in the row.
                            this.HandleException(ex);
                        }
                    }//Staff loop

                    monthWiseIncentiveList.Add(monthWiseIncentive);

                    // The next month begins the day after the current end, with time removed, and
                    // the loop ends once that month would finish past the year end.
                    startDate = endDate.AddDays(1).NullifyTimeComponant();
                    endDate = GlobalUtilities.GetLastDayOfMonth(startDate).NullifyTimeComponant();

                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(progressBar);

                    progressBar += progressBarPerMonth;
                } while (endDate <= GlobalUtilities.GetEndDateOfYear(monthWiseIncentiveFilter.FYInfo.StartDate.NullifyTimeComponant()));
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return monthWiseIncentiveList;
        }

        /// <summary>
        /// Returns one DayWiseIncentive row per day from FromDayWiseIncentiveDate to
        /// ToDayWiseIncentiveDate inclusive. Each row sums the chosen staff's bills of that day
        /// into gross sale, incentivable sale, special incentive and normal incentive, the last at
        /// each member's own rate.
        /// </summary>
        public IList<DayWiseIncentive> GetDayWiseIncentiveList(DayWiseIncentiveFilter dayWiseIncentiveFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (dayWiseIncentiveFilter == null)
                throw new ArgumentNullException("dayWiseIncentiveFilter");

            List<DayWiseIncentive> dayWiseIncentiveList = new List<DayWiseIncentive>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                DateTime fromDayWiseIncentiveDate = dayWiseIncentiveFilter.FromDayWiseIncentiveDate;
                DateTime toDayWiseIncentiveDate = dayWiseIncentiveFilter.ToDayWiseIncentiveDate;

                // The span between the two dates sets the progress step. A span of 1 to 100 whole
                // days gives that many steps; any other span, including zero or a negative span,
                // gives 100. For example, 10 days give a step of 10 and 250 days a step of 1.
                TimeSpan totalNumberOfDays = (toDayWiseIncentiveDate - fromDayWiseIncentiveDate);
                int totalIterations = 12;
                if (totalNumberOfDays.Days < 0)
                    totalIterations = 1;
                if (totalNumberOfDays.Days > 0 && totalNumberOfDays.Days <= 100)
                    totalIterations = totalNumberOfDays.Days;
                else
                    totalIterations = 100;
                int progressBarPerDay = (int)(100 / totalIterations);
                int progressBar = progressBarPerDay;

                // The loop compares full date-times, so an empty list results when the from date
                // is after the to date.
                while (fromDayWiseIncentiveDate <= toDayWiseIncentiveDate)
                {
                    // A pending cancellation returns the days finished so far; it is checked
                    // before each day and before each bill.
                    if (backgroundWorker != null)
                    {
                        if (backgroundWorker.CancellationPending)
                            return dayWiseIncentiveList;
                    }

                    DayWiseIncentive dayWiseIncentive = new DayWiseIncentive();
                    dayWiseIncentive.Date = fromDayWiseIncentiveDate;

                    //Add the aggregated corresponsding properties for each staff
                    foreach (long staffId in dayWiseIncentiveFilter.StaffIds)
                    {
                        Staff staff = null;

                        try
                        {
                            // A staff id that matches no single row, or several rows, skips that
                            // member for this day.
                            staff = context.Staffs.Where(s => s.StaffId == staffId).Single();
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        BillFilter funcBillFilter = new BillFilter();
                        funcBillFilter.FYInfo = dayWiseIncentiveFilter.FYInfo;
                        funcBillFilter.FromBillDate = fromDayWiseIncentiveDate;
                        // Both ends are the current day, so the query covers a single day.
                        funcBillFilter.ToBillDate = fromDayWiseIncentiveDate;
                        funcBillFilter.StaffIds = new List<long>() { staff.StaffId };
                        funcBillFilter.Lots = dayWiseIncentiveFilter.Lots;

                        try
                        {
                            List<Bill> bills = GetBills(funcBillFilter, ref backgroundWorker);

                            foreach (Bill bill in bills)
                            {
                                if (backgroundWorker != null)
                                {
                                    if (backgroundWorker.CancellationPending)
                                        return dayWiseIncentiveList;
                                }

                                //Aggregate the various properties.
                                dayWiseIncentive.Sale += bill.GrossTotal;   //actual sale.
                                dayWiseIncentive.IncentivableSale += bill.IncentivableSale;

                                foreach (BillItemDetail billItemDetail in bill.BillItemDetails)
                                {
                                    Lot lot = billItemDetail.ItemVarietyDistributionDetail.Lot;
                                    if (lot.IsSpecial)
                                    {
                                        if (lot.IsFlatIncentive)
                                        {
                                            dayWiseIncentive.SpecialIncentive += lot.FlatIncentiveAmount;
                                        }
                                        else
                                        {
                                            dayWiseIncentive.SpecialIncentive += lot.SellingPrice * (lot.GrossIncentiveRate / 100.00);
                                        }
                                    }

                                }
                            }//Bill

                            // Each staff member's own incentivable sale at that member's rate.
                            dayWiseIncentive.NormalIncentive += (bills.Sum(b => b.IncentivableSale) * (staff.IncentiveRate.Rate / 100.00));
                        }
                        catch (Exception ex)
                        {
                            // A failure here skips this member's normal incentive for the day,
                            // while the sale totals already added remain.
                            this.HandleException(ex);
                        }
                    }//Staff loop

                    dayWiseIncentiveList.Add(dayWiseIncentive);

                    // AddDays keeps the time of day, so every row's Date carries the from date's
                    // time part.
                    fromDayWiseIncentiveDate = fromDayWiseIncentiveDate.AddDays(1);

                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(progressBar);

                    progressBar += progressBarPerDay;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return dayWiseIncentiveList;
        }

        /// <summary>
        /// Returns one StaffWiseIncentive row per chosen staff member over the filter's date range.
        /// Each row sums gross sale, incentivable sale and special incentive from that member's
        /// bills, then sets the normal incentive from the incentivable total. A member whose lookup
        /// fails gets no row and no progress report.
        /// </summary>
        public IList<StaffWiseIncentive> GetStaffWiseIncentiveList(StaffWiseIncentiveFilter staffWiseIncentiveFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (staffWiseIncentiveFilter == null)
                throw new ArgumentNullException("staffWiseIncentiveFilter");

            List<StaffWiseIncentive> staffWiseIncentiveList = new List<StaffWiseIncentive>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                int totalIterations = staffWiseIncentiveFilter.StaffIds.Count;
                // An empty StaffIds makes this a division by zero; the outer catch reports it and
                // returns an empty list. With 3 staff the step is 100 / 3 = 33, so progress ends
                // at 99.
                int progressBarPerStaff = (int)(100 / totalIterations);
                int progressBar = progressBarPerStaff;

                foreach (long staffId in staffWiseIncentiveFilter.StaffIds)
                {
                    try
                    {
                        // Single throws on a missing or duplicated id, and the outer catch below
                        // skips to the next member.
                        Staff staff = context.Staffs.Where(s => s.StaffId == staffId).Single();

                        if (staff != null)
                        {
                            StaffWiseIncentive staffWiseIncentive = new StaffWiseIncentive();

                            staffWiseIncentive.Staff = staff;
                            List<long> staffIdList = new List<long>(){ staffWiseIncentive.Staff.StaffId };

                            BillFilter funcBillFilter = new BillFilter();
                            funcBillFilter.FYInfo = staffWiseIncentiveFilter.FYInfo;
                            funcBillFilter.FromBillDate = staffWiseIncentiveFilter.FromStaffWiseIncentiveDate;
                            funcBillFilter.ToBillDate = staffWiseIncentiveFilter.ToStaffWiseIncentiveDate;
                            funcBillFilter.StaffIds = staffIdList.ItemWiseCopy();
                            funcBillFilter.Lots = staffWiseIncentiveFilter.Lots;

                            try
                            {
                                // All bills of this member in the date range are read at once,
                                // trimmed to the selected lots' lines by GetBills.
                                List<Bill> bills = GetBills(funcBillFilter, ref backgroundWorker);
                                foreach (Bill bill in bills)
                                {
                                    staffWiseIncentive.Sale += bill.GrossTotal;   //actual sale.
                                    staffWiseIncentive.IncentivableSale += bill.IncentivableSale;

                                    foreach (BillItemDetail billItemDetail in bill.BillItemDetails)
                                    {
                                        Lot lot = billItemDetail.ItemVarietyDistributionDetail.Lot;
                                        if (lot.IsSpecial)
                                        {
                                            if (lot.IsFlatIncentive)
                                            {
                                                staffWiseIncentive.SpecialIncentive += lot.FlatIncentiveAmount;
                                            }
                                            else
                                            {
                                                staffWiseIncentive.SpecialIncentive += lot.SellingPrice * (lot.GrossIncentiveRate / 100.00);
                                            }
                                        }

                                    }
                                }//Bill

                                // The normal incentive is set once from the summed incentivable
                                // sale rather than summed per bill. For example, 8000 at rate 1.5
                                // gives 120.
                                staffWiseIncentive.NormalIncentive = (staffWiseIncentive.IncentivableSale * (staff.IncentiveRate.Rate / 100.00));

                                // The row is added only when every bill was summed without error;
                                // after a failure the row is skipped, but progress is still
                                // reported below.
                                staffWiseIncentiveList.Add(staffWiseIncentive);
                            }
                            catch (Exception ex)
                            {
                                this.HandleException(ex);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // This continue also skips the progress report and step, so the bar does
                        // not advance for a member whose lookup failed.
                        continue;
                    }

                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(progressBar);

                    progressBar += progressBarPerStaff;
                }//Staff loop
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return staffWiseIncentiveList;
        }

        /// <summary>
        /// Returns one Purchase row per distinct item among the filter's lots. Each row holds the
        /// ordered quantity and its cost, summed over that item's lots in the purchase date range.
        /// </summary>
        public IList<Purchase> GetPurchaseList(PurchaseFilter purchaseFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (purchaseFilter == null)
                throw new ArgumentNullException("purchaseFilter");

            List<Purchase> purchaseList = new List<Purchase>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                //Get all the item ids from the lots.
                ItemFilter itemFilter = new ItemFilter();
                // The firm and vendor ids are the only inputs set on this filter before its
                // LotPredicates are read below.
                itemFilter.FirmId = purchaseFilter.FYInfo.Firm.FirmId;                
                itemFilter.VendorIds = purchaseFilter.VendorIds;

                List<Item> itemIdList = new List<Item>();
                foreach (Lot lot in purchaseFilter.Lots)
                {
                    itemIdList.Add(lot.Item);
                }
                // Distinct removes items listed under several lots, by Item's own equality.
                itemIdList = itemIdList.Distinct().ToList();

                // 1 to 100 items give a step of 100 divided by the count, for example 7 items give
                // 14. No items, or more than 100, give a step of 1.
                int totalIterations = itemIdList.Count;
                if (itemIdList.Count < 0)
                    totalIterations = 1;
                if (itemIdList.Count > 0 && itemIdList.Count <= 100)
                    totalIterations = itemIdList.Count;
                else
                    totalIterations = 100;
                int progressBarPerItem = (int)(100 / totalIterations);
                int progressBar = progressBarPerItem;

                //Further filter via lots only if any lot selections by user
                if (itemFilter.LotPredicates.Count > 0)
                {
                    IQueryable<Lot> itemLots = null;
                    for (int i = 0; i < itemFilter.LotPredicates.Count; i++)
                    {
                        if (itemFilter.LotPredicates[i] != null)
                        {
                            if (itemLots == null)
                            {
                                itemLots = context.Lots.Where(itemFilter.LotPredicates[i]).Select(v => (v));
                            }
                            else
                            {
                                itemLots = itemLots.Where(itemFilter.LotPredicates[i]).Select(v => (v));
                            }
                        }
                    }

                    if (itemLots != null)
                    {
                        // Joining by ItemId runs the lot query and keeps only items with at least
                        // one lot passing the predicates. Distinct removes the repeats the join
                        // makes when an item has several such lots.
                        itemIdList = itemIdList.Join(itemLots, i => i.ItemId, l => l.ItemId, (i, l) => (i)).Distinct().ToList();
                    }
                }

                foreach (Item item in itemIdList)
                {
                    // A pending cancellation returns the purchase rows built so far, in item
                    // order.
                    if (backgroundWorker != null)
                    {
                        if (backgroundWorker.CancellationPending)
                            return purchaseList;
                    }

                    Purchase purchase = new Purchase();
                    purchase.Item = item;

                    //Calculate the total qty of this item.
                    LotFilter lotFilter = new LotFilter(Settings.Default.ExcludeHidden);
                    // The lot filter narrows the lots to this item, the financial year, the
                    // purchase date range and the chosen vendors.
                    lotFilter.ItemId = purchase.Item.ItemId;
                    lotFilter.FYInfo = purchaseFilter.FYInfo;
                    lotFilter.FromLotDate = purchaseFilter.FromPurchaseDate;
                    lotFilter.ToLotDate = purchaseFilter.ToPurchaseDate;
                    lotFilter.VendorIds = purchaseFilter.VendorIds;

                    try
                    {
                        // Only the lots of the chosen vendors are summed. Any failure in summing
                        // leaves the purchase with zero quantity and amount, and it is still added
                        // to the list.
                        var total = context.Lots.Where(lotFilter.Predicates[0]).Select(v => (v));
                        // A null VendorPredicate leaves lots of every vendor in the sum.
                        if (lotFilter.VendorPredicate != null)
                            total = total.Where(lotFilter.VendorPredicate);

                        foreach (Lot srcLot in total)
                        {
                            // Each lot adds its ordered quantity, and that quantity times its
                            // purchase price. For example, 10 ordered at 50 adds 10 to Quantity
                            // and 500 to Amount.
                            purchase.Quantity += srcLot.QuantityOrdered; //all stock gets stock by ordering.                            
                            purchase.Amount += (srcLot.QuantityOrdered * srcLot.PurchasePrice);                            
                        }
                    }
                    catch (Exception)
                    {
                    }
                    
                    // The row is added even when the summing failed, with whatever totals it
                    // reached.
                    purchaseList.Add(purchase);

                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(progressBar);

                    progressBar += progressBarPerItem;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return purchaseList;
        }

        /// <summary>
        /// Returns one ProfitLoss row per distinct item among the filter's lots. Each row is built
        /// from the bill lines of that item sold in the date range: the sold amount and quantity,
        /// the incentive on those lines, and the profit left after purchase cost and incentive.
        /// </summary>
        public IList<ProfitLoss> GetProfitLossList(ProfitLossFilter profitLossFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (profitLossFilter == null)
                throw new ArgumentNullException("profitLossFilter");

            List<ProfitLoss> profitLossList = new List<ProfitLoss>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                //Get all the item ids from the lots.
                ItemFilter itemFilter = new ItemFilter();
                itemFilter.FirmId = profitLossFilter.FYInfo.Firm.FirmId;
                itemFilter.VendorIds = profitLossFilter.VendorIds;
               
                List<Item> itemIdList = new List<Item>();
                foreach (Lot lot in profitLossFilter.Lots)
                {
                    itemIdList.Add(lot.Item);
                }
                // Items are made distinct by Item's equality before the progress step is set from
                // their count.
                itemIdList = itemIdList.Distinct().ToList();

                int totalIterations = itemIdList.Count;
                if (itemIdList.Count < 0)
                    totalIterations = 1;
                if (itemIdList.Count > 0 && itemIdList.Count <= 100)
                    totalIterations = itemIdList.Count;
                else
                    totalIterations = 100;
                // The step follows the same rule as the purchase report: 100 divided by a count of
                // 1 to 100, otherwise 1.
                int progressBarPerItem = (int)(100 / totalIterations);
                int progressBar = progressBarPerItem;

                //Further filter via lots only if any lot selections by user
                if (itemFilter.LotPredicates.Count > 0)
                {
                    IQueryable<Lot> itemLots = null;
                    for (int i = 0; i < itemFilter.LotPredicates.Count; i++)
                    {
                        if (itemFilter.LotPredicates[i] != null)
                        {
                            if (itemLots == null)
                            {
                                itemLots = context.Lots.Where(itemFilter.LotPredicates[i]).Select(v => (v));
                            }
                            else
                            {
                                itemLots = itemLots.Where(itemFilter.LotPredicates[i]).Select(v => (v));
                            }
                        }
                    }

                    if (itemLots != null)
                    {
                        // Only items with at least one lot passing every non-null lot predicate
                        // remain, each listed once.
                        itemIdList = itemIdList.Join(itemLots, i => i.ItemId, l => l.ItemId, (i, l) => (i)).Distinct().ToList();
                    }
                }

                foreach (Item item in itemIdList)
                {
                    // A pending cancellation returns the rows for the items already finished.
                    if (backgroundWorker != null)
                    {
                        if (backgroundWorker.CancellationPending)
                            return profitLossList;
                    }

                    ProfitLoss profitLoss = new ProfitLoss();
                    profitLoss.Item = item;

                    //Calculate the Incentive for the given lot from all bills from the given date
                    LotFilter lotFilter = new LotFilter(Settings.Default.ExcludeHidden);
                    lotFilter.ItemId = profitLoss.Item.ItemId;
                    lotFilter.FYInfo = profitLossFilter.FYInfo;
                    lotFilter.FromLotDate = profitLossFilter.FromProfitLossDate;
                    lotFilter.ToLotDate = profitLossFilter.ToProfitLossDate;

                    try
                    {
                        var lots = context.Lots.Where(lotFilter.Predicates[0]).Select(v => (v));

                        //Correctly deductioning costing of stock
                        BillFilter billFilter = new BillFilter();
                        billFilter.FYInfo = profitLossFilter.FYInfo;
                        billFilter.FromBillDate = profitLossFilter.FromProfitLossDate;
                        billFilter.ToBillDate = profitLossFilter.ToProfitLossDate;
                        billFilter.Lots = profitLossFilter.Lots;
                        try
                        {
                            // The bill filter has no staff list set, so all bills in the date
                            // range are loaded again for every item in the loop; its lot list
                            // keeps only the lines of the lots that the working mode admits.
                            List<Bill> bills = GetBills(billFilter, ref backgroundWorker);

                            // Every loaded bill is scanned for each item, so the lines of one bill
                            // can feed several item rows.
                            foreach (Bill bill in bills)
                            {
                                // The check inside the bill loop lets a long scan stop; the item
                                // in progress is not added.
                                if (backgroundWorker != null)
                                {
                                    if (backgroundWorker.CancellationPending)
                                        return profitLossList;
                                }

                                foreach (BillItemDetail billItemDetail in bill.BillItemDetails)
                                {
                                    Lot lot = billItemDetail.ItemVarietyDistributionDetail.Lot;
                                    // Lines whose lot is missing or belongs to another item are
                                    // passed over, so each row uses only its own item's lines.
                                    if (lot != null && billItemDetail.ItemVarietyDistributionDetail.Lot.Item.Equals(item))
                                    {
                                        // Amount and Quantity are the line totals. For a line of 2
                                        // units worth 1000 from a lot bought at 300 with 20
                                        // incentive, the profit added below is 1000 - (600 + 20) =
                                        // 380.
                                        profitLoss.SoldStockAmount += billItemDetail.Amount;
                                        profitLoss.SoldStockQuantity += billItemDetail.Quantity;

                                        ////First add the normal incentive, on an incentivable item only.
                                        double lineIncentive = lot.Item.IsIncentivable ? (billItemDetail.Amount * (bill.Staff.IncentiveRate.Rate / 100.00)) : 0;
                                        
                                        ////Now check if its a special lot.
                                        if (lot.IsSpecial)
                                        {
                                            if (lot.IsFlatIncentive)
                                            {
                                                lineIncentive += lot.FlatIncentiveAmount;
                                            }
                                            else
                                            {
                                                lineIncentive += lot.SellingPrice * (lot.GrossIncentiveRate / 100.00);
                                            }
                                        }
                                        // lineIncentive combines two parts. The normal part is the
                                        // line amount times the billing staff member's rate, on
                                        // incentivable items only; the special part is the lot's
                                        // flat or rate-based incentive. For example, an amount of
                                        // 1000 at rate 2 plus a flat 15 gives 35.
                                        profitLoss.Incentive += lineIncentive;

                                        // Only this line's own incentive is taken off its profit.
                                        profitLoss.ProfitLossAmount += ((billItemDetail.Amount - ((lot.PurchasePrice * billItemDetail.Quantity) + lineIncentive)));
                                    }
                                }//BillItemDetail                                
                            }//Bill
                        }
                        catch (Exception ex)
                        {
                            // A failure while reading or summing bills is reported, and the item
                            // keeps the sums reached so far.
                            this.HandleException(ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.HandleException(ex);
                    }                                       

                    // The row is added even after a failure, so every item that is not cancelled
                    // appears in the list.
                    profitLossList.Add(profitLoss);

                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(progressBar);

                    progressBar += progressBarPerItem;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return profitLossList;
        }

        /// <summary>
        /// Returns a StockAlert for each item of the firm, within the chosen categories, whose
        /// low-stock alert is on and whose stock is at or below its minimum.
        /// </summary>
        public IList<StockAlert> GetStockAlertList(StockAlertFilter stockAlertFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (stockAlertFilter == null)
                throw new ArgumentNullException("stockAlertFilter");

            List<StockAlert> stockAlertList = new List<StockAlert>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                ItemFilter itemFilter = new ItemFilter();
                itemFilter.FirmId = stockAlertFilter.Firm.FirmId; //only for this firm.
                foreach (long categoryId in stockAlertFilter.CategoryIds) //if any category is selected then just that category, otherwise if categoryIds is empty then all categories.
                    itemFilter.CategoryIds.Add(categoryId);

                // ToList loads all matching items at once, so the progress step can be set from
                // their count before the loop; only Predicates[0] is applied.
                List<Item> items = context.Items.Where(itemFilter.Predicates[0]).Select(v => (v)).ToList<Item>();
                int totalIterations = items.Count;
                if (items.Count < 0)
                    totalIterations = 1;
                if (items.Count > 0 && items.Count <= 100)
                    totalIterations = items.Count;
                else
                    totalIterations = 100;
                // 1 to 100 items give 100 divided by the count; none, or more than 100, give a
                // step of 1.
                int progressBarPerItem = (int)(100 / totalIterations);
                int progressBar = progressBarPerItem;

                foreach (Item item in items)
                {
                    if (backgroundWorker != null)
                    {
                        if (backgroundWorker.CancellationPending)
                            return stockAlertList;
                    }

                    // Stock equal to the minimum also raises an alert, for example 5 in stock with
                    // a minimum of 5.
                    if (item.IsLowStockAlert && item.QuantityInStock <= item.MinQtyForLowStockAlert)
                    {
                        Item tempItem = item;
                        // A foreach variable cannot be passed by ref, so a local copy of the
                        // reference is handed to StockAlert.
                        StockAlert stockAlert = new StockAlert(ref tempItem);
                        stockAlertList.Add(stockAlert);
                    }

                    // Progress is reported for every item, alerted or not.
                    if (backgroundWorker != null)                    
                        backgroundWorker.ReportProgress(progressBar);

                    progressBar += progressBarPerItem;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return stockAlertList;
        }

        /// <summary>
        /// Returns true as soon as one item passing the filter's first predicate has its alert on
        /// and its stock at or below the minimum. A failed query is reported and yields false.
        /// </summary>
        public bool CanShowLowStockAlerts(ref ItemFilter itemFilter)
        {
            bool showLowStockAlert = false;
            if (itemFilter == null)
                throw new ArgumentNullException("itemFilter");

            List<StockAlert> stockAlertList = new List<StockAlert>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Only Predicates[0] is applied, as in GetStockAlertList.
                List<Item> items = context.Items.Where(itemFilter.Predicates[0]).Select(v => (v)).ToList<Item>();
                foreach (Item item in items)
                {
                    if (item.IsLowStockAlert && item.QuantityInStock <= item.MinQtyForLowStockAlert)
                    {
                        showLowStockAlert = true;
                        // The loop stops at the first match, since one alert is enough for the
                        // answer.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return showLowStockAlert;
        }
        #endregion

        #region Private methods.

        /// <summary>
        /// Loads the bills matching billFilter on a fresh context and, when the filter names lots,
        /// trims each bill's lines to those lots; the report methods sum over the result.
        /// Predicates[0] must exist because it starts the query, and later predicates are chained
        /// only when not null. Cancellation or any failure returns an empty list, because
        /// funcResult is assigned only after the loop.
        /// </summary>
        private List<Bill> GetBills(BillFilter billFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            List<Bill> funcResult = new List<Bill>();

            try
            {
                // Each call uses its own context, so the bills and their lines come from a context
                // separate from the caller's staff lookups.
                StoreAssistantDataContext funcContext = new StoreAssistantDataContext(ConnectionString);

                IQueryable<Bill> bills = funcContext.Bills.Where(billFilter.Predicates[0]).Select(v => v);

                // Starting at index 1 avoids applying the first predicate twice; null slots are
                // skipped, so a filter may leave gaps.
                for (int i = 1; i < billFilter.Predicates.Count; i++)
                {
                    if (billFilter.Predicates[i] != null)
                    {
                        bills = bills.Where(billFilter.Predicates[i]).Select(v => v);
                    }
                }

                //Custom filter on lot wise
                List<Bill> funcBills = new List<Bill>(); //temporary holder object which will finally be assigned to funcResult.
                // When the filter names no lots, bills keep all their lines.
                if (billFilter.Lots.Count > 0)
                {
                    foreach (Bill bill in bills)
                    {
                        // Returning here gives back the still-empty funcResult, not the bills
                        // gathered so far.
                        if (backgroundWorker != null)
                        {
                            if (backgroundWorker.CancellationPending)
                                return funcResult;
                        }

                        Bill tempBill = bill;
                        try
                        {
                            EntitySet<BillItemDetail> tempBillItemDetails = tempBill.BillItemDetails;                            

                            // Lines are kept when Contains finds their lot in billFilter.Lots,
                            // evaluated in memory over the loaded lines. ToList runs before Clear,
                            // so the kept lines survive the set being emptied.
                            List<BillItemDetail> funcIgnoreBillItemDetails = tempBillItemDetails.Where(b => billFilter.Lots.Contains(b.ItemVarietyDistributionDetail.Lot)).ToList();
                            // After clearing and re-adding, callers see only the kept lines in
                            // bill.BillItemDetails.
                            tempBill.BillItemDetails.Clear();
                            foreach (BillItemDetail funcIgnoreBillItemDetail in funcIgnoreBillItemDetails)
                            {
                                tempBill.BillItemDetails.Add(funcIgnoreBillItemDetail);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // The bill is added even when trimming failed, holding whatever lines it
                        // had at that point.
                        funcBills.Add(tempBill);
                    }

                    // Assigned only after every bill is handled, which is why an early return or a
                    // failure yields an empty list.
                    funcResult = funcBills;
                }
                else
                {
                    foreach (Bill bill in bills)
                    {
                        // Same early return as the lot branch: the bills gathered so far are
                        // discarded.
                        if (backgroundWorker != null && backgroundWorker.CancellationPending)
                            return funcResult;

                        Bill tempBill = bill;
                        funcBills.Add(tempBill);
                    }

                    funcResult = funcBills;
                }
            }
            catch (Exception ex)
            {
                // A failure in building or running the query is reported, and the empty funcResult
                // is returned.
                this.HandleException(ex);
            }

            return funcResult;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Calls OnDispose, which does no work; the data contexts are local to each method, so this
        /// class holds nothing to release.
        /// </summary>
        public void Dispose()
        {
            this.OnDispose();
        }

        private void OnDispose()
        {
           
        }
        #endregion
    }
}
