/*
 * Turns a Couleur into a SolidColorBrush for display, and turns a WPF Color back into a Couleur,
 * so views can bind to palette colours held by the model.
 */
namespace WeldaTix.ViewModel.Converter
{
    using WeldaTix.Model.Images;
    using System;
    using System.Windows.Data;
    using System.Windows.Media;

    public class ColorToSolidColorBrushValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as-cast to a nullable Couleur yields no value for any other type, which sends
            // the call to the exception below.
            Couleur? colorFromPalette = value as Couleur?;

            if (colorFromPalette.HasValue)
            {
                // Color.FromRgb builds an opaque colour, so the Couleur alpha is not carried into
                // the brush.
                return new SolidColorBrush(Color.FromRgb(colorFromPalette.Value.R, colorFromPalette.Value.G, colorFromPalette.Value.B));
            }
            else
            {
                throw new InvalidOperationException("Unsupported type [" + value.GetType() + "]");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush colorBrush = new SolidColorBrush((Color)value);

            if (colorBrush != null)
            {
                return new Couleur() { A = colorBrush.Color.A, R = colorBrush.Color.R, G = colorBrush.Color.G, B = colorBrush.Color.B };
            }
            else
            {
                throw new InvalidOperationException("Unsupported type [" + value.GetType() + "]");
            }
        }
    }
}
