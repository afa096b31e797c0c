/*
 * Checks phone numbers by first reducing them to digits with an optional leading plus, and checks
 * masked numbers as given after trimming.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldaTix.Model.Helpers.PhoneNumber
{
    public static class PhoneNumberValidator
    {
        /// <summary>
        /// Accepts either a "+" or "00" prefix, a country code of one to four digits that starts
        /// with a nonzero digit and then 6 to 11 digits, or a national form of 0, a nonzero digit
        /// and then 6 to 10 digits.
        /// </summary>
        private static readonly Regex PhoneNumberRegex = new Regex(@"^(((\+|00)[1-9]\d{0,3})\d{6,11}|0[1-9]\d{6,10})$", RegexOptions.Compiled);
        /// <summary>
        /// A masked number is "+" with four digits and 3 to 11 bullet characters, or 0 with two
        /// digits and 5 to 10 bullets.
        /// </summary>
        private static readonly Regex MaskedPhoneNumberRegex = new Regex(@"^((\+\d{4}\•{3,11})|(0\d{2}\•{5,10}))$", RegexOptions.Compiled);

        public static bool IsPhoneNumberValid(string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return false;

            var cleaned = CleanPhoneNumber(phoneNumber);
            return PhoneNumberRegex.IsMatch(cleaned);
        }

        private static string CleanPhoneNumber(string input)
        {
            input = input.Trim();
            // Only a plus at the start survives; separators and any other plus signs are dropped,
            // so "+41 79-123 45 67" becomes "+41791234567" and matches.
            bool hasPlus = input.StartsWith("+");
            var digits = new string(input.Where(char.IsDigit).ToArray());
            return hasPlus ? "+" + digits : digits;
        }

        public static bool IsMaskedPhoneNumberValid(string phoneNumber)
        {
            phoneNumber = phoneNumber?.Trim();
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return false;

            return MaskedPhoneNumberRegex.IsMatch(phoneNumber);
        }
    }
}
