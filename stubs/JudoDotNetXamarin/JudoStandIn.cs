// Stand-in for the JudoPay gateway client behind JudoDotNetXamarin's pages (not served here): a page's button
// registers a card or pays with a saved one at the gateway whose address the app's platform configures, with the
// page's Judo settings (the merchant's credentials, judo id, amount, references). Here that gateway is the card
// payment service's stand-in (stubs/ChupacabraServer), which declines unless a test approved the next payment.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using JudoPayDotNet.Models;

namespace JudoDotNetXamarin
{
    public static class JudoStandIn
    {
        private static readonly HttpClient Http = new HttpClient();

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// The gateway's address, e.g. "https://gw1.judopay.com/": the app's environment URL, set by the platform.
        /// </summary>
        public static string Gateway { get; set; }

        /// <summary>
        /// Sends one registration ("registercard") or payment ("payments") to the gateway, the card's details added to
        /// the page's settings: its receipt, approved ("Success") or declined, or an error when the gateway refuses
        /// the request or cannot be reached.
        /// </summary>
        internal static async Task<IResult<ITransactionResult>> Send(string transaction, Judo judo, Dictionary<string, object> card)
        {
            card["judoId"] = judo.JudoId;
            card["yourConsumerReference"] = judo.ConsumerReference;
            card["yourPaymentReference"] = judo.PaymentReference;
            card["yourPaymentMetaData"] = judo.MetaData;
            card["amount"] = judo.Amount;
            card["currency"] = judo.Currency;
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Gateway), "transactions/" + transaction))
            {
                Content = JsonContent.Create(card)
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(judo.Token + ":" + judo.Secret)));
            try
            {
                using var response = await Http.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                    return new Result<ITransactionResult>(null, await response.Content.ReadFromJsonAsync<ModelError>(Json));
                return new Result<ITransactionResult>(await response.Content.ReadFromJsonAsync<PaymentReceiptModel>(Json));
            }
            catch (HttpRequestException e)
            {
                return new Result<ITransactionResult>(null, new ModelError { Message = e.Message });
            }
        }
    }
}
