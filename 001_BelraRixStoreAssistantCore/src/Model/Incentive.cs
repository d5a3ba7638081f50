/*
 * Holds sale and incentive amounts as doubles. The raw values stay in protected fields and are
 * rounded to two decimal places only when read. TotalIncentive adds the two already rounded
 * incentive amounts and rounds again, so it matches the sum of the figures as displayed. IsValid
 * reports every instance as valid, and GetValidationError returns null for any property.
 */
using System;
using System.Collections.Generic;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class Incentive : ModelBase
    {
        /// <summary>
        /// Setters keep full precision here, so derived classes can read the unrounded values.
        /// </summary>
        protected double _sale;
        protected double _incentivableSale;
        protected double _normalIncentive;
        protected double _specialIncentive;
        public double IncentivableSale
        {
            get
            {
                return Math.Round(_incentivableSale, 2);
            }
            set
            {
                _incentivableSale = value;
            }
        }

        public double Sale
        {
            get
            {
                return Math.Round(_sale, 2);
            }
            set
            {
                _sale = value;
            }
        }

        public double NormalIncentive
        {
            get
            {
                return Math.Round(_normalIncentive, 2);
            }
            set
            {
                _normalIncentive = value;
            }
        }

        public double SpecialIncentive
        {
            get
            {
                return Math.Round(_specialIncentive, 2);
            }
            set
            {
                _specialIncentive = value;
            }
        }

        public double TotalIncentive
        {
            get
            {
                // For example, incentives of 10.004 and 5.004 read as 10.00 and 5.00, giving 15.00
                // rather than the 15.01 that the raw sum of 15.008 would round to.
                return Math.Round(this.NormalIncentive + this.SpecialIncentive, 2);
            }
        }

        public override bool IsValid(ref System.Collections.Generic.List<string> errors)
        {
            return true;
        }

        protected override string GetValidationError(string propertyName)
        {
            return null;
        }
    }
}
