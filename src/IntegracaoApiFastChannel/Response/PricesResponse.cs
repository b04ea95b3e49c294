/*
 * Shape of the JSON reply from SetProductPrice, on success or from a parsable error body; fields
 * missing from the JSON keep their defaults of null, 0 or false.
 */
using IntegracaoApiFastChannel.Entity;

namespace IntegracaoApiFastChannel.Response
{
    public class PricesResponse
    {
        public int HttpStatusCode { get; set; }
        public bool Success { get; set; }
        public RequestParamsPrice RequestParams { get; set; }
        public PayloadPrice Payload { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
    }
}
