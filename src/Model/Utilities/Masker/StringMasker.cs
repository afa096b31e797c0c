/*
 * Keeps a string's first character and replaces every other one with "•", so "abc" becomes "a••".
 * A one-character string stays unmasked, and null or empty comes back unchanged.
 */
namespace WeldaTix.Model.Utilities.Masker
{
    public static class StringMasker
    {
        public static string Mask(string? value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            string masked = value[0] + new string('•', value.Length - 1);
            return masked;
        }
    }
}
