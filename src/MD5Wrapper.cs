/*
 * Returns the MD5 digest of a string's UTF-8 bytes as 32 lowercase hex characters. Each byte is
 * padded to two digits (byte 10 becomes 0a), so the final PadLeft to 32 never adds characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

[UnityEngine.NotConverted, UnityEngine.NotRenamed]
public static class MD5Wrapper
{
    [UnityEngine.NotRenamed]
    public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hashed bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
