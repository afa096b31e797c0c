/*
 * Computes a Thickness whose sides are percentages of an image width, so margins scale with the
 * shown image. It expects six bound values: a set width, the actual width, then the left, top,
 * right and bottom percentages.
 */
namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;

    internal class MarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any of the six values is null or not yet set, a zero margin is returned before
            // any parsing.
            for (int i = 0; i < 6; i++)
            {
                if (values[i] == null || values[i] == DependencyProperty.UnsetValue)
                {
                    return new Thickness(0, 0, 0, 0);
                }
            }
            double paramImgWidth = double.Parse(values[0].ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
            double actualImgWidth = double.Parse(values[1].ToString().Replace(',', '.'), CultureInfo.InvariantCulture);

            double left = double.Parse(values[2].ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
            double up = double.Parse(values[3].ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
            double right = double.Parse(values[4].ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
            double down = double.Parse(values[5].ToString().Replace(',', '.'), CultureInfo.InvariantCulture);


            // The smaller width is the base: with widths 800 and 400 and left 10, the left margin
            // is 10 * 400 / 100 = 40.
            double imgwidth = Math.Min(paramImgWidth, actualImgWidth);
            // A zero width would scale every side to zero, so the percentages are returned
            // unscaled.
            if (imgwidth == 0)
            {
                return new Thickness(left, up, right, down);
            }

            return new Thickness(left * imgwidth / 100, up * imgwidth / 100,
                right * imgwidth / 100, down * imgwidth / 100);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
