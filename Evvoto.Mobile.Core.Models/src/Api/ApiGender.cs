/*
 * Pairs a display text with a separate Value string, so the label shown can differ from the value
 * kept.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiGender
	{
		public string DisplayName { get; set; }
		public string Value { get; set; }
	}
}
