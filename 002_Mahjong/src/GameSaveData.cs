using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Strings kept in PlayerPrefs under their own key, encrypted with the game's key (AES-GCM,
/// base64 of nonce, tag and cipher text).
/// </summary>
public static class GameSaveData
{
    private const string SecureKey = "Mahjong.GameSaveData.v1";
    private const int NonceSize = 12;
    private const int TagSize = 16;

    private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes(SecureKey));

    /// <summary>
    /// Nothing stored gives defaultValue; a stored value that does not decrypt is reported and
    /// thrown.
    /// </summary>
    public static string GetSecure(string keyName, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(keyName, string.Empty);
        if (stored.Length == 0)
            return defaultValue;

        try
        {
            byte[] data = Convert.FromBase64String(stored);
            byte[] plain = new byte[data.Length - NonceSize - TagSize];
            using (var aes = new AesGcm(key, TagSize))
                aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), plain);
            return Encoding.UTF8.GetString(plain);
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
            byte[] data = new byte[NonceSize + TagSize + plain.Length];
            RandomNumberGenerator.Fill(data.AsSpan(0, NonceSize));
            using (var aes = new AesGcm(key, TagSize))
                aes.Encrypt(data.AsSpan(0, NonceSize), plain, data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize));
            PlayerPrefs.SetString(keyName, Convert.ToBase64String(data));
        }
        catch (Exception e)
        {
            GameExceptionEvents.Send("ErrorEncryptByKey", keyName, e.Message);
        }
    }
}
