/*
 * Shows an element when a bound boolean is false and collapses it when it is true; converting back
 * is not supported.
 */
using System.Windows.Data;
using System;
using System.Windows;
using System.Globalization;

namespace WeldaTix.ViewModel.Converter
{
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
                return b ? Visibility.Collapsed : Visibility.Visible;

            // Null or any non-boolean value also collapses.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
