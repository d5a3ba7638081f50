/*
 * Represents one purchase of an item as a model object. Amount and quantity are kept at full
 * precision in protected fields, and both getters return them rounded to two decimal places.
 */
using System;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using System.Xml.Serialization;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class Purchase : ModelBase
    {
        #region Private fields

        protected double _amount;
        protected double _quantity;

        #endregion

        public Item Item { get; set; }

        #region Public Properties

        // Returns the amount of the purchase.
        public double Amount
        {
            get
            {
                // Rounding happens only on read, so a stored 3.14159 comes back as 3.14 while the
                // field keeps the unrounded value.
                return Math.Round(this._amount, 2);
            }
            set
            {
                this._amount = value;
            }
        }

        // Returns the quantity of the purchase.
        public double Quantity
        {
            get
            {
                return Math.Round(this._quantity, 2);
            }
            set
            {
                this._quantity = value;
            }
        }

        #endregion
    }
}
