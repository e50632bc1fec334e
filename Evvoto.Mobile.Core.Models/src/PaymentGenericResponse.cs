/*
 * Holds a payment response's status number and operation type text.
 */
namespace Evvoto.Mobile.Core.Models {
	public class PaymentGenericResponse {
		public int status { get; set; }
		public string operationType { get; set; }
	}

}
