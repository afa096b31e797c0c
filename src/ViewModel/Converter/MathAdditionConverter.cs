namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows.Data;
    using System.Globalization;

    /// <summary>
    /// Adds the double given as ConverterParameter to the bound double (marker offsets on the canvas).
    /// </summary>
    internal class MathAdditionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value + (double)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value - (double)parameter;
        }
    }
}
