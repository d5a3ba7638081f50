/*
 * Row-level WPF validation rule: it receives the row's BindingGroup, asks every bound item that
 * implements IValidatable for its Error text, and joins the non-empty messages into one failing
 * result.
 */
namespace BelraRix.StoreAssistant.UI.Validation
{
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Text;
    using BelraRix.StoreAssistant.Core.Validation;

    /// <summary>
    /// Validation for List Item DataGrid. 
    /// </summary>
    public class BillItemListDataGridRowValidation : ValidationRule
    {        

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A direct cast, so using this rule on a single binding instead of a binding group
            // throws InvalidCastException.
            BindingGroup group = (BindingGroup)value;
            // Stays null until the first error, so a row without errors never builds a string and
            // returns ValidResult.
            StringBuilder error = null;

            foreach (var item in group.Items)
            {
                IValidatable validatable = item as IValidatable;

                if (validatable != null && !string.IsNullOrEmpty(validatable.Error))
                {
                    if (error == null)
                    {
                        error = new StringBuilder();
                    }
                    // Adds the separator only between messages, so errors "A" and "B" give "A, B".
                    error.Append((error.Length != 0 ? ", " : "") + validatable.Error);
                }
            }

            if (error != null)
            {
                return new ValidationResult(false, error.ToString());
            }

            return ValidationResult.ValidResult;
        }
    }
}
