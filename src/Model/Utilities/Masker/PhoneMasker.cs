/*
 * Hides all but the leading characters of a phone number, leaving any format it does not recognize
 * unchanged.
 */
using System;
using System.Linq;

namespace WeldaTix.Model.Utilities.Masker
{
    public static class PhoneMasker
    {
        public static string Mask(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                return phone;

            // Numbers starting with "+" keep five characters and those starting with "0" keep
            // three. Other inputs, including null and blank, come back as given, as do numbers no
            // longer than their prefix.
            if (phone.StartsWith("+"))
                return MaskWithPlus(phone);

            if (phone.StartsWith("0"))
                return MaskWithZero(phone);

            return phone; // Format non reconnu ? On laisse tel quel
        }

        private static string MaskWithPlus(string phone)
        {
            if (phone.Length <= 5)
                return phone;

            string prefix = phone.Substring(0, 5);
            string rest = phone.Substring(5);

            // Any non-digit after the prefix, such as a space, returns the number unmasked.
            // "+33612345678" becomes "+3361•••••••" and "0612345678" becomes "061•••••••", but "06
            // 12 34 56 78" stays as is.
            if (!rest.All(char.IsDigit))
                return phone;

            string masked = new string('•', rest.Length);
            return prefix + masked;
        }

        private static string MaskWithZero(string phone)
        {
            if (phone.Length <= 3)
                return phone;

            string prefix = phone.Substring(0, 3);
            string rest = phone.Substring(3);

            if (!rest.All(char.IsDigit))
                return phone;

            string masked = new string('•', rest.Length);
            return prefix + masked;
        }
    }
}
