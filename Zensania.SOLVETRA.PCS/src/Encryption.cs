/*
 * Turns strings into Base64 AES ciphertext and back, with one key and IV derived once from fixed
 * inputs, so text encrypted in one run decrypts in any later run.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Reversible encryption of the strings that the PCS hands out and takes back (document
    /// states, dragged products, and the page's encrypt/decrypt service). Null stays null.
    /// </summary>
    internal static class Encryption
    {
        /// <summary>
        /// Derived once per process; Transform takes the first 32 of these 48 bytes as the AES-256
        /// key and the last 16 as the IV.
        /// </summary>
        private static readonly byte[] _mKey = new Rfc2898DeriveBytes("Zensania.SOLVETRA.PCS", Encoding.UTF8.GetBytes("PCS.Encryption")).GetBytes(48);

        internal static string Encrypt(string text)
        {
            if (text == null)
            {
                return null;
            }
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(text), true));
        }

        internal static string Decrypt(string text)
        {
            if (text == null)
            {
                return null;
            }
            // Undoes Encrypt in reverse order; input not made by Encrypt can throw instead of
            // returning null.
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(text), false));
        }

        private static byte[] Transform(byte[] data, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _mKey.Take(32).ToArray();
                aes.IV = _mKey.Skip(32).ToArray();
                using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    // One call handles the whole buffer, so padding is added on encrypt and
                    // removed on decrypt.
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }
    }
}
