/*
 * Holds a temperature in degrees Celsius, converts it to Fahrenheit and Kelvin, and provides a WPF
 * converter that shows values in the application's chosen unit. Temperature stores a single
 * Celsius value; its constructors reject readings below absolute zero, and its ToString overloads
 * pick the unit from a format letter G, C, F or K and the number layout from a separate numeric
 * format. TemperatureConverter.Convert clamps a Celsius value and formats it through Temperature.
 * ConvertBack reads a unit letter from the typed text, builds a Temperature in that unit and
 * returns its Celsius value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace WeldaTix.ViewModel.Converter
{
    public class Temperature :IFormattable
    {
        /// <summary>
        /// The Celsius value; Fahrenheit and Kelvin are computed from it on each read.
        /// </summary>
        decimal temp;

        public Temperature(decimal temperature)
        {
            // -273.15 °C is absolute zero; that value itself is accepted.
            if(temperature <-273.15M)
            {
                throw new ArgumentOutOfRangeException(string.Format("{0} is less than absolute zero.", temperature));
            }

            temp = temperature;
        }

        /// <summary>
        /// Reads the temperature in the unit named by format and stores it in Celsius; a null or
        /// empty format means Celsius, and the letter is matched regardless of case.
        /// </summary>
        public Temperature(string format, decimal temperature)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "G";
            }

            switch (format.ToUpperInvariant())
            {
                case "G":
                case "C":
                    if (temperature < -273.15M)
                    {
                        throw new ArgumentOutOfRangeException(string.Format("{0} is less than absolute zero.", temperature));
                    }
                    temp = temperature;
                    break;
                case "F":
                    // Example: 212 °F gives (212 - 32) / 1.8 = 100 °C; the check uses the
                    // converted value, so -459.67 °F is the lowest accepted.
                    if ((temperature - 32) / 1.8M < -273.15M)
                    {
                        throw new ArgumentOutOfRangeException(string.Format("{0} is less than absolute zero.", temperature));
                    }
                    temp = (temperature - 32) / 1.8M;
                    break;
                case "K":
                    // Kelvin starts at absolute zero, so only negatives are rejected; 300 K is
                    // stored as 26.85 °C.
                    if (temperature < 0M)
                    {
                        throw new ArgumentOutOfRangeException(string.Format("{0} is less than absolute zero.", temperature));
                    }
                    temp = temperature - 273.15M;
                    break;
                default:
                    throw new FormatException(string.Format("The {0} format string is not supported.", format));
            }
        }

        public decimal Celsius
        {
            get { return temp; }
        }

        public decimal Fahrenheit
        {
            // Example: 100 °C gives 212 °F.
            get { return (temp * 1.8M) + 32; }
        }

        public decimal Kelvin
        {
            get { return temp + 273.15M; }
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            // Numbers default to one decimal, "F1".
            return ToString(format, provider, "F1");
        }

        /// <summary>
        /// format picks the unit and stringformat the numeric layout; e.g. "K" with "F2" on 20 °C
        /// gives "293.15 K" under invariant culture.
        /// </summary>
        public string ToString(string format, IFormatProvider provider, string stringformat)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "G";
            }
            // A null provider falls back to the current culture.
            if(provider == null)
            {
                provider = CultureInfo.CurrentCulture;
            }

            switch (format.ToUpperInvariant())
            {
                case "G":
                case "C":
                    // G and C both give Celsius.
                    return temp.ToString(stringformat, provider) + " °C";
                case "F":
                    return Fahrenheit.ToString(stringformat, provider) + " °F";
                case "K":
                    return Kelvin.ToString(stringformat, provider) + " K";
                default:
                    throw new FormatException(string.Format("The {0} format string is not supported.", format));
            }
        }
    }

    internal class TemperatureConverter : IValueConverter
    {
        /// <summary>
        /// Nombre de chiffre après la virgule
        /// </summary>
        public static int ChiffresApresVirgule = 1;

        /// <summary>
        /// Température minimale accéptable
        /// </summary>
        public static decimal TemperatureMin = -273.15M;

        /// <summary>
        /// Température par défaut
        /// </summary>
        public static decimal TemperatureParDefaut = 20;

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Expects a boxed float; NaN is shown as the text "NaN" instead of a number.
            if (float.IsNaN((float)value))
            {
                return "NaN";
            }

            // Traitement du paramètre
            int chiffreApresVirgule = ChiffresApresVirgule;
            // A converter parameter, when given, sets the number of decimals; text that is not an
            // integer leaves the default.
            if (parameter != null)
            {
                try
                {
                    chiffreApresVirgule = int.Parse(parameter.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                }
                catch (Exception) {}
            }
            // e.g. parameter "2" gives "F2".
            string stringformat = "F" + chiffreApresVirgule.ToString();

            // Traitement de la température : on la check
            decimal tempCelius;
            try
            {
                // The float is read back through its text form into a decimal; values below
                // absolute zero are raised to -273.15, and text decimal cannot parse falls back to
                // TemperatureParDefaut, 20.
                tempCelius = decimal.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                if (tempCelius < TemperatureMin)
                {
                    tempCelius = TemperatureMin;
                }
            }
            catch (Exception)
            {
                tempCelius = TemperatureParDefaut;
            }

            // On récupère la température convertit en fonction de l'unité choisie
            Temperature temp = new Temperature(tempCelius);
            // The unit letter is the text of the application's TemperatureUnit and must be G, C, F
            // or K, else FormatException is thrown; invariant formatting gives a dot separator,
            // e.g. 21.5 with F1 shows "21.5 °C" in C or "70.7 °F" in F.
            return temp.ToString(((App)Application.Current).TemperatureUnit.ToString() , CultureInfo.InvariantCulture, stringformat);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string format = null;
                // The unit is the first C in the upper-cased text, else the first F, else the
                // first K; C is searched first wherever the letters appear.
                int index = value.ToString().ToUpper().IndexOf('C');
                if (index == -1)
                {
                    index = value.ToString().ToUpper().IndexOf('F');
                }
                if (index == -1)
                {
                    index = value.ToString().ToUpper().IndexOf('K');
                }

                if (index == -1)
                {
                    // With no unit letter, the text is read in the application's current display
                    // unit.
                    format = ((App)Application.Current).TemperatureUnit.ToString();
                }
                else
                {
                    format = value.ToString().ToUpper().Substring(index, 1);
                }
                // The number is the text before the first unit letter, G, degree sign or space;
                // e.g. "70,7 °F" gives "70,7", read as 70.7, then converted from Fahrenheit to
                // 21.5 °C.
                decimal temp = decimal.Parse(value.ToString().ToUpper().Split(new char[] { 'C', 'G', 'K', 'F', '°',' '})[0].Replace(',', '.'), CultureInfo.InvariantCulture);
                // A reading below absolute zero in its unit makes the constructor throw, and the
                // catch below returns the default.
                Temperature tempCelsius = new Temperature(format, temp);
                if (tempCelsius.Celsius < TemperatureMin)
                {
                    tempCelsius = new Temperature("C", temp);
                }

                return tempCelsius.Celsius;
            }
            catch (Exception)
            {
                // Any failure, such as null input, unparsable text or an unsupported unit, returns
                // TemperatureParDefaut, 20 °C, as a decimal.
                return TemperatureParDefaut;
            }
        }
    }
}
