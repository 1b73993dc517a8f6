using System;
using System.Security.Cryptography;
using System.Text;

namespace evsaNor.Core
{
    /// <summary>
    /// Reversible protection of stored credentials and of the portal login token: AES-256-CBC
    /// with a fixed key, a random IV put in front of the cipher text, Base64 on the outside.
    /// Decrypt(Encrypt(x)) == x; null and "" both give "".
    /// </summary>
    public static class PasswordHashing
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("evsaNor.Core.PasswordHashing/landavik-2020"));

        public static string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher = aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Throws FormatException or CryptographicException for text that Encrypt did not make.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                int ivLength = aes.BlockSize / 8;
                if (data.Length <= ivLength)
                {
                    throw new CryptographicException("Cipher text too short.");
                }

                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), iv, PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
