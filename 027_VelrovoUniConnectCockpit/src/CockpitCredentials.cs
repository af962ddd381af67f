/*
 * Holds the settings needed to ask for a token: request URL, tenant, client, scope and refresh
 * token, all given through the constructor.
 */
namespace Velrovo.UniConnect.Cockpit
{
    public class CockpitCredentials
    {

        public string RequestUrl { get; private set; }
        public string TenantId { get; private set; }
        public string ClientId { get; private set; }
        public string Scope { get; private set; }
        /// <summary>
        /// Unlike the other values, the refresh token can be replaced after construction.
        /// </summary>
        public string RefreshToken { get; set; }

        public CockpitCredentials(string requestUrl, string tenantId, string clientId, string scope, string refreshToken)
        {
            this.RequestUrl = requestUrl;
            this.TenantId = tenantId;
            this.ClientId = clientId;
            this.Scope = scope;
            this.RefreshToken = refreshToken;
        }
    }
}
