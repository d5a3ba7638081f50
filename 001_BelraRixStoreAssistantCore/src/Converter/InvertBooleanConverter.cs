/*
 * Flips a boolean in both directions for data binding, so ConvertBack undoes what Convert did.
 */
using System;
using System.Windows.Data;

namespace BelraRix.StoreAssistant.Core.Converter
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InvertBooleanConverter : IValueConverter
    {
        #region <IValueConverter Members>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or not a bool; the parameter and
            // culture are ignored.
            bool v = (bool)value;
            return !v;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool v = (bool)value;
            return !v;
        }
        #endregion <IValueConverter Members>
    }
}
