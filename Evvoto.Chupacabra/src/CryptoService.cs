using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Evvoto.Chupacabra
{
    internal static class CryptoService
    {
        internal static string DecryptStringV1(string Message, string Passphrase)
        {
            string message = "";
            using (AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider())
            {
                Convert.ToBase64String(Encoding.UTF8.GetBytes(Message));
                byte[] key = Encoding.ASCII.GetBytes(Passphrase.PadRight(32, ' '));
                byte[] iV = Encoding.ASCII.GetBytes(Passphrase.PadRight(16, '_'));
                message = DecryptStringFromBytes_Aes(Convert.FromBase64String(Message), key, iV);
            }
            return message;
        }

        static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            string plaintext = null;
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new ArgumentNullException("cipherText");
            }

            if (Key == null || Key.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }

            if (IV == null || IV.Length <= 0)
            {
                throw new ArgumentNullException("IV");
            }
            using (Aes aesAlg = new AesCryptoServiceProvider() { Key = Key, IV = IV })
            {
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV), CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }

    }
}
