namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;

    /// <summary>
    /// Converter ZoomConverter class. Permet d'afficher le pourcentage de zoom dans une
    /// textbox et de sauvegarder la valeur du pourcentage en double en enlevant le caractère %
    /// au ce caractère est manquant.
    /// </summary>
    internal class ZoomConverter : IValueConverter
    {
        /// <summary>
        /// Shows the zoom as a number followed by "%", e.g. 150 becomes "150%", using the current
        /// culture's separator. A value that is not a boxed double throws InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string zoomDisplay;
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return "";
            }
            zoomDisplay = ((double)value).ToString();
            zoomDisplay = zoomDisplay + "%";
            return zoomDisplay;
        }

        /// <summary>
        /// Text from the first "%" on is ignored, so "150%" and "150" both give 150. Null or
        /// non-string input gives -1. Parsing uses the current culture, and non-numeric text throws
        /// FormatException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double valeurZoom;
            if (value != null) {
                string valueString = value as string;
                if (valueString != null)
                {
                    int position = valueString.IndexOf("%");
                    valeurZoom = Double.Parse(position >= 0 ? valueString.Substring(0, position) : valueString);
                }
                else {
                    valeurZoom = -1;
                }
            }
            else {
                valeurZoom = -1;
            }

            return valeurZoom;
        }
    }
}
