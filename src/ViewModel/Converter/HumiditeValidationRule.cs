namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows.Controls;
    using System.Globalization;

    /// <summary>
    /// Classe HumiditeValidationRule. Vérifie les conditions pour l'humidité
    /// </summary>
    class HumiditeValidationRule : ValidationRule
    {
        /// <summary>
        /// string erreur du validation rule
        /// </summary>
        static string erreur = "L'humidité est un pourcentage (nombre compris entre 1 et 100).";


        /// <summary>
        /// Vérifie la validité pour les textbox Humidité
        /// </summary>
        /// <param name="value">Chaine a tester.</param>
        /// <param name="cultureInfo">Info de la culture</param>
        /// <returns>Si la chaine est valide ou non.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try {
                // Only the text before the first "%" or space is read, so "55 %" and "55%" both
                // check 55. A comma works as the decimal separator.
                double valeur = Double.Parse(value.ToString().Split(new char[] {'%', ' '})[0].Replace(',', '.'), CultureInfo.InvariantCulture);
                // Both bounds are inclusive: 1 and 100 pass and 0.5 fails. Null or non-numeric
                // text fails through the catch.
                if (valeur < HumiditeConverter.HumiditeMin)
                {
                    return new ValidationResult(false, erreur);
                }
                else if (valeur > HumiditeConverter.HumiditeMax)
                {
                    return new ValidationResult(false, erreur);
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            catch {
                return new ValidationResult(false, erreur);
            }
        }
    }
}
