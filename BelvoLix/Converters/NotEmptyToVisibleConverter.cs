/*
 * Binding converter that returns true when the bound value's string form contains any
 * non-whitespace character.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelvoLix.Converters
{
    public class NotEmptyToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // null, "" and "  " all give false. The number 0 gives true, because its string form
            // is "0".
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
