/*
 * Shows a relative humidity as text with a fixed count of decimals and a " %" suffix, and turns
 * edited text back into a double. ConvertBack keeps only the text before the first '%' or space,
 * swaps a comma for a dot, parses in invariant culture, rounds to ChiffresApresVirgule digits and
 * keeps the result between HumiditeMin and HumiditeMax.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace WeldaTix.ViewModel.Converter
{
    internal class HumiditeConverter : IValueConverter
    {
        /// <summary>
        /// Nombre de chiffre après la virgule
        /// </summary>
        public static int ChiffresApresVirgule = 1;

        /// <summary>
        /// Humidité maximale accéptable
        /// </summary>
        public static double HumiditeMax = 100;

        /// <summary>
        /// Humidité minimale accéptable
        /// </summary>
        public static double HumiditeMin = 1;

        /// <summary>
        /// Humidité par défaut
        /// </summary>
        public static double HumiditeParDefaut = 0;

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 45 with one digit becomes "45.0 %".
            return (double.Parse(value.ToString().Replace(',', '.'),CultureInfo.InvariantCulture).ToString("F" + ChiffresApresVirgule.ToString(),CultureInfo.InvariantCulture)) +" %";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try {
                // Example: "45,25 %" gives "45,25", read as 45.25 and rounded to 45.2 by
                // Math.Round's default to-even rule; text starting with a space yields an empty
                // first piece and falls to the catch.
                double temp = double.Parse(value.ToString().Split(new char[] {'%',' '})[0].Replace(',', '.'), CultureInfo.InvariantCulture);
                temp = Math.Round(temp, ChiffresApresVirgule);
                if (temp > HumiditeMax)
                {
                    temp = HumiditeMax;
                }
                if (temp < HumiditeMin)
                {
                    temp = HumiditeMin;
                }
                return temp;
            }
            catch
            {
                // Any failure, including null input, returns HumiditeParDefaut, 0, without the
                // clamping applied above.
                return HumiditeParDefaut;
            }
        }
    }
}
