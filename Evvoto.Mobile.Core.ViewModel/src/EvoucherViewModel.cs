/*
 * Display row for one e-voucher on sale: the card type id that selects it, its description and a
 * price already formatted as text.
 */
namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherViewModel
    {
        public int CardTypeId { get; set; }

        public string Description { get; set; }

        public string Price { get; set; }

        public EvoucherViewModel(int cardTypeId, string description, string price)
        {
            CardTypeId = cardTypeId;
            Description = description;
            Price = price;
        }
    }
}
