/*
 * Converts between Guids and serial-number text written as eight hyphen-separated groups of four
 * upper-case hex digits.
 */
using System;
using System.Linq;

namespace WeldaTix.Model.Utilities.Formater
{
    public static class SerialNumberFormater
    {
        /// <summary>
        /// Hyphens anywhere are ignored. Any length other than 32 gives Guid.Empty, and non-hex
        /// characters make the Guid constructor throw.
        /// </summary>
        public static Guid FormatToGuid(string id)
        {
            string cleanId = id.Replace("-", "");
            if (cleanId.Length == 32)
            {
                return new Guid(
                    $"{cleanId.Substring(0, 8)}-{cleanId.Substring(8, 4)}-{cleanId.Substring(12, 4)}-{cleanId.Substring(16, 4)}-{cleanId.Substring(20, 12)}"
                );
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Example: 00112233-4455-6677-8899-aabbccddeeff becomes
        /// 0011-2233-4455-6677-8899-AABB-CCDD-EEFF, which FormatToGuid turns back into the same
        /// Guid.
        /// </summary>
        public static string FormatToString(Guid id)
        {
            string raw = id.ToString("N"); // 32 hex digits, no hyphens, lowercase
            var chunks = Enumerable.Range(0, raw.Length / 4)
                                   .Select(i => raw.Substring(i * 4, 4));
            return string.Join("-", chunks).ToUpper();
        }
    }
}
