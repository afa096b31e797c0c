/*
 * Colors an expiration date for display. A DateTime, or a string that parses as one, turns crimson
 * when it is past or within thirty days from now and black when it is later. Anything else turns
 * gray, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using WeldaTix.Languages;

namespace WeldaTix.ViewModel.Converter
{
    public class ExpirationToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? date = null;

            switch (value)
            {
                case DateTime dt:
                    date = dt;
                    break;
                // Parsing uses the current thread culture, not the culture argument.
                case string str when DateTime.TryParse(str, out var parsed):
                    date = parsed;
                    break;
            }

            if (date is null) return Brushes.Gray;

            return (date <= DateTime.Now.AddDays(30)) ? Brushes.Crimson : Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
