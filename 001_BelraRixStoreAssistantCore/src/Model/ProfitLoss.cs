using System;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// Profit or loss made on one item over a period. The amounts keep the raw value but read back
    /// rounded to two places, as in Purchase.
    /// </summary>
    public class ProfitLoss : ModelBase
    {
        #region Private fields

        protected double _soldStockQuantity;
        protected double _soldStockAmount;
        protected double _incentive;
        protected double _profitLossAmount;

        #endregion

        public Item Item { get; set; }

        #region Public Properties

        public double SoldStockQuantity
        {
            get { return Math.Round(this._soldStockQuantity, 2); }
            set { this._soldStockQuantity = value; }
        }

        public double SoldStockAmount
        {
            get { return Math.Round(this._soldStockAmount, 2); }
            set { this._soldStockAmount = value; }
        }

        /// <summary>
        /// Normal and special incentive paid on the item's sales.
        /// </summary>
        public double Incentive
        {
            get { return Math.Round(this._incentive, 2); }
            set { this._incentive = value; }
        }

        /// <summary>
        /// Positive for a profit, negative for a loss.
        /// </summary>
        public double ProfitLossAmount
        {
            get { return Math.Round(this._profitLossAmount, 2); }
            set { this._profitLossAmount = value; }
        }

        #endregion
    }
}
