/*
 * JSON body of the price PUT: the price table and the two prices.
 */
namespace IntegracaoApiFastChannel.Request
{
    public class PricesRequest
    {
        public int PriceTableId { get; set; }
        public int ListPrice { get; set; }
        public int SalePrice { get; set; }
    }
}
