using System;
using System.Security.Cryptography;
using System.Text;

public static class HashGenerator
{
    public static class Sha256
    {
        /// <summary>
        /// SHA-256 of the UTF-8 bytes of the text.
        /// </summary>
        public static byte[] GetHash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }
    }

    /// <summary>
    /// Lower-case hex, two digits a byte.
    /// </summary>
    public static string ToString16(byte[] bytes)
    {
        return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
    }
}
