using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Triple-DES text encoding of the saves and of the cloud forms. The cipher text is Base64; the
/// 3DES key is the MD5 of the key string (myKey when none is given).
/// </summary>
public static class EncryptionMgr
{
    public static string myKey = "SoccerSaveKey";

    public static string EncryptTripleDes(string text, string key = null)
    {
        using (TripleDES des = CreateTripleDes(key))
        using (ICryptoTransform encryptor = des.CreateEncryptor())
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }

    /// <summary>
    /// Returns null when the text is not something EncryptTripleDes wrote with this key.
    /// </summary>
    public static string DecrypthTripleDes(string text, string key = null)
    {
        try
        {
            using (TripleDES des = CreateTripleDes(key))
            using (ICryptoTransform decryptor = des.CreateDecryptor())
            {
                byte[] bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    static TripleDES CreateTripleDes(string key)
    {
        TripleDES des = TripleDES.Create();
        using (MD5 md5 = MD5.Create())
        {
            des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key ?? myKey));
        }
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.PKCS7;
        return des;
    }
}
