/*
 * Chooses the text for a quantity button: a minus sign when the bound count is above one,
 * otherwise the delete icon.
 */
using System;
using System.Globalization;
using BelvoLix.MaterialDesign;
using Xamarin.Forms;

namespace BelvoLix.Converters
{
    public class RemoveDeleteIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // null is treated as 0. A count of 2 gives "-", while 1 or 0 gives Icons.Delete. A
            // non-numeric string makes Convert.ToInt32 throw.
            return System.Convert.ToInt32(value ?? 0) > 1 ? "-" : Icons.Delete;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
