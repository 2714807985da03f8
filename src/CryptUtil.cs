/*
 * AES helpers for the protocol and the tables: every request payload is encrypted into the form
 * field "Data", and every server answer and every encrypted table line is decrypted here. The key
 * text is hashed to a 256-bit AES key; each message carries its own random IV in front of the
 * cipher text, and the whole is Base64 so that it travels as text. The server stand-in shares this
 * file.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class CryptUtil
{
    static byte[] MakeKey(string key)
    {
        return SHA256.HashData(Encoding.UTF8.GetBytes(key ?? ""));
    }

    public static string AESEncryptString(string plain, string key)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = MakeKey(key);
            aes.GenerateIV();
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain ?? ""), aes.IV);
            byte[] all = new byte[aes.IV.Length + data.Length];
            Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
            Buffer.BlockCopy(data, 0, all, aes.IV.Length, data.Length);
            return Convert.ToBase64String(all);
        }
    }

    public static string AESDecryptString(string cipher, string key)
    {
        byte[] all = Convert.FromBase64String(cipher.Trim());
        using (Aes aes = Aes.Create())
        {
            aes.Key = MakeKey(key);
            byte[] iv = new byte[16];
            Buffer.BlockCopy(all, 0, iv, 0, 16);
            return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv));
        }
    }
}
