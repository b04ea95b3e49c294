/*
 * Shape of the JSON reply to current-status calls, returned by GetOrderCurrentStatus and
 * SetOrderCurrentStatus both on success and from a parsable error body.
 * OrderCurrentStatusResponseErro is the same without RequestParams and Payload.
 */
using IntegracaoApiFastChannel.Entity;

namespace IntegracaoApiFastChannel.Response
{
    public class OrderCurrentStatusResponse
    {
        public bool Success { get; set; }
        public int HttpStatusCode { get; set; }
        public RequestParams RequestParams { get; set; }
        public PayloadCurrentStatus Payload { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
    }

    public class OrderCurrentStatusResponseErro
    {
        public bool Success { get; set; }
        public int HttpStatusCode { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
    }
}
