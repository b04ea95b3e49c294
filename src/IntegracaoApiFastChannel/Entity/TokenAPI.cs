/*
 * Client credentials that GetToken reads from configuration and joins into its form-encoded token
 * request.
 */
namespace IntegracaoApiFastChannel.Entity
{
    public class TokenAPI
    {
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string Scope { get; set; }
    }
}
