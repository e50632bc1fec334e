/*
 * Fetches the reward transactions for a card over a start-to-end range and deserializes the JSON
 * string reply into ApiTransactions.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserGetTransactionHistory : CancellableFeature, IFeatureUserGetTransactionHistory
    {
        private readonly IChupacabraService _chupacabraService;

        public FeatureUserGetTransactionHistory(IChupacabraService chupacabraService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        /// <summary>
        /// start and end are passed through as strings without parsing or checks, so their format
        /// is whatever the service expects. The result is returned directly and not written to the
        /// cache here.
        /// </summary>
        public async Task<ApiTransactions> Execute(int cardId, string start, string end) =>
            JsonConvert.DeserializeObject<ApiTransactions>(
                await _chupacabraService.GetRewardTransactions(cardId, start, end, CancellationTokenFeature.Token));
    }
}
