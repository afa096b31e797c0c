namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Globalization;
    using System.Resources;
    using System.Windows.Data;

    /// <summary>
    /// Converter TransmittanceConverter class. Permet d'afficher le pourcentage de transmittance dans une
    /// textbox.
    /// </summary>
    class TransmittanceConverter : IValueConverter
    {
        /// <summary>
        /// These static fields are shared by display and entry. Changing them changes both the text
        /// shown and the rounding and clamping applied to typed values.
        /// </summary>
        public static int ChiffresApresVirgule = 2;

        public static double TransmittanceMin = 0.01;

        public static double TransmittanceParDefaut = 1.00;
        /// <summary>
        /// Convertit un double en une chaine de caractère pour l'affichage dans une textbox.
        /// </summary>
        /// <param name="value">objet a convertir</param>
        /// <param name="targetType">type cible(non utilisé)</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>le double converti</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The incoming value may print with a comma under the current culture, hence the
            // replace. Output always uses a dot, e.g. 0.5 shows as "0.50".
            double transmittance = double.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
            return transmittance.ToString("F" + ChiffresApresVirgule.ToString(), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Converti une string en un double
        /// </summary>
        /// <param name="value">objet a convertir</param>
        /// <param name="targetType">type cible(non utilisé)</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>le double converti</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            try 
            {
                double transmittance = double.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                // Rounding comes before clamping, so 0.004 rounds to 0 and is then raised to the
                // 0.01 minimum.
                transmittance = Math.Round(transmittance, ChiffresApresVirgule);
                
                // Entries are clamped to [0.01, 1.00]. For example, 1.5 becomes 1.
                if (transmittance > TransmittanceParDefaut)
                    transmittance = TransmittanceParDefaut;
                if (transmittance < TransmittanceMin)
                    transmittance = TransmittanceMin;

                return transmittance;
            } 
            catch 
            {
                // Null or unparsable text resets the value to 1.00 instead of reporting an error.
                return TransmittanceParDefaut;
            }
        }
    }
}
