using WeldaTix.Model.Images;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace WeldaTix.ViewModel.Converter
{
    /// <summary>
    /// Picks the cursor colour for the minimum marker from the palette in values[0].
    /// </summary>
    class ColorCursorMinConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0].GetType().IsEquivalentTo(typeof(e_Palette)))
            {
                e_Palette palette = (e_Palette)values[0];
                switch (palette)
                {
                    
                    case e_Palette.PALETTE_BLACKFUSION:
                    case e_Palette.PALETTE_BLACK:
                        // Cyan-like colour on the black palettes, white on rainbow, pure green
                        // otherwise.
                        return new SolidColorBrush() { Color = Color.FromArgb(255, 57, 236, 251) };
                    case e_Palette.PALETTE_RAINBOW:
                        return new SolidColorBrush(Colors.White);
                    default:
                        return new SolidColorBrush() { Color = Color.FromArgb(255, 0,255,0) };
                }
            }
            else
                return new SolidColorBrush(Colors.Green);

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
