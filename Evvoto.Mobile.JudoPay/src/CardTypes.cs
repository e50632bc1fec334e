/*
 * Holds a fixed, ordered list of card type display names, with "Unknown" at position 0.
 */
namespace Evvoto.Mobile.JudoPay
{
    public static class CardTypes
    {
        /// <summary>
        /// The array holds 28 names, so valid indexes run from 0 to 27. Reordering entries changes
        /// the name returned for a given index.
        /// </summary>
        public static string[] CardType =
        {
            "Unknown",
            "Visa",
            "Mastercard",
            "Visa Electron",
            "Switch",
            "Solo", 
            "Laser", 
            "China Union Pay", 
            "Amex",
            "JCB", 
            "Maestro", 
            "Visa Debit", 
            "Mastercard Debit",
            "Visa Purchasing", 
            "Discover", 
            "Carnet", 
            "Carte Bancaire", 
            "Diners Club",
            "ELO", 
            "Farmers cards", 
            "Soriana", 
            "Private Label Card", 
            "Q Card", 
            "Style", 
            "True Rewards",
            "UATP", 
            "Bankard", 
            "Banamex costco"
        };
    }
}
