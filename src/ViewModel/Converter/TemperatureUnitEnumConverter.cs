/*
 * Converts between a localized temperature unit label and TemperatureUnitEnum. Convert finds the
 * StringsRubban resource whose text equals the label and maps its key to the enum, while
 * ConvertBack returns the key name; both fall back to Celsius.
 */
namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Resources;
    using System.Reflection;

    using System.Windows.Data;
    using System.Globalization;
    using System.Linq;
    using WeldaTix.Model;

    public class TemperatureUnitEnumConverter : IValueConverter
    {
        private ResourceManager _rmRubban = new ResourceManager("WeldaTix.Ressources.StringsRubban", Assembly.GetExecutingAssembly());
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string unite = value as string;

            // The resource set for the given culture is searched, falling back to parent cultures,
            // and the first entry whose text matches the label is taken.
            var modeQuery = _rmRubban.GetResourceSet(culture, true, true)
                .OfType<System.Collections.DictionaryEntry>()
                .FirstOrDefault(e => e.Value.ToString() == unite);

            // DictionaryEntry is a struct, so when nothing matches the result is a default entry
            // with a null Key, which is read as Celsius.
            if (modeQuery.Key == null)
            {
                return (TemperatureUnitEnum.C);
            }

            switch (modeQuery.Key.ToString())
            {
                case "Kelvin":
                    {
                        return TemperatureUnitEnum.K;
                    }
                case "Fahrenheit":
                    {
                        return TemperatureUnitEnum.F;
                    }
                case "Celsius":
                default:
                    {
                        return TemperatureUnitEnum.C;
                    }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if value is not a TemperatureUnitEnum.
            switch ((TemperatureUnitEnum)value)
            {
                case TemperatureUnitEnum.K:
                {
                    return "Kelvin";
                }
                case TemperatureUnitEnum.F:
                {
                    return "Fahrenheit";
                }
                case TemperatureUnitEnum.C:
                default:
                {
                    return "Celsius";
                }
            }
        }
    }
}
