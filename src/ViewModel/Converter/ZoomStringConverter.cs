namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;

    /// <summary>
    /// Converter ZoomStringConverter class. Permet d'afficher le pourcentage de zoom dans une
    /// textbox et de sauvegarder la valeur du pourcentage en double en enlevant le caractère %
    /// au ce caractère est manquant.
    /// </summary>
    internal class ZoomStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Only the first value is shown. The second must simply be present; otherwise the text is
        /// empty.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == null || values[1] == null || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return "";
            }
            // Same formatting as ZoomConverter: current culture with "%" appended.
            return ((double)values[0]).ToString() + "%";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            double valeurZoom;
            if (value != null)
            {
                string valueString = value as string;
                if (valueString != null)
                {
                    int position = valueString.IndexOf("%");
                    valeurZoom = Double.Parse(position >= 0 ? valueString.Substring(0, position) : valueString);
                }
                else
                {
                    valeurZoom = -1;
                }
            }
            else
            {
                valeurZoom = -1;
            }
            // Only the first source receives the parsed zoom. UnsetValue tells WPF to set nothing
            // on the second source. Null or non-string input gives -1.
            return new object[2] { valeurZoom, DependencyProperty.UnsetValue };
        }
    }
}
