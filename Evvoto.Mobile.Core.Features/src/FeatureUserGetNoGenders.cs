/*
 * Alternative gender source that offers no choices, returning a new empty list on each call.
 */
using System.Collections.Generic;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureUserGetNoGenders : IFeatureUserGetGenders
	{
		public List<ApiGender> Get() =>
			new List<ApiGender>();
	}
}
