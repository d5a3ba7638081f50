using System;
using System.Windows.Data;

namespace BelraRix.StoreAssistant.Core.Converter
{
    /// <summary>
    /// Converter for debugging XAML through binding. Passes the bound
    /// value through unchanged, in both directions.
    /// </summary>
    public class DebugConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The value passes through untouched in both directions, giving a place to break on a
        /// binding. targetType, parameter and culture are ignored.
        /// </summary>
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
