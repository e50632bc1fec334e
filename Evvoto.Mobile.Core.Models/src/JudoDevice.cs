/*
 * Carries a single device identifier string.
 */
namespace Evvoto.Mobile.Core.Models
{
	public class JudoDevice {

		public string identifier { get; set; }


	}
}
