/*
 * Builds a DataSet whose report tables and columns are all declared in the constructor, using
 * small helpers that make string, double or explicitly typed columns. The constructor names the
 * set, then calls AddTable once per table; AddTable builds the DataTable, attaches its columns and
 * registers it in Tables. The table and column names here are the keys that callers look rows up
 * by, so renaming one changes what every lookup must spell. Most numeric columns are double;
 * SerialNumber and Code are int, and ItemCode is long.
 */
using System;
using System.Data;

namespace BelraRix.StoreAssistant.Core.Report.DataSet
{
    /// <summary>
    /// Carries report rows from the view models to the report forms. The view models fill the
    /// tables by name (Tables["Bills"].NewRow(), row["BillDate"] = ...), and the forms hand each
    /// table to its report template. Text columns take strings; number columns take the numbers
    /// the view models write.
    /// </summary>
    public class StoreAssistantDataSet : global::System.Data.DataSet
    {
        #region Constructors

        public StoreAssistantDataSet()
        {
            this.DataSetName = "StoreAssistantDataSet";

            AddTable("Bills",
                Text("BillDate"), Text("BillNumber"), Text("Staff"), Number("Discount"), Number("ExtraCharge"),
                Number("Tax"), Number("Amount"));

            // SerialNumber and ItemCode go through Column directly because they are neither string
            // nor double.
            AddTable("BillItemDetails",
                Column("SerialNumber", typeof(int)), Text("ItemDescription"), Column("ItemCode", typeof(long)),
                Number("Quantity"), Number("Rate"), Number("Amount"));

            // Also the table of the tax calculation list.
            AddTable("TaxCalculations",
                Text("TaxCode"), Text("NameOnBill"), Text("TaxName"), Number("TaxableAmount"), Number("TaxAmount"));

            AddTable("DayWiseIncentives",
                Text("Date"), Number("Sale"), Number("IncentivableSale"), Number("Incentive"), Number("SpecialIncentive"),
                Number("TotalIncentive"));

            AddTable("DayWiseSales",
                Text("Date"), Number("Sale"), Number("Tax"), Number("Discount"), Number("ExtraCharge"), Number("Incentive"),
                Number("SpecialIncentive"), Number("NetSale"));

            AddTable("Items",
                Text("ItemName"), Text("ShortCode"), Text("Category"), Number("LatestPurchasePrice"),
                Number("LatestSellingPrice"), Number("QuantityInStock"));

            AddTable("Lots",
                Text("Date"), Number("PurchasePrice"), Number("SellingPrice"), Text("Vendor"), Number("QuantityOrdered"),
                Number("QuantityInStock"), Number("QuantitySold"));

            AddTable("MonthWiseIncentives",
                Text("Month"), Number("Sale"), Number("IncentivableSale"), Number("Incentive"), Number("SpecialIncentive"),
                Number("TotalIncentive"));

            AddTable("MonthWiseSales",
                Text("Month"), Number("Sale"), Number("Tax"), Number("Discount"), Number("ExtraCharge"), Number("Incentive"),
                Number("SpecialIncentive"), Number("NetSale"));

            AddTable("ProfitLosses",
                Text("ItemName"), Text("ShortCode"), Number("SoldStockQuantity"), Number("SoldStockAmount"),
                Number("Incentive"), Number("ProfitLossAmount"));

            AddTable("Purchases",
                Text("ItemName"), Text("ShortCode"), Number("Quantity"), Number("Amount"));

            // Staffs and StaffWiseIncentives both have a Code column; column names only need to be
            // unique within one table.
            AddTable("Staffs",
                Text("StaffName"), Column("Code", typeof(int)), Number("IncentiveRate"), Text("Phone"));

            AddTable("StaffWiseIncentives",
                Text("Name"), Column("Code", typeof(int)), Number("Sale"), Number("IncentivableSale"), Number("IncentiveRate"),
                Number("Incentive"), Number("SpecialIncentive"), Number("TotalIncentive"));

            AddTable("Vendors",
                Text("VendorName"), Text("Address"), Text("Phone"));
        }

        #endregion

        #region Private Methods

        private void AddTable(string tableName, params DataColumn[] columns)
        {
            DataTable table = new DataTable(tableName);
            // AddRange keeps the array order, so each table's columns appear in the order written
            // in the constructor. Each helper call creates a fresh DataColumn, so no column
            // belongs to two tables, which the column collection would refuse.
            table.Columns.AddRange(columns);
            // Tables.Add throws DuplicateNameException if a table of the same name is already in
            // the set, so every name passed to AddTable must be different.
            this.Tables.Add(table);
        }

        private static DataColumn Column(string columnName, Type dataType)
        {
            return new DataColumn(columnName, dataType);
        }

        private static DataColumn Text(string columnName)
        {
            return Column(columnName, typeof(string));
        }

        /// <summary>
        /// Money, quantities and rates all share this double type, so whole quantities are stored
        /// as doubles as well.
        /// </summary>
        private static DataColumn Number(string columnName)
        {
            return Column(columnName, typeof(double));
        }

        #endregion
    }
}
