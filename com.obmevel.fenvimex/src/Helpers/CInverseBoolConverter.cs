/*
 * Flips a bound boolean in both binding directions, and returns itself as a markup extension so
 * XAML can use it directly without declaring it as a resource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Helpers
{
    public class CInverseBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)value);
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Non-bool values, including null, go back to the source unchanged.
            if (value is bool)
            {
                return !((bool)value);
            }

            return value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
