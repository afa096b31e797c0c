/*
 * Decodes a Base64 string, reads the bytes as UTF-8 text and hashes that text with the injected
 * hasher.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WeldaTix.Model.Utilities
{
    internal class Base64HashService : IBase64HashService
    {
        private readonly IHasher _hasher;

        public Base64HashService(IHasher hasher)
        {
            _hasher = hasher;
        }

        public string HashBase64(string base64)
        {
            // Invalid Base64 throws FormatException, and invalid UTF-8 sequences become
            // replacement characters before hashing.
            byte[] decodedBytes = Convert.FromBase64String(base64);
            string decodedStr = Encoding.UTF8.GetString(decodedBytes);
            return _hasher.Hash(decodedStr);
        }
    }
}
