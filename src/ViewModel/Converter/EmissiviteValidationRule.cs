/*
 * Checks that text typed for emissivity is a number in the accepted range, and returns a WPF
 * ValidationResult with a fixed message when it is not.
 */
namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows.Controls;
    using System.Globalization;

    /// <summary>
    /// Classe EmissiviteValidationRule. Vérifie les conditions pour l'Emissivité
    /// </summary>
    class EmissiviteValidationRule : ValidationRule
    {

        static string erreur = "L'Emissivité est un nombre compris entre 0 et 1.";

        /// <summary>
        /// Vérifie les conditions
        /// </summary>
        /// <param name="value">chaine que l'on veut vérifier</param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try {
                // Commas become dots and parsing uses the invariant culture, so "0,95" and "0.95"
                // both give 0.95; text that does not parse throws and ends in the catch.
                double valeur = Double.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                // Values below 0.001 fail, so 0 itself is rejected, while the upper bound 1 is
                // inclusive.
                if (valeur < 0.001)
                {
                    return new ValidationResult(false, erreur);
                }
                else if (valeur > 1)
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
