/*
 * Body for a new e-voucher: transaction reference, card type, delivery option, message, number of
 * people, float amount and terms agreement, plus an array of person records holding name, address
 * type, postal address and email.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiEvoucherNew
    {
        public string transactionRef { get; set; }
        public int cardTypeId { get; set; }
        public int deliveryOptionId { get; set; }
        public string message { get; set; }
        public int nPeople { get; set; }
        public float amount { get; set; }

        /// <summary>
        /// No initializer, so the array stays null unless it is supplied.
        /// </summary>
        public ApiEvoucherPerson[] persons { get; set; }
        public bool agreedTC { get; set; }
    }

    public class ApiEvoucherPerson
    {
        public int addressTypeId { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string addressLine1 { get; set; }

        public string addressLine2 { get; set; }

        public string city { get; set; }

        public string county { get; set; }

        public string country { get; set; }

        public string postCode { get; set; }

        public string email { get; set; }
    }
}
