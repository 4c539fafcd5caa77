using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Strings kept in PlayerPrefs under their own key, encrypted with the game's key (AES-CBC, then an
/// HMAC-SHA256 over the IV and cipher text; base64 of IV, cipher text and MAC).
/// </summary>
public static class GameSaveData
{
    private const string SecureKey = "Mahjong.GameSaveData.v1";
    private const int IvSize = 16;
    private const int MacSize = 32;

    private static readonly byte[] key = Hash(SecureKey + ".aes");
    private static readonly byte[] macKey = Hash(SecureKey + ".mac");

    /// <summary>
    /// Nothing stored gives defaultValue; a stored value that does not check out or decrypt is
    /// reported and thrown.
    /// </summary>
    public static string GetSecure(string keyName, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(keyName, string.Empty);
        if (stored.Length == 0)
            return defaultValue;

        try
        {
            byte[] data = Convert.FromBase64String(stored);
            if (!MacMatches(data))
                throw new CryptographicException("The stored value does not check out");

            byte[] iv = new byte[IvSize];
            Buffer.BlockCopy(data, 0, iv, 0, IvSize);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
            {
                byte[] plain = decryptor.TransformFinalBlock(data, IvSize, data.Length - IvSize - MacSize);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (Exception e)
        {
            GameExceptionEvents.Send("ErrorDecryptByKey", keyName, e.Message);
            throw;
        }
    }

    public static void SetSecure(string keyName, string value)
    {
        try
        {
            byte[] plain = Encoding.UTF8.GetBytes(value);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] cipher;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);

                byte[] data = new byte[IvSize + MacSize + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, data, 0, IvSize);
                Buffer.BlockCopy(cipher, 0, data, IvSize, cipher.Length);
                Buffer.BlockCopy(Mac(data), 0, data, IvSize + cipher.Length, MacSize);
                PlayerPrefs.SetString(keyName, Convert.ToBase64String(data));
            }
        }
        catch (Exception e)
        {
            GameExceptionEvents.Send("ErrorEncryptByKey", keyName, e.Message);
        }
    }

    private static byte[] Hash(string text)
    {
        using (SHA256 sha = SHA256.Create())
            return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// The MAC of the IV and the cipher text, the bytes before the MAC's place at the end.
    /// </summary>
    private static byte[] Mac(byte[] data)
    {
        using (HMACSHA256 hmac = new HMACSHA256(macKey))
            return hmac.ComputeHash(data, 0, data.Length - MacSize);
    }

    private static bool MacMatches(byte[] data)
    {
        byte[] mac = Mac(data);
        int diff = 0;
        for (int i = 0; i < MacSize; i++)
            diff |= mac[i] ^ data[data.Length - MacSize + i];
        return diff == 0;
    }
}
