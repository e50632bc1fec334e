/*
 * Clears the cached transaction history for one card by deleting its cache entry; nothing is sent
 * to the server.
 */
using Evvoto.Mobile.Core.Interfaces;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserCleanTransactionHistory : IFeatureUserCleanTransactionHistory
    {
        private readonly ICacheService _cacheService;

        public FeatureUserCleanTransactionHistory(ICacheService cacheService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        public void Execute(int cardId)
        {
            // The key is built from the card id, so only that card's cached history is removed and
            // other cards keep theirs.
            _cacheService.Delete(CacheKeys.UserTransactionHistory(cardId));
        }
    }
}
