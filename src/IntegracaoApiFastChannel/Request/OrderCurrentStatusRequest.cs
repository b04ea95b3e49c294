/*
 * JSON body of the status-change PUT: the order and the status id to set.
 */
namespace IntegracaoApiFastChannel.Request
{
    public class OrderCurrentStatusRequest
    {
        public int OrderId { get; set; }
        public int OrderStatusId { get; set; }
    }
}
