namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Windows.Controls;
    using System.Globalization;

    using WeldaTix.Model;

    /// <summary>
    /// Classe pour valider la validité des textes de la textbox POINTS CHAUD FROIDS dans SIMULATEUR
    /// </summary>
    class TemperatureValidationRule : ValidationRule
    {
        /// <summary>
        /// string erreur du validation rule
        /// </summary>
        static string erreur = "La Température Ambiante n'est pas valide, attention à l'unité choisie.";


        /// <summary>
        /// Vérifie la validité pour les textbox Température
        /// </summary>
        /// <param name="value">Chaine a tester.</param>
        /// <param name="cultureInfo">Info de la culture</param>
        /// <returns>Si la chaine est valide ou non.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // Text is cut at the first unit letter, degree sign or space, so "21,5 °C" is
                // checked as 21.5. The value is valid exactly when the Temperature constructor
                // accepts it. Any exception from parsing or construction marks it invalid.
                new Temperature(Decimal.Parse(value.ToString().Split(new Char[] { 'C', 'G', 'K', 'F', '°', ' ' })[0].Replace(',', '.'), CultureInfo.InvariantCulture));

                return new ValidationResult(true, null);
            }
            catch
            {
                return new ValidationResult(false, erreur);
            }
        }
    }
}
