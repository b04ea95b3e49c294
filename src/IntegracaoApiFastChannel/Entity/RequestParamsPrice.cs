/*
 * Request-parameters block of a PricesResponse: product id, price table and both prices.
 */
namespace IntegracaoApiFastChannel.Entity
{
    public class RequestParamsPrice
    {
        public string ProductId { get; set; }
        public int PriceTableId { get; set; }
        public int ListPrice { get; set; }
        public int SalePrice { get; set; }
    }

}
