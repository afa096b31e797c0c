namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Globalization;

    /// <summary>
    /// Gives a Polyline the points of a shape: ObservableCollection of Point to PointCollection.
    /// </summary>
    internal class ObCollectionToPtCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PointCollection points = new PointCollection();
            if (value is ObservableCollection<Point> liste)
            {
                foreach (Point point in liste)
                {
                    points.Add(point);
                }
            }
            return points;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
