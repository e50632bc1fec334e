/*
 * Extension methods that AES-encrypt a string under a key from the caller, using a fresh random IV
 * each time, and decrypt the result. Encrypt puts the 16-byte IV in front of the ciphertext and
 * Base64-encodes the whole, and Decrypt splits that prefix off again, so the two only work as a
 * pair. Both return the input unchanged when it is null or empty, and return an empty string on
 * any failure.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Evvoto.Mobile.Core
{
    public static class EncryptionUtils
    {
        public const string JudoQueryKeyQA = @"REPLACE_WITH_32_CHAR_QA_KEY_0000"; // 32 Character Key

        public const string JudoQueryKeyLive = @"REPLACE_WITH_32_CHAR_LIVE_KEY_00"; // 32 Character Key

        public static string Encrypt(this string value, string keyValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            try
            {
                // The key is the UTF-8 bytes of keyValue, and AES accepts only 16, 24 or 32 bytes.
                // Any other length throws inside the try, and the method returns an empty string.
                var key_bytes = System.Text.Encoding.UTF8.GetBytes(keyValue);

                using (var sa = Aes.Create())
                {
                    using (var ct = sa.CreateEncryptor(key_bytes, sa.IV))
                    {
                        using (var ms = new MemoryStream())
                        {
                            using (var cs = new CryptoStream(ms, ct, CryptoStreamMode.Write))
                            {
                                // Disposing the writer closes the CryptoStream and flushes the
                                // final padded block, which has to happen before ms.ToArray reads
                                // the ciphertext.
                                using (var sw = new StreamWriter(cs))
                                {
                                    sw.Write(value);
                                }
                            }

                            var iv = sa.IV;
                            var array = ms.ToArray();
                            // The layout is IV first, then ciphertext: for 5 bytes of text, 16 IV
                            // bytes plus 16 ciphertext bytes make 32 bytes, or 44 Base64
                            // characters.
                            var destinationArray = new byte[iv.Length + array.Length];
                            Buffer.BlockCopy(iv, 0, destinationArray, 0, iv.Length);
                            Buffer.BlockCopy(array, 0, destinationArray, iv.Length, array.Length);

                            var encodedString = Convert.ToBase64String(destinationArray);
                            Convert.FromBase64String(encodedString);

                            return encodedString;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return System.String.Empty;
            }
        }


        public static string Decrypt(this string value, string keyValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            try
            {
                // Base64 contains no spaces, so this restores '+' characters that form URL
                // decoding has turned into spaces.
                value = value.Replace(" ", "+");
                var array = Convert.FromBase64String(value);
                var iv_bytes = new byte[16];
                // Input shorter than 16 bytes makes this length negative, which throws, so the
                // method returns an empty string.
                var encrypted_byte = new byte[array.Length - iv_bytes.Length];
                Buffer.BlockCopy(array, 0, iv_bytes, 0, iv_bytes.Length);
                Buffer.BlockCopy(array, iv_bytes.Length, encrypted_byte, 0, array.Length - iv_bytes.Length);
                var key_bytes = System.Text.Encoding.UTF8.GetBytes(keyValue);

                using (var sa = Aes.Create())
                {
                    using (var ct = sa.CreateDecryptor(key_bytes, iv_bytes))
                    {
                        string text;
                        using (var ms = new MemoryStream(encrypted_byte))
                        {
                            using (var cs = new CryptoStream(ms, ct, CryptoStreamMode.Read))
                            {
                                using (var sr = new StreamReader(cs))
                                {
                                    text = sr.ReadToEnd();
                                }
                            }
                        }

                        return text;
                    }
                }
            }
            catch (Exception)
            {
                return System.String.Empty;
            }
        }
    }
}
