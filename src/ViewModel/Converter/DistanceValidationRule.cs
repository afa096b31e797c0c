namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows.Controls;
    using System.Globalization;

    /// <summary>
    /// Classe DistanceValidationRule. Permet la vérification
    /// de la validité d'une distance au sein d'une textbox.
    /// </summary>
    class DistanceValidationRule : ValidationRule
    {
        static string erreur = "La Distance Effective est un nombre compris entre 1cm (0.01) et 1km (1000).";

        /// <summary>
        /// Fonction de validation.
        /// </summary>
        /// <param name="value">String à vérifier</param>
        /// <param name="cultureInfo">Informations pour vérifier le caractère numérique.</param>
        /// <returns>Vrai si la distance est valide, faux si le contenu est invalide.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try {
                // Text is cut at the first lowercase "m" or space, so "2,5 m" checks 2.5. Other
                // unit text is dropped too, so "16.40 ft" is checked as 16.4 against the same
                // bounds.
                double valeur = Double.Parse(value.ToString().Split(new char[] {'m', ' '})[0].Replace(',', '.'), CultureInfo.InvariantCulture);
                // The inclusive range [0.01, 1000] matches the clamp limits in DistanceConverter.
                if (valeur < DistanceConverter.DistanceMin)
                {
                    return new ValidationResult(false, erreur);
                }
                else if (valeur > DistanceConverter.DistanceMax)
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
