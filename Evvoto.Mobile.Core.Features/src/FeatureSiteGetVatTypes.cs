/*
 * Returns the VAT types through the cache service under the fixed CacheKeys.VatTypes key, passing
 * the service's GetVatTypes call with the feature's cancellation token as the fetch delegate.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using System.Collections.Generic;
using System.Threading.Tasks;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureSiteGetVatTypes : CancellableFeature, IFeatureSiteGetVatTypes
	{
		private readonly ICacheService _cacheService;
		private readonly IChupacabraService _chupacabraService;
		
		/// <summary>
		/// Null arguments fall back to the services registered in Splat's Locator.Current.
		/// </summary>
		public FeatureSiteGetVatTypes(
			ICacheService cacheService = null,
			IChupacabraService chupacabraService = null)
		{
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
		}

		public Task<IEnumerable<ApiVatType>> Execute()
		{
			return _cacheService.GetOrFetchLatest<IEnumerable<ApiVatType>>(
				CacheKeys.VatTypes,
				() => _chupacabraService.GetVatTypes(CancellationToken.Token)
			);
		}
	}
}
