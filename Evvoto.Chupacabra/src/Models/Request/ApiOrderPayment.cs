/*
 * Order payment that adds gateway, method, date string, decimal amount, card digits and type,
 * order type and cost centre to the inherited ApiPayment fields.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiOrderPayment : ApiPayment
    {
        public string paymentGateway { get; set; }

        public string paymentMethod { get; set; }

        public string date { get; set; }

        public decimal amount { get; set; }

        public string lastDigits { get; set; }

        public string cardType { get; set; }

        public int orderTypeId { get; set; }

        public string orderTypeInfo { get; set; }

        public int costCentreId { get; set; }
    }
}
