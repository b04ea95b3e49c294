/*
 * Error code and message block shared by the order and price replies.
 */
namespace IntegracaoApiFastChannel.Response
{
    public class ResponseStatus
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
