using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Data;

namespace WeldaTix.ViewModel.Converter
{
    /// <summary>
    /// Maps between a localised unit label and LengthUnitEnum, using the resource keys "Foot" and
    /// "Mètre".
    /// </summary>
    public class DistanceUnitEnumConverter : IValueConverter
    {
        private ResourceManager _rmRubban = new ResourceManager("WeldaTix.Ressources.StringsRubban", Assembly.GetExecutingAssembly());
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //C'est le string en parametre qu'on veut convertir en enum

            string unite = value as string;

            // Finds the resource key whose localised text equals the given string.
            var kvp = _rmRubban.GetResourceSet(culture, true, true)
                                                                    .OfType<System.Collections.DictionaryEntry>()
                                                                    .FirstOrDefault(e => e.Value.ToString() == unite);
            // DictionaryEntry is a struct; a null Key means no match, and metres are used.
            if (kvp.Key == null)
                return Model.LengthUnitEnum.M;
            switch (kvp.Key.ToString())
            {
                case "Foot":
                    return Model.LengthUnitEnum.F;
                case "Mètre":
                default:
                    return Model.LengthUnitEnum.M;

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns resource keys, not localised labels, so Convert gives metres unless some
            // localised label matches the returned text.
            Model.LengthUnitEnum unite = (Model.LengthUnitEnum)value;

            switch (unite)
            {
                case Model.LengthUnitEnum.M:
                    {
                        return "Mètre";
                    }
                case Model.LengthUnitEnum.F:
                    {
                        return "Foot";
                    }
            }
            return "Mètre"; // par default
        }


    }
}
