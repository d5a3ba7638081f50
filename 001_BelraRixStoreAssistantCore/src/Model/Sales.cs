/*
 * Sales stores raw daily-style totals as doubles and rounds each one to two decimals only when it
 * is read. The setters keep full precision, so values accumulated by callers are not rounded
 * repeatedly. NetSale combines the rounded figures. DayWiseSales adds the Date the totals belong
 * to and a text form of it.
 */
using System;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class DayWiseSales : Sales
    {        
        public DayWiseSales()
            : base()
        { }

        public string DateText
        {
            // Date defaults to DateTime.MinValue if it is never set, and that value is what would
            // be formatted.
            get { return Date.ToStringInDDMMYYYYFormat(); }
        }
        public DateTime Date { get; set; }
    }
    public class Sales : ModelBase
    {
        protected double _sale;
        /// <summary>
        /// IncentivableSale is stored and rounded like the others but is not part of NetSale.
        /// </summary>
        protected double _incentivableSale;
        protected double _tax;
        protected double _discount;
        protected double _extraCharge;

        protected double _normalIncentive;
        protected double _specialIncentive;

        public double Sale
        {
            get { return Math.Round(_sale,2); }
            set { _sale = value; }
        }
        public double IncentivableSale
        {
            get { return Math.Round(_incentivableSale, 2); }
            set { _incentivableSale = value; }
        }
        public double Tax
        {
            get { return Math.Round(_tax, 2); }
            set { _tax = value; }
        }
        public double Discount
        {
            get { return Math.Round(_discount,2); }
            set { _discount = value; }
        }
        public double ExtraCharge
        {
            get { return Math.Round(_extraCharge, 2); }
            set { _extraCharge = value; }
        }
        public double NormalIncentive
        {
            get { return Math.Round(_normalIncentive, 2); }
            set { _normalIncentive = value; }
        }
        public double SpecialIncentive
        {
            get { return Math.Round(_specialIncentive, 2); }
            set { _specialIncentive = value; }
        }

        /// <summary>
        /// Returns the Net Sale
        /// i.e: Sale - (Tax + Discount + Incentive) + ExtraCharge
        /// </summary>
        public double NetSale
        {
            get 
            {
                // Works on the already rounded getters and rounds again, because adding rounded
                // doubles can leave binary fractions. For example, Sale 1000, incentives 20 + 5,
                // Discount 50, Tax 100 and ExtraCharge 10 give 1000 - 175 + 10 = 835.
                return Math.Round(((this.Sale - (this.NormalIncentive + this.SpecialIncentive + this.Discount + this.Tax)) + this.ExtraCharge),2);
            }
        }        
    }
}
