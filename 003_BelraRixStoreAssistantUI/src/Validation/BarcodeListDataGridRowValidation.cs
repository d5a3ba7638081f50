/*
 * Checks a data grid row as a whole: each item in the row's binding group that implements
 * IValidatable contributes its non-empty Error text, and the texts are joined into one failing
 * result.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Validation;
using System.Windows.Data;

namespace BelraRix.StoreAssistant.UI.Validation
{
    public class BarcodeListDataGridRowValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The cast needs the rule to receive a BindingGroup, as with row-level validation; any
            // other value throws an InvalidCastException.
            BindingGroup bindingGroup = (BindingGroup)value;
            StringBuilder error = null;

            // collect the errors reported by the items in the bindinggroup
            foreach (object item in bindingGroup.Items)
            {
                var validatableObj = item as IValidatable;
                if (validatableObj != null)
                {
                    if (!string.IsNullOrEmpty(validatableObj.Error))
                    {
                        if (error == null)
                            error = new StringBuilder();

                        // A separator goes only between messages, so errors "A" and "B" yield "A,
                        // B".
                        error.Append((error.Length != 0 ? ", " : "") + validatableObj.Error);
                    }
                }
            }

            if (error != null)
                return new ValidationResult(false, error.ToString());

            // if we made it this far, no item reported an error
            return ValidationResult.ValidResult;
        }
    }
}
