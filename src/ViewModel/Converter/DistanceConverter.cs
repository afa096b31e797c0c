namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;

    /// <summary>
    /// Classe convertisseur pour la distance.
    /// </summary>
    class DistanceConverter : IValueConverter
    {
        /// <summary>
        /// These static fields are shared by display and entry. DistanceMin and DistanceMax match
        /// the bounds checked by DistanceValidationRule.
        /// </summary>
        public static int ChiffresApresVirgule = 2;

        public static double DistanceMax = 1000;
        public static double DistanceMin = 0.01;

        public static decimal DistanceParDefaut = 5;

        /// <summary>
        /// Convertit un double en une chaine de caractère pour l'affichage dans une textbox.
        /// </summary>
        /// <param name="value">objet a convertir</param>
        /// <param name="targetType">type cible(non utilisé)</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>chaine de caractère crée a parti du nombre </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double valueDouble = double.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
            // Any non-zero LengthUnit shows feet while the stored value stays in metres. For
            // example, 5 m shows as "16.40 ft".
            if (((App)Application.Current).LengthUnit != 0)
            {
                valueDouble /= 0.3048;
                return valueDouble.ToString("F" + ChiffresApresVirgule.ToString(), CultureInfo.InvariantCulture) + " ft";
            }
            else
            {
                return valueDouble.ToString("F" + ChiffresApresVirgule.ToString(), CultureInfo.InvariantCulture) + " m";
            }
        }

        /// <summary>
        /// Converti une string en un double
        /// </summary>
        /// <param name="value">objet a convertir</param>
        /// <param name="targetType">type cible(non utilisé)</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>le double converti en mètres</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string unit = null;

                // Letters are searched case-insensitively, and an "M" anywhere wins over an "F".
                int position = value.ToString().ToUpper().IndexOf('M');
                if (position == -1)
                {
                    position = value.ToString().ToUpper().IndexOf('F');
                }

                // With no unit letter typed, the text of the application's LengthUnit setting is
                // compared with "F" below.
                if (position == -1)
                {
                    unit = ((App)Application.Current).LengthUnit.ToString();
                }
                else
                {
                    unit = value.ToString().ToUpper().Substring(position, 1);
                }

                // The number is everything before the first M, F or space. For example, "10 ft"
                // gives 10, which becomes 3.048 m.
                double valueDouble = double.Parse(value.ToString().ToUpper().Split(new char[] { 'M', 'F', ' ' })[0].Replace(',', '.'), CultureInfo.InvariantCulture);

                if (unit == "F")
                {
                    valueDouble *= 0.3048;
                }

                // Clamping happens after the feet conversion, so the limits apply in metres. For
                // example, "5000 ft" is 1524 m and becomes 1000.
                if (valueDouble > DistanceMax)
                {
                    valueDouble = DistanceMax;
                }
                if (valueDouble < DistanceMin)
                {
                    valueDouble = DistanceMin;
                }
                return valueDouble;
            }
            catch
            {
                // Any parse failure, including null input, returns the default of 5 as a boxed
                // decimal.
                return DistanceParDefaut;
            }
        }
    }
}
