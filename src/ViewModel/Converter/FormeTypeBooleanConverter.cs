/*
 * Maps a shape type to a boolean and back, so a control such as a radio button can show and set
 * the selected FormesTypes given as its converter parameter.
 */
namespace WeldaTix.ViewModel.Converter
{
    using WeldaTix.ViewModel.Releve.FormesViewModel;
    using System;
    using System.Windows.Data;


    internal class FormeTypeBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FormesTypes? valeur = value as FormesTypes?;
            // The parameter must be a boxed FormesTypes value; a string parameter leaves parametre
            // empty, so Convert returns false.
            FormesTypes? parametre = parameter as FormesTypes?;

            if (valeur.HasValue && parametre.HasValue && valeur.Equals(parametre))
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? valeur = value as bool?;
            FormesTypes? parametre = parameter as FormesTypes?;

            if (valeur.HasValue && valeur.Value && parametre.HasValue)
            {
                return parametre.Value;
            }
            // Unchecking, or a missing parameter, yields NoneType.
            return FormesTypes.NoneType;
        }
    }
}
