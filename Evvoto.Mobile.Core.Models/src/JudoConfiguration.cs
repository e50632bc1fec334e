/*
 * Immutable merchant id, token and secret for Judo, with a parent flag that defaults to false. All
 * values are fixed at construction.
 */
namespace Evvoto.Mobile.Core.Models
{
    public class JudoConfiguration
    {
        public bool IsParent { get; }
        public string MerchantId { get; }
        public string Token { get; }
        public string Secret { get; }

        public JudoConfiguration(string merchantId, string token, string secret, bool isParent = false)
        {
            MerchantId = merchantId;
            Token = token;
            Secret = secret;
            IsParent = isParent;
        }
    }
}
