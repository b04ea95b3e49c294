/*
 * Request-parameters block of an OrderCurrentStatusResponse, carrying only the order id.
 */
namespace IntegracaoApiFastChannel.Entity
{
    public class RequestParams
    {
        public int OrderId { get; set; }
    }
}
