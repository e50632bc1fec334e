namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Order types, valued as the server's orderTypeId.
    /// </summary>
    public enum BasketDelivery
    {
        Collection = 1,
        Delivery = 2,
        Room = 3,
        Table = 4
    }
}
