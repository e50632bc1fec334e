using System.Collections.Generic;

namespace Evvoto.Chupacabra.Models.Request
{
    /// <summary>
    /// Checkout request; several fields carry defaults so a partly filled object still serialises
    /// with set values.
    /// </summary>
    public class ApiOrderCheckoutPost
    {
        public int channelId { get; set; }

        public int addressId { get; set; }

        public int siteId { get; set; }

        public int locationId { get; set; }

        public string email { get; set; }

        /// <summary>
        /// Sent as a string, so the caller decides the date format the server expects.
        /// </summary>
        public string orderDate { get; set; }

        public int currencyId { get; set; }

        public bool isTest { get; set; }

        /// <summary>
        /// Empty rather than null, so the field is always a string on the wire.
        /// </summary>
        public string specialInstructions { get; set; } = "";

        public int cardId { get; set; }

        public decimal totalDiscounts { get; set; }

        public int vatTypeId { get; set; }

        public int deliveryLocationId { get; set; }

        public string deliveryLocationName { get; set; }

        /// <summary>
        /// Defaults to order type 1 when not set.
        /// </summary>
        public int orderTypeId { get; set; } = 1;

        public string orderStatus { get; set; } = "";

        /// <summary>
        /// Null unless set; no list is created here, unlike orderLineOptions.
        /// </summary>
        public List<ApiOrderLines> orderLines { get; set; }
    }


    /// <summary>
    /// Option chosen on an order line, with its own price and VAT.
    /// </summary>
    public class ApiOrderLineOptions
    {
        /// <summary>
        /// Product option ID
        /// </summary>
        public int productOptionId { get; set; }

        /// <summary>
        /// Quantity
        /// </summary>
        public float? qty { get; set; }

        /// <summary>
        /// Price
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// VAT amount
        /// </summary>
        public float? vat { get; set; }

        /// <summary>
        /// Short description
        /// </summary>
        public string shortDescription { get; set; }

        /// <summary>
        /// Nullable but defaults to true, so the option counts as VAT-bearing unless cleared or set
        /// to false.
        /// </summary>
        public bool? vatable { get; set; } = true;
    }


    /// <summary>
    /// One product line of an order.
    /// </summary>
    public class ApiOrderLines
    {
        /// <summary>
        /// Product ID
        /// </summary>
        public int productId { get; set; }

        /// <summary>
        /// Menu product ID
        /// </summary>
        public int menuProductId { get; set; }

        /// <summary>
        /// Product group ID
        /// </summary>
        public int productGroupId { get; set; }

        /// <summary>
        /// Product group description
        /// </summary>
        public string productGroupDescription { get; set; }

        /// <summary>
        /// Short description
        /// </summary>
        public string shortDescription { get; set; }

        /// <summary>
        /// Quantity
        /// </summary>
        public float? qty { get; set; }

        /// <summary>
        /// Price
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// VAT amount
        /// </summary>
        public float? vat { get; set; }

        /// <summary>
        /// Discount amount with 2 decimal
        /// </summary>
        public decimal discount { get; set; }

        /// <summary>
        /// Defaults to true, as on options.
        /// </summary>
        public bool? vatable { get; set; } = true;

        /// <summary>
        /// Every new line starts with this status string.
        /// </summary>
        public string orderLineStatus { get; set; } = "OSL_OPEN";

        /// <summary>
        /// List of product options
        /// </summary>
        public List<ApiOrderLineOptions> orderLineOptions { get; set; } = new List<ApiOrderLineOptions>();
    }

    /// <summary>
    /// Time slot request covering several products at once.
    /// </summary>
    public class ApiTimeSlot
    {
        public int[] productId { get; set; }

        public string timeSlot { get; set; }

        public int numberItems { get; set; }
    }
}
