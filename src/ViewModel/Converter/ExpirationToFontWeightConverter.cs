/*
 * Turns an expiration date into a font weight. A DateTime, or a string that parses as one, is bold
 * when it falls on or before thirty days from now, past dates included. A later date, null or an
 * unparsable value stays normal.
 */
using System.Windows.Data;
using System;
using System.Windows;
using System.Globalization;

namespace WeldaTix.ViewModel.Converter
{
    public class ExpirationToFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? date = null;

            switch (value)
            {
                case DateTime dt:
                    date = dt;
                    break;
                case string str when DateTime.TryParse(str, out var parsed):
                    date = parsed;
                    break;
            }

            if (date is null) return System.Windows.FontWeights.Normal;

            // The limit keeps the current time of day, so a date exactly thirty days ahead at
            // midnight is still bold.
            return (date <= DateTime.Now.AddDays(30)) ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
