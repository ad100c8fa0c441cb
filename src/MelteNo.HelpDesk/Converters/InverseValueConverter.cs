/*
 * Both directions negate a bool, so two-way bindings work. Null or any value that is not a bool
 * converts to true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MelteNo.HelpDesk.Converters
{
    // true <-> false, e.g. IsEnabled bound to IsBusy.
    public class InverseValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
