using System;
using System.Globalization;
using Xamarin.Forms;

namespace MelteNo.HelpDesk.Converters
{
    // A colour given as text ("#RRGGBB") to a Color, e.g. a response row's ResponseMainAreaColor.
    public class StringToColorConverter : IValueConverter
    {
        /// <summary>
        /// Null, empty or non-string input gives Color.Default. Any other string is parsed by
        /// Color.FromHex. ConvertBack is one-way.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            string.IsNullOrEmpty(value as string) ? Color.Default : Color.FromHex((string)value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
