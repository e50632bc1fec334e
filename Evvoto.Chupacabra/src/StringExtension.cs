using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Evvoto.Chupacabra
{
    internal static class StringExtension
    {
        internal static string EncodeToBase64Format(this string value)
        {
            var base64Encoded = "";
            if (string.IsNullOrWhiteSpace(value)) return base64Encoded;
            base64Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            return base64Encoded;
        }
    }
}
