/*
 * Hashes the UTF-8 bytes of a string with SHA-1; Hash returns the 20-byte digest as Base64, and
 * HashEx returns it as lowercase hexadecimal.
 */
using System.Text;
using System.Security.Cryptography;

public class Sha1
{
    public static string Hash(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
        SHA1Managed sha1 = new SHA1Managed();
        byte[] hash = sha1.ComputeHash(bytes);
        return System.Convert.ToBase64String(hash);
    }

    public static string HashEx(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
        SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
        byte[] hash = sha1.ComputeHash(bytes);

        string outputHash = "";
        for (int i = 0; i < hash.Length; i++)
        {
            // Each byte becomes two hex digits, so the result is 40 characters long and padding to
            // 32 leaves it unchanged.
            outputHash += System.Convert.ToString(hash[i], 16).PadLeft(2, '0');
        }

        return outputHash.PadLeft(32, '0');
    }
}
