/*
 * Encrypts UTF-8 text to Base64 and decrypts it back with AES in CBC mode with PKCS7 padding. Both
 * directions build their cipher through CreateAes, so the same key string always gives the same
 * key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

// 서버 콘텐츠(.AVD, .img) 암호화 방식과 같아야 함
public static class AES256Cipher
{
    public static string AES_encrypt(string plain, string key)
    {
        using (Aes aes = CreateAes(key))
        {
            byte[] data = Encoding.UTF8.GetBytes(plain);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    public static string AES_decrypt(string data, string key)
    {
        try
        {
            using (Aes aes = CreateAes(key))
            {
                byte[] bytes = Convert.FromBase64String(data.Trim());
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException)
        {
            // Malformed Base64 or a CryptographicException, such as bad padding, gives an empty
            // string instead of an exception.
            return "";
        }
    }

    static Aes CreateAes(string key)
    {
        // The key string's UTF-8 bytes are cut or zero-padded to 32 bytes for AES-256, and the IV
        // is the first 16 of those same bytes.
        byte[] keyBytes = new byte[32];
        byte[] src = Encoding.UTF8.GetBytes(key);
        Array.Copy(src, keyBytes, Math.Min(src.Length, keyBytes.Length));

        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = keyBytes;
        aes.IV = keyBytes[..16];
        return aes;
    }
}
