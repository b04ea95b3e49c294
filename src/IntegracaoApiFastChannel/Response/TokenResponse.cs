/*
 * Token reply parsed by GetToken, with its expiry reckoned locally from when the object was built.
 */
namespace IntegracaoApiFastChannel.Response
{
    using System;

    public class TokenResponse
    {
        /// <summary>
        /// Set in the constructor, which Newtonsoft runs while deserializing, so it marks when the
        /// reply was parsed.
        /// </summary>
        private readonly DateTime _creationDate;

        public string token_type { get; set; }
        public int expires_in { get; set; }
        public int ext_expires_in { get; set; }
        public string access_token { get; set; }
        public TokenResponse()
        {
            _creationDate = DateTime.UtcNow;
        }

        /// <summary>
        /// A token built at time T with expires_in 3600 stays valid until T plus 3600 seconds;
        /// expires_in 0, as when the field is missing, counts as expired at once.
        /// </summary>
        public bool IsExpired()
        {
            if (expires_in == 0) return true;

            DateTime expirationTime = _creationDate.AddSeconds(expires_in);

            return expirationTime < DateTime.UtcNow;
        }
    }
}
