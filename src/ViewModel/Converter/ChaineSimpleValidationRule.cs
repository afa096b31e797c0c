namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;

    /// <summary>
    /// Classe pour gérer les entrées en texte pour les éléments d'exif.
    /// </summary>
    class ChaineSimpleValidationRule : ValidationRule
    {

        #region champs
        /// <summary>
        /// Bounds are inclusive character counts. The defaults, 0 and int.MaxValue, accept any
        /// length.
        /// </summary>
        private int tailleMinimale;
        private int tailleMaximale = int.MaxValue;
        /// <summary>
        /// This message is returned on failure. It stays null unless set, for instance from XAML.
        /// </summary>
        private String erreur;
        #endregion

        #region Accesseurs
        /// <summary>
        /// Accesseur pour TailleMinimale
        /// </summary>
        public int TailleMinimale
        {
            get { return tailleMinimale; }
            set { tailleMinimale = value; }
        }

        /// <summary>
        /// Accesseur pour TailleMaximale
        /// </summary>
        public int TailleMaximale
        {
            get { return tailleMaximale; }
            set { tailleMaximale = value; }
        }

        /// <summary>
        /// Accesseur pour Erreur
        /// </summary>
        public String Erreur
        {
            get { return erreur; }
            set { erreur = value; }
        }
        #endregion

        /// <summary>
        /// Vérifie la validité pour les textbox d'Exif.
        /// </summary>
        /// <param name="value">Chaine a tester.</param>
        /// <param name="cultureInfo">Info de la culture</param>
        /// <returns>Si la chaine est valide ou non.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //Ajout d'un essai en cas d'erreur de cast
            try
            {
                // The value is measured through ToString, so a non-string is checked by its text
                // form. A null value throws here and is reported as invalid by the catch below.
                if ((value.ToString().Length >= tailleMinimale) && (value.ToString().Length <= tailleMaximale))
                {
                    return new ValidationResult(true, null);
                }
                else
                {
                    return new ValidationResult(false, this.erreur);
                }
            }
            catch
            {
                return new ValidationResult(false, this.erreur);
            }
            
        }
    }
}
