/*
 * Carries the client id and secret, which are fixed when the object is built, and a refresh token
 * that can be replaced.
 */
namespace Velrovo.UniConnect.Salesforce
{
    public class SalesforceCredentials
    {
        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        /// <summary>
        /// The connector reads this once, in its constructor, and never writes renewed tokens back
        /// to it.
        /// </summary>
        public string RefreshToken { get; set; }

        public SalesforceCredentials(string clientId, string clientSecret, string refreshToken)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            RefreshToken = refreshToken;
        }
    }
}
