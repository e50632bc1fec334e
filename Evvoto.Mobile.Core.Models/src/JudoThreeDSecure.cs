/*
 * Carries one flag, attempted, for 3-D Secure.
 */
namespace Evvoto.Mobile.Core.Models
{
	public class JudoThreeDSecure {

		public bool attempted { get; set; }


	}
}
