/*
 * Trims a phone number, removes every character except digits and a leading plus, and rewrites a
 * "00" prefix as "+".
 */
using System.Text.RegularExpressions;

namespace WeldaTix.Model.Helpers.PhoneNumber
{
    public static class PhoneNumberNormalizer
    {
        /// <summary>
        /// The lookahead spares a plus only at position 0, so " 0041 (79) 123-45 " becomes
        /// "00417912345" and then "+417912345".
        /// </summary>
        private static readonly Regex CleanRegex = new Regex(@"(?!^\+)[^\d]", RegexOptions.Compiled);

        public static string Normalize(string phoneNumber)
        {
            phoneNumber = phoneNumber?.Trim();
            // Null stays null, and blank input becomes an empty string after trimming.
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return phoneNumber;

            var cleaned = CleanRegex.Replace(phoneNumber, "");
            if (cleaned.StartsWith("00"))
                cleaned = "+" + cleaned.Substring(2);

            return cleaned;
        }
    }
}
