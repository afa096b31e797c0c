/*
 * Builds a graph title from a shape: a localized label from the report string resources, followed
 * by a space and the shape's name, with the label chosen by whether the shape is a surface or a
 * polyline.
 */
namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Text;
    using System.Windows.Data;
    using System.Globalization;
    using WeldaTix.ViewModel.Releve.FormesViewModel;
    using System.Resources;
    using System.Reflection;

    internal class GrapheNomConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // On va ici récupérer les ressources.
            ResourceManager rmRapport = new ResourceManager("WeldaTix.Ressources.StringsRapport", Assembly.GetExecutingAssembly());

            SurfaceViewModel surfaceTmp = value as SurfaceViewModel; PolylineViewModel polylineTmp = value as PolylineViewModel;
            if (surfaceTmp != null)
            {
                // Surfaces get the histogram label, and polylines below get the distribution
                // label.
                return rmRapport.GetString("StringRapportHistogramme") + " " + surfaceTmp.Nom;
            }
            else if (polylineTmp != null)
            {
                return rmRapport.GetString("StringFormatGrapheDistribution") + " " + polylineTmp.Nom;
            }
            // Any other value, including null, gives an empty title; the conversion is one-way,
            // since ConvertBack throws.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
