using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// One row of the barcode list: a variety distribution of a lot, the code printed on its
    /// labels and how many labels to print.
    /// </summary>
    public class Barcode : ModelBase
    {
        #region Constructors

        public Barcode(ref VarietyDistribution varietyDistribution)
        {
            this.VarietyDistribution = varietyDistribution;
        }

        #endregion

        #region Properties

        public VarietyDistribution VarietyDistribution { get; private set; }

        /// <summary>
        /// The code encoded in the barcode: the id of the item variety distribution detail.
        /// </summary>
        public long ItemCode { get; set; }

        /// <summary>
        /// Number of labels to print; 0 prints none.
        /// </summary>
        public int BarcodeQuantity { get; set; }

        #endregion

        #region Validation

        /// <summary>
        /// Adds this row's errors to the list without clearing it, because the barcode list
        /// collects the errors of all rows in one list.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            string error = ValidateValue(StringResource.Quantity, BarcodeQuantity, 0);
            if (error != null)
            {
                errors.Add(error);
                return false;
            }

            return true;
        }

        #endregion
    }
}
