/*
 * Encrypts and decrypts strings with AES. The 256-bit key is stretched from the pass phrase by
 * PBKDF2 with 10000 iterations over a fresh random 16-byte salt. The Base64 output holds the salt,
 * then the IV, then the cipher text. Decrypt slices that same layout back, so both methods must
 * agree on SaltSize and the AES block size.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Resto.Front.Api.LorraNix.Settings
{
    /// <summary>
    /// AES encryption with a key derived from the pass phrase; the random salt and IV are kept in front of the cipher text, all in Base64
    /// </summary>
    internal static class StringCipher
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        internal static string Encrypt(string plainText, string passPhrase)
        {
            byte[] salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            using (var aes = CreateAes(passPhrase, salt))
            {
                aes.GenerateIV();
                using (var stream = new MemoryStream())
                {
                    stream.Write(salt, 0, salt.Length);
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(plainBytes, 0, plainBytes.Length);
                    }
                    // The CryptoStream's using has already closed it, which writes the final
                    // padded block. Calling ToArray inside that block would return output that is
                    // one block short.
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        internal static string Decrypt(string cipherText, string passPhrase)
        {
            // Trim drops surrounding whitespace such as a trailing newline. Decoded data under 16
            // bytes fails at the salt copy, and data under 32 bytes fails at the IV copy.
            byte[] data = Convert.FromBase64String(cipherText.Trim());
            byte[] salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);
            using (var aes = CreateAes(passPhrase, salt))
            {
                // AES BlockSize is 128 bits, so the IV is 16 bytes and the cipher text starts at
                // offset 16 + 16 = 32.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = SaltSize + iv.Length;
                using (var stream = new MemoryStream(data, offset, data.Length - offset))
                using (var crypto = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    // A wrong pass phrase or altered data most often surfaces here as a
                    // CryptographicException from the padding check.
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes(string passPhrase, byte[] salt)
        {
            var aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
                aes.Key = key.GetBytes(32);
            return aes;
        }
    }
}
