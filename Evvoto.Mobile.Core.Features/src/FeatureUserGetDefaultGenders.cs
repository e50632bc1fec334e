/*
 * Provides a fixed, hard-coded gender list instead of loading one from the server.
 */
using System.Collections.Generic;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureUserGetDefaultGenders : IFeatureUserGetGenders
	{
		/// <summary>
		/// A new list is built on each call. Other and Prefer not to say both carry the value U, so
		/// the value alone cannot tell them apart.
		/// </summary>
		public List<ApiGender> Get() =>
			new List<ApiGender>
			{
				new ApiGender { DisplayName = "Male", Value = "M" },
				new ApiGender { DisplayName = "Female", Value = "F" },
				new ApiGender { DisplayName = "Other", Value = "U" },
				new ApiGender { DisplayName = "Prefer not to say", Value = "U" }
			};
	}
}
