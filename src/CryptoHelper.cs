/*
 * Encrypts and decrypts strings with AES, using one key and IV. When the class is first used, it
 * loads the .env file and reads both values once from environment variables as Base64. Encrypt
 * turns UTF-8 text into Base64 ciphertext and Decrypt reverses it, so both depend on the same
 * static Key and IV.
 */
using DotNetEnv;
using System;
using System.Security.Cryptography;
using System.Text;

public class CryptoHelper
{
    private static readonly byte[] Key;
    private static readonly byte[] IV;

    static CryptoHelper()
    {
        Env.Load(); // charge les variables du .env

        var keyStr = Environment.GetEnvironmentVariable("AES_KEY");
        var ivStr = Environment.GetEnvironmentVariable("AES_IV");

        Key = Convert.FromBase64String(keyStr);
        IV = Convert.FromBase64String(ivStr);

        // AES accepts only 16-, 24- or 32-byte keys and a 16-byte IV. A wrong length throws here
        // in the static constructor, so every later use of the class fails with a
        // TypeInitializationException.
        if (Key.Length != 16 && Key.Length != 24 && Key.Length != 32)
            throw new Exception("AES_KEY length invalid (must be 16, 24, or 32 bytes).");
        if (IV.Length != 16)
            throw new Exception("AES_IV length invalid (must be 16 bytes).");
    }


    public static string Encrypt(string plainText)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        aes.IV = IV;

        using var encryptor = aes.CreateEncryptor();
        var bytes = Encoding.UTF8.GetBytes(plainText);
        var encrypted = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
        return Convert.ToBase64String(encrypted);
    }

    public static string Decrypt(string cipherText)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        aes.IV = IV;

        using var decryptor = aes.CreateDecryptor();
        var bytes = Convert.FromBase64String(cipherText);
        // Input that was not produced by Encrypt with this Key and IV usually fails here with a
        // CryptographicException when the padding is removed.
        var decrypted = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
        return Encoding.UTF8.GetString(decrypted);
    }
}
