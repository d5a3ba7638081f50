/*
 * Computes the tax due on a taxable amount from the attached Tax, rounding results to two
 * decimals; validation always passes, and equality compares only TaxId.
 */
using System;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class TaxCalculation : ModelBase, IEquatable<TaxCalculation>
    {
        #region Data Members

        protected double _taxableAmount;

        #endregion
        #region Properties

        public Tax Tax { get; set; }
        /// <summary>
        /// Only the getter rounds: a stored 150.004 reads back as 150.0, while TaxAmount still uses
        /// 150.004.
        /// </summary>
        public double TaxableAmount
        {
            get { return Math.Round(_taxableAmount, 2); }
            set { _taxableAmount = value; }
        }

        public double TaxAmount
        {
            get
            {
                double taxAmount = 0;
                taxAmount = _taxableAmount * (Tax.TaxRate / 100);
                return Math.Round(taxAmount, 2); ;
            }
        }

        #endregion
        #region ModelBase Overrides
        public override bool IsValid(ref List<string> errors) { return true; }

        #endregion
        /// <summary>
        /// Tax must be non-null on both objects, and so must other.
        /// </summary>
        public bool Equals(TaxCalculation other)
        {
            if (Tax.TaxId == other.Tax.TaxId)
                return true;
            else
                return false;
        }

        protected override string GetValidationError(string propertyName)
        {
            return null;
        }
    }
}
