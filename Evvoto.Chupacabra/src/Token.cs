using System;
using Evvoto.Chupacabra.Models.Response;

namespace Evvoto.Chupacabra
{
    internal class Token
    {
        internal string ChupacabraToken { get; set; }
        internal string ChupacabraSecret { get; set; }
        internal string Connection { get; set; }

        internal string AccessToken { get; set; }
        internal string RefreshToken { get; set; }
        internal string TokenType { get; set; }
        internal int ExpireIn { get; set; }

        internal string Basic => StringExtension.EncodeToBase64Format(ChupacabraToken + ":" + ChupacabraSecret);
        internal string Current => AccessToken;
        internal string Refresh => TokenType + " " + RefreshToken;

        public Token(string connection)
        {
            Connection = connection;
            var passphrase = CryptoService.DecryptStringV1(Connection, Environment.GetEnvironmentVariable("RENBEMEX_CONNECTION_PASSPHRASE") ?? "CONNECTION_PASSPHRASE_PLACEHOLDER");
            ChupacabraToken = passphrase.Split('|')[0];
            ChupacabraSecret = passphrase.Split('|')[1];
        }

        internal void Set(GetTokenResponse response)
        {
            AccessToken = response.AccessToken;
            RefreshToken = response.RefreshToken;
            TokenType = response.TokenType;
            ExpireIn = response.ExpiresIn;
        }

        private string GenerateBasic()
        {
            var authRequest = StringExtension.EncodeToBase64Format(ChupacabraToken + ":" + ChupacabraSecret);
            return "Basic" + " " + authRequest;
        }
    }
}
