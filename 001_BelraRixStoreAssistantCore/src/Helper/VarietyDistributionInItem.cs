/*
 * Pairs a variety name with ordered, in-stock and sold quantities; equality and the hash code both
 * use only the Variety string.
 */
namespace BelraRix.StoreAssistant.Core.Helper
{
    using System;
    public class VarietyDistributionInItem: IEquatable<VarietyDistributionInItem>
    {
        public string Variety { get; set; }
        public double QuantityOrdered { get; set; }
        public double QuantityInStock { get; set; }
        public double QuantitySold { get; set; }

        #region IEquatable<VarietyDistributionInItem> Members

        /// <summary>
        /// Quantities are ignored: entries with Variety "Red" and quantities 5 and 9 compare equal.
        /// </summary>
        public bool Equals(VarietyDistributionInItem other)
        {
            if (this.Variety == other.Variety)
            {
                return true;
            }
            return false;
        }

        #endregion

        public override int GetHashCode()
        {
            return this.Variety == null ? 0 : this.Variety.GetHashCode();
        }

    }
}
