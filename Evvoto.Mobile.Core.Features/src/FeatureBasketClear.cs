/*
 * Empties the given in-memory basket; the cached JSON copy of the basket is not touched here.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using DynamicData;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureBasketClear : IFeatureBasketClear
	{
		public void Execute(SourceCache<BasketProduct, string> products)
		{
			products.Clear();
		}
	}
}
