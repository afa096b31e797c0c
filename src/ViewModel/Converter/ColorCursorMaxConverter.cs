using WeldaTix.Model.Images;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace WeldaTix.ViewModel.Converter
{
    /// <summary>
    /// Picks the cursor colour for the maximum marker from the palette in values[0]; any other
    /// value gives red.
    /// </summary>
    class ColorCursorMaxConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must not be null, or GetType throws.
            if (values[0].GetType().IsEquivalentTo(typeof(e_Palette)))
            {
                e_Palette palette = (e_Palette)values[0];
                switch (palette)
                {
                    case e_Palette.PALETTE_BLACKFUSION:
                    case e_Palette.PALETTE_BLACK:
                        return new SolidColorBrush(Colors.Red);
                    case e_Palette.PALETTE_RAINBOW:
                        // Black on the rainbow palette; red on the others.
                        return new SolidColorBrush(Colors.Black);
                    default:
                        return new SolidColorBrush(Colors.Red);
                }
            }
            else
                return new SolidColorBrush(Colors.Red);

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
