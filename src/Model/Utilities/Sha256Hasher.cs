/*
 * Hashes a string's UTF-8 bytes with SHA-256 and returns the 32-byte digest as 64 lower-case hex
 * characters.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WeldaTix.Model.Utilities
{
    public class Sha256Hasher : IHasher
    {
        /// <summary>
        /// A new SHA256 instance is created on each call and disposed when the method returns.
        /// </summary>
        public string Hash(string input)
        {
            using SHA256 sha256 = SHA256.Create();
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            byte[] hashBytes = sha256.ComputeHash(bytes);
            return ConvertToHex(hashBytes);
        }

        private static string ConvertToHex(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
