namespace Evvoto.Mobile.Core.Models
{
	/// <summary>
	/// Device identifier used in registration.
	/// </summary>
	public class Device {

		public string identifier { get; set; }


	}
}
