namespace WeldaTix.ViewModel.Converter
{
    using System;
    using System.Globalization;
    using System.Resources;

    using WeldaTix.Model;

    /// <summary>
    /// Represents a transmittance. Transmittance can be set to any value between 0.0 and 1.0, inclusive.
    /// </summary>
    public class TransmittanceViewModel : IFormattable {
 
        /// <summary>
        /// The value of this <c>Transmittance</c> instance.
        /// </summary>
        private decimal trans;
        /// <summary>
        /// Initializes a new instance of the <see cref="TransmittanceViewModel"/> class.
        /// </summary>
        /// <param name="transmittance">The value of this <c>TransmittanceViewModel</c> instance.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="transmittance"/> is less than 0.0.</para>
        /// <para>- or -</para>
        /// <para><paramref name="transmittance"/> is greater than 1.0.</para>
        /// </exception>
        public TransmittanceViewModel(decimal transmittance) 
        {
            // Both bounds are inclusive, so 0 and 1 are accepted.
            if ( transmittance < 0 )
                throw new ArgumentOutOfRangeException(String.Format("transmittance is less than zero", transmittance));
            if ( transmittance > 1 )
                throw new ArgumentOutOfRangeException(String.Format("transmittance is higher than one", transmittance));
            // The value is set only here and has no setter, so it always stays within [0, 1] for
            // the life of the instance.
            trans = transmittance;
        }
        #region Accessors

        /// <summary>
        /// Gets the Transmittance value.
        /// </summary>
        /// <value>
        /// The Transmittance of this instance.
        /// </value>
        public decimal Trans {
            get { return trans; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString() {
            return ToString("F", CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Converts the value of this instance to its equivalent string representation using the specified 
        /// format.
        /// </summary>
        /// <param name="format">A numeric format string.</param>
        /// <returns>The string representation of the value of this instance as specified by format.</returns>
        /// <exception cref="FormatException"><paramref name="format"/> is not valid.</exception>
        public string ToString(string format) {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation using the specified
        /// format and culture-specific format information.
        /// </summary>
        /// <param name="format">A numeric format string</param>
        /// <param name="provider">An object that supplies culture-specific formatting information</param>
        /// <returns>The string representation of the value of this instance as specified format.
        /// </returns>
        /// <exception cref="FormatException">If format is not valid</exception>
        public string ToString(string format, IFormatProvider provider ) {
            // The "F" format gives one decimal place by default. For example, 0.84 is written
            // "0.8".
            return ToString(format, provider, "F1");
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation using the specified
        /// format and culture-specific format information.
        /// </summary>
        /// <param name="format">A numeric format string</param>
        /// <param name="provider">An object that supplies culture-specific formatting information</param>
        /// <param name="stringformat">Une chaine représentant le format de la chaine a retourner</param>
        /// <returns>The string representation of the value of this instance as specified format.
        /// </returns>
        /// <exception cref="FormatException">If format is not valid</exception>
        public string ToString(string format, IFormatProvider provider, string stringformat)
        {
            // A null or empty format becomes "G". Like every format other than "F", "G" ends in
            // the FormatException below.
            if (String.IsNullOrEmpty(format)) format = "G";
            // A null provider falls back to the current culture, so the decimal separator follows
            // the user's settings.
            if (provider == null) provider = CultureInfo.CurrentCulture;

            // The comparison is exact and case-sensitive. Only "F" is accepted; "f" or "F2" throw.
            if (format == "F")
            {
                // The digits come from stringformat, not from format, which only selects this
                // branch. For example, "F2" writes 0.85 as "0.85" in the invariant culture and
                // "0,85" in French.
                return trans.ToString(stringformat, provider);
            }
            else
            {
                throw new FormatException(String.Format("The {0} format string is not supported.", format));
            }

        }
        #endregion
    }
}
