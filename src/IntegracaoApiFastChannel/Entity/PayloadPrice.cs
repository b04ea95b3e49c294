/*
 * Payload of a price update reply, read back by SetProductPrice inside PricesResponse.
 */
namespace IntegracaoApiFastChannel.Entity
{
    public class PayloadPrice
    {
        public string Id { get; set; }
        public int PriceTableId { get; set; }
        public int LisPrice { get; set; }
        public int SalePrice { get; set; }
    }
}
