/*
 * Encrypts and decrypts strings with AES, deriving both the key and the IV from a passphrase, so
 * the same passphrase always gives the same key and IV. Encrypting pads the passphrase into a
 * 32-byte key and a 16-byte IV, writes the text through a CryptoStream and returns Base64.
 * DecryptString reverses those steps and needs the identical passphrase. The private helpers do
 * the stream work and are reached only through the two public methods.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Evvoto.Mobile.Core.Crypto
{
    public static class Crypto
    {
        public static string Encrypting(string message, string passPhrase)
        {
            using (new AesCryptoServiceProvider())
            {
                // For example, passphrase abc gives a key of abc plus 29 spaces and an IV of abc
                // plus 13 underscores. PadRight never shortens, so a passphrase longer than 16
                // characters gives an IV of the wrong length and setting aes.IV throws. ASCII
                // encoding turns non-ASCII characters into '?'.
                var key = Encoding.ASCII.GetBytes(passPhrase.PadRight(32, ' '));
                var iv = Encoding.ASCII.GetBytes(passPhrase.PadRight(16, '_'));
                var encrypted = EncryptStringToBytes_Aes(message, key, iv);
                return Convert.ToBase64String(encrypted);
            }
        }

        private static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            //Check arguments.
            if (string.IsNullOrWhiteSpace(plainText))
                throw new ArgumentNullException(nameof(plainText));
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException(nameof(Key));
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException(nameof(IV));
            byte[] encrypted;
            // Create an Aes object
            // with the specified key and IV.
            // ReSharper disable once UseObjectOrCollectionInitializer
            using (var aes = new AesCryptoServiceProvider())
            {
                // ReSharper disable once UseObjectOrCollectionInitializer
                aes.Key = Key;
                aes.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                // Create the streams used for encryption.
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer closes the CryptoStream, which writes the final
                        // padded block, so ms.ToArray must come after it. With default PKCS7
                        // padding, 5 bytes of text give 16 bytes of ciphertext, or 24 Base64
                        // characters.
                        using (var sw = new StreamWriter(cs))
                            sw.Write(plainText);
                        encrypted = ms.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        public static string DecryptString(string message, string passPhrase)
        {
            using (new AesCryptoServiceProvider())
            {
                var cipherText = Convert.ToBase64String(Encoding.UTF8.GetBytes(message));
                var key = Encoding.ASCII.GetBytes(passPhrase.PadRight(32, ' '));
                var iv = Encoding.ASCII.GetBytes(passPhrase.PadRight(16, '_'));
                // The message must be Base64 text that Encrypting produced, and the passphrase
                // must match, because the key and IV are rebuilt the same way. Any other
                // passphrase makes decryption fail or return wrong text.
                return DecryptStringFromBytes_Aes(Convert.FromBase64String(message), key, iv);
            }
        }

        private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = "";
            // Create an Aes object
            // with the specified key and IV.
            // ReSharper disable once UseObjectOrCollectionInitializer
            using (var aes = new AesCryptoServiceProvider())
            {
                // ReSharper disable once UseObjectOrCollectionInitializer
                aes.Key = Key;
                aes.IV = IV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                // Create the streams used for decryption.
                using (var ms = new MemoryStream(cipherText))
                {
                    using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        using (var sr = new StreamReader(cs))
                            plaintext = sr.ReadToEnd();
                    }
                }
            }


            return plaintext;
        }
    }
}
