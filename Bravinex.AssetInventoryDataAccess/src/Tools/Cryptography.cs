using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Bravinex.AssetInventoryDataAccess.Tools
{
    public class Cryptography
    {
        public static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

        public static string AES128_Encrypt(string Value, string Password)
        {
            var bytesToBeEncrypted = Encoding.Unicode.GetBytes(Value);

            using (ICryptoTransform encryptor = __Get_AES128_Transform(Password, false))
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length));
        }

        public static string AES128_Decrypt(string Value, string Password)
        {
            var bytesToBeEncrypted = Convert.FromBase64String(Value);

            using (ICryptoTransform encryptor = __Get_AES128_Transform(Password, true))
            {
                var result = encryptor.TransformFinalBlock(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                return Encoding.Unicode.GetString(result);
            }
        }

        static ICryptoTransform __Get_AES128_Transform(string password, bool AsDecryptor)
        {
            var sha256CryptoServiceProvider = new SHA256CryptoServiceProvider();
            var keyBytes = sha256CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(password));
            var iv = new byte[16];
            var key = new byte[16];

            Buffer.BlockCopy(keyBytes, 0, key, 0, 16);

            if (AsDecryptor) return new AesCryptoServiceProvider().CreateDecryptor(key, iv);
            else return new AesCryptoServiceProvider().CreateEncryptor(key, iv);
        }
    }
}
