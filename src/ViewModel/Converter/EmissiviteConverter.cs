/*
 * Formats an emissivity number for display with a fixed count of decimals, and reads edited text
 * back into a double that is rounded and kept within the allowed range. Both directions accept a
 * comma or a dot as decimal separator by turning commas into dots before an invariant-culture
 * parse. The static fields set the digits, bounds and fallback.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace WeldaTix.ViewModel.Converter
{
    internal class EmissiviteConverter : IValueConverter
    {
        /// <summary>
        /// Nombre de chiffre après la virgule
        /// </summary>
        public static int ChiffresApresVirgule = 3;

        /// <summary>
        /// Valeur maximal accéptable
        /// </summary>
        public static double EmissiviteMax = 1;

        /// <summary>
        /// Valeur minimale accéptable
        /// </summary>
        public static double EmissiviteMin = 0.01;

        /// <summary>
        /// Valeur par défaut
        /// </summary>
        public static decimal EmissiviteParDefaut = 1;

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 0.5 with 3 digits becomes "0.500".
            return double.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture).ToString("F" + ChiffresApresVirgule.ToString(), CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double temp = double.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                // Rounding comes before clamping; "0,0049" rounds to 0.005 and is then raised to
                // 0.01.
                temp = Math.Round(temp, ChiffresApresVirgule);
                if (temp > EmissiviteMax)
                {
                    temp = EmissiviteMax;
                }
                if (temp < EmissiviteMin)
                {
                    temp = EmissiviteMin;
                }
                return temp;
            }
            catch (Exception)
            {
                // Null or unparsable input returns EmissiviteParDefaut, a decimal of 1.
                return EmissiviteParDefaut;
            }
        }
    }
}
