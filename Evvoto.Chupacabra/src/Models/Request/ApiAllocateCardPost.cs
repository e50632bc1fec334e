/*
 * Request body naming the card type to allocate by its integer id.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiAllocateCardPost
    {
        public int cardTypeId { get; set; }
    }
}
