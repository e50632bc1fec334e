/*
 * Pairs a contact method id with its description.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiContactMethod
	{
		public int contactMethodId { get; set; }
		public string contactMethodDescription { get; set; }
	}
}
