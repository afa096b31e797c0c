using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WeldaTix.ViewModel.Converter
{
    /// <summary>
    /// Border of an image in the report's lists and explorer: highlighted when the selected path
    /// (value) is the item's own path (parameter), else transparent.
    /// </summary>
    public class StringCompareToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string chemin && parameter != null && chemin.Equals(parameter.ToString()))
            {
                return Brushes.DodgerBlue;
            }
            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
