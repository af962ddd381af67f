/*
 * Obtains and renews OAuth2 access tokens so the connector can announce that it is ready. The
 * constructor stores the credentials, seeds the refresh token from them, builds the browser
 * authorization URI and starts a refresh at once; Initialize starts the same refresh again.
 * SetAccessCode trades an authorization code for tokens. Both that exchange and the refresh post
 * to the token endpoint without blocking and pass the finished request to HandleTokenResponse.
 * That method updates the shared token fields and raises RefreshTokenChanged, plus EngineReady the
 * first time it succeeds. LoginRequired fires when no refresh token is stored or the token
 * endpoint answers 400 or 401.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using Newtonsoft.Json;

using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Web;

using Velrovo.UniConnect.OAuthClient;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.UniConnect.Salesforce
{
    public partial class SalesforceConnector : ISearchEngine, IDisposable, ISsoAuthenticated
    {
        private readonly SalesforceCredentials salesforceCredentials;

        /// <summary>
        /// Sent both in the authorize URI and in the code exchange; OAuth2 requires the two values
        /// to match.
        /// </summary>
        private readonly string REDIRECTURI = @"https://crm-tenant.example/services/oauth2/success";

        /// <summary>
        /// Set only by HandleTokenResponse, and reset to empty by any failed token request.
        /// </summary>
        private string accessToken = "";
        private string refreshToken = "";

        /// <summary>
        /// Limits EngineReady to one raise; later successful refreshes update the tokens without
        /// announcing readiness again.
        /// </summary>
        private bool engineReportedReady = false;

        public event EventHandler LoginRequired;
        protected virtual void OnLoginRequired(EventArgs e)
        {
            LoginRequired?.Invoke(this, e);
        }

        public string AuthenticateUri { get; private set; }

        public string WindowTitle { get { return "Salesforce Login"; } }
        public string EngineName { get { return "Salesforce"; } }

        public bool IsRemoteSearch => true;

        public event ItemEventHandler<string> RefreshTokenChanged;
        protected virtual void OnRefreshTokenChanged(ItemEventArgs<string> e)
        {
            RefreshTokenChanged?.Invoke(this, e);
        }

        public event EventHandler EngineReady;
        protected virtual void OnEngineReady(EventArgs e)
        {
            engineReportedReady = true;
            EngineReady?.Invoke(this, e);
        }

        /// <summary>
        /// Because the refresh starts here, an empty stored refresh token raises LoginRequired
        /// during construction, to handlers already attached by then.
        /// </summary>
        public SalesforceConnector(SalesforceCredentials salesforceCredentials)
        {
            this.salesforceCredentials = salesforceCredentials;

            refreshToken = salesforceCredentials.RefreshToken;

            // Scope and redirect are URL-encoded, while the client id goes into the query
            // unchanged.
            var scope = HttpUtility.UrlEncode("refresh_token");
            var redirect = HttpUtility.UrlEncode(REDIRECTURI);

            AuthenticateUri = $"https://crm-tenant.example/services/oauth2/authorize?response_type=code&client_id={salesforceCredentials.ClientId}&response_mode=query&scope={scope}&redirect_uri={redirect}";

            GetAccessToken();
        }

        public void Initialize()
        {
            GetAccessToken();
        }

        public SearchResult ResolveNumber(string number, string callid, SearchResult result, ref List<string> specialTags)
        {
            return null;
        }

        public IEnumerable<SearchResult> Search(string searchStrings, Type resultType)
        {
            return new List<SearchResult>();
        }

        /// <summary>
        /// Sends the client id in the form body and no Basic authorization header, unlike the
        /// refresh in GetAccessToken.
        /// </summary>
        public void SetAccessCode(string code)
        {
            var data = new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "scope", "refresh_token" },
                { "client_id", salesforceCredentials.ClientId },
                { "redirect_uri", REDIRECTURI }
            };

            var request = XmlWebRequest.Post(@"https://crm-tenant.example/services/oauth2/token",
                data, "", "", "", "");

            // The handler ignores the event args and reads the result from the captured request.
            request.Finished += (object s, ItemEventArgs<XmlResult> ev) =>
            {
                HandleTokenResponse(request);
            };

            request.Enqueue();
        }

        private void GetAccessToken()
        {
            // A null or empty refresh token cannot be renewed silently, so no request is sent.
            if (string.IsNullOrEmpty(refreshToken))
            {
                Log.Debug("No salesforce refresh-token found. Requesting user login.", tag: Velrovo.UniConnect.Logging.Tag.OAuthClient);
                OnLoginRequired(EventArgs.Empty);
                return;
            }

            // Example: client id "a" and secret "b" yield "Basic " followed by the base64 of
            // "a:b", which is "Basic YTpi".
            var serviceCredentials = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(salesforceCredentials.ClientId + ":" + salesforceCredentials.ClientSecret));

            var data = new Dictionary<string, string>{
                            { "grant_type", "refresh_token" },
                            { "refresh_token", refreshToken } };

            var request = XmlWebRequest.Post(@"https://crm-tenant.example/services/oauth2/token",
                  data, "", "", "", serviceCredentials);

            request.Finished += (object s, ItemEventArgs<XmlResult> ev) =>
            {
                HandleTokenResponse(request);
            };

            request.Enqueue();
        }

        /// <summary>
        /// Only status 200 counts as success, and its body is read as JSON.
        /// </summary>
        private void HandleTokenResponse(XmlWebRequest request)
        {
            if (request.Result.HttpResultCode == 200)
            {
                var accessResponse = JsonConvert.DeserializeObject<AccessTokenResponse>(request.Result.Content);
                // Replaced when the response carries a renewal token; otherwise the stored one is
                // kept.
                if (!string.IsNullOrEmpty(accessResponse.RefreshToken))
                    refreshToken = accessResponse.RefreshToken;
                accessToken = accessResponse.AccessToken;

                // Raised after every successful response, even when the refresh token did not
                // change.
                OnRefreshTokenChanged(refreshToken);

                if (!engineReportedReady)
                    OnEngineReady(EventArgs.Empty);
            }
            else
            {
                // Any other status clears the access token; only 400 and 401 also ask for a new
                // login, while other codes are just logged.
                Log.Error($"Salesforce authentication: Could not create access token. HttpResult={request.Result.HttpResultCode};", tag: Velrovo.UniConnect.Logging.Tag.OAuthClient);
                accessToken = "";

                if (request.Result.HttpResultCode == 401 || request.Result.HttpResultCode == 400)
                {
                    OnLoginRequired(EventArgs.Empty);
                }
            }
        }
    }
}
