/*
 * Abstract base for CRM search indexes. It holds OAuth credentials and a refresh token, and it
 * turns that token into an authorized HttpClient through the Microsoft identity token endpoint. It
 * also runs the subclass's CacheRefreshThread on a background thread, which StartIndex and
 * StopIndex control, and it formats phone numbers to E.164 for caching. The refresh token is
 * shared state: SetAccessCode and GetClient both overwrite it from their reply handlers. Two
 * AutoResetEvents link these paths. StopIndex sets both, so a waiting thread or a blocked
 * GetClient is released.
 */
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Web;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.OAuthClient;
using Velrovo.UniConnect.SearchEngine;
using NewtonsoftJson = Newtonsoft.Json;

namespace Velrovo.UniConnect.Crm
{
    internal abstract class Index : IIndex
    {

        /// <summary>
        /// One hour, built from hours, minutes and seconds.
        /// </summary>
        protected readonly TimeSpan CACHE_REFRESH_FREQUENCY = new TimeSpan(1, 0, 0);

        /// <summary>
        /// Sent with the authorization-code exchange; OAuth requires it to match the redirect URI
        /// used when the code was issued.
        /// </summary>
        private readonly string REDIRECTURI = "https://login.microsoftonline.com/common/oauth2/nativeclient";

        /// <summary>
        /// Not assigned in this class; both token requests read it when their bodies are built.
        /// </summary>
        protected string Scope;

        protected readonly CrmCredentials crmCredentials;
        /// <summary>
        /// Starts from the stored credentials and is replaced by each successful token reply in
        /// SetAccessCode and GetClient.
        /// </summary>
        protected string refreshToken;

        protected bool refreshThreadRunning;
        protected Thread refreshThread;
        /// <summary>
        /// Set by StopIndex and after a successful SetAccessCode; nothing in this class waits on
        /// it.
        /// </summary>
        protected AutoResetEvent refreshWaiter = new AutoResetEvent(false);
        /// <summary>
        /// GetClient blocks on this until its token reply handler sets it; StopIndex also sets it
        /// so a blocked GetClient returns early.
        /// </summary>
        protected AutoResetEvent waitForResponse = new AutoResetEvent(false);
        protected readonly object refreshLock = new object();
        /// <summary>
        /// Default region used to parse numbers written without a country prefix.
        /// </summary>
        private string regionCode;

        public event EventHandler LoginRequired;
        protected virtual void OnLoginRequired(EventArgs e)
        {
            LoginRequired?.Invoke(this, e);
        }

        public event ItemEventHandler<string> RefreshTokenChanged;
        protected virtual void OnRefreshTokenChanged(ItemEventArgs<string> e)
        {
            RefreshTokenChanged?.Invoke(this, e);
        }

        public event EventHandler CacheCreated;
        protected virtual void OnCacheCreated(EventArgs e)
        {
            CacheCreated?.Invoke(this, e);
        }

        public Index(CrmCredentials crmCredentials)
        {
            this.crmCredentials = crmCredentials;
            refreshToken = crmCredentials.RefreshToken;
            // The region comes from the current culture's name; a neutral or invariant culture
            // makes RegionInfo throw, so the current region is used then.
            RegionInfo region;
            try
            {
                region = new RegionInfo(CultureInfo.CurrentCulture.Name);
            }
            catch (ArgumentException)
            {
                region = RegionInfo.CurrentRegion;
            }
            regionCode = region.TwoLetterISORegionName;
        }

        public void StartIndex()
        {
            // Shares refreshLock with StopIndex so the running flag and thread field change
            // together.
            lock (refreshLock)
            {
                refreshThreadRunning = true;
                // refreshThread is never reset, so only the first call creates a thread. Later
                // calls, even after StopIndex, only set the flag back to true and log.
                if (refreshThread == null)
                {
                    refreshThread = new Thread(CacheRefreshThread);
                    refreshThread.Start();
                }
                else
                {
                    Log.Warn("CRM refresh thread already running. ignoring start.", context: null, (Tag)UniConnectTag.Cache);
                }
            }
        }

        public void StopIndex()
        {
            lock (refreshLock)
            {
                // Clearing the flag alone would not wake a waiting thread, so both events are set
                // as well.
                refreshThreadRunning = false;
                refreshWaiter.Set();
                waitForResponse.Set();
            }
        }

        public abstract string IndexName { get; }

        public abstract List<SearchResult> SearchByName(string term, Type resultType);

        public abstract SearchResult SearchByNumber(string number, SearchResult result);

        public void SetAccessCode(string code)
        {
            if (crmCredentials == null)
            {
                Log.Error("Trying to create refresh token without credentials.", context: null, (Tag)UniConnectTag.Cache);
                return;
            }

            // Authorization-code grant: trades the one-time code for tokens at the tenant's v2.0
            // token endpoint.
            var postContent = new Dictionary<string, string>
            {
                { "client_id", crmCredentials.ClientId },
                { "scope", Scope },
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", REDIRECTURI }
            };
            var request = XmlWebRequest.Post("https://login.microsoftonline.com/" + crmCredentials.TenantId + "/oauth2/v2.0/token", postContent, "", "", "", "");
            // The reply arrives in this handler after Enqueue; SetAccessCode itself returns
            // without waiting.
            request.Finished += (object s, ItemEventArgs<XmlResult> ev) =>
            {
                if (request.Result.HttpResultCode == 200)
                {
                    var tokenResponse = NewtonsoftJson.JsonConvert.DeserializeObject<AccessTokenResponse>(request.Result.Content);
                    // On HTTP 200 the new refresh token is stored, announced through
                    // RefreshTokenChanged, and refreshWaiter is set.
                    refreshToken = tokenResponse.RefreshToken;
                    OnRefreshTokenChanged(tokenResponse.RefreshToken);
                    refreshWaiter.Set();
                }
                else
                {
                    // On any other status only a log entry is written, and refreshToken keeps its
                    // previous value.
                    Log.Error($"Could not create refreshToken. HttpResult={request.Result.HttpResultCode};", context: null, (Tag)UniConnectTag.Cache);
                }
            };
            request.Enqueue();
        }

        /// <summary>
        /// Trades the current refresh token for an access token and returns an HttpClient that
        /// carries it as a Bearer header. The caller blocks up to 30 seconds. The result is null if
        /// the reply is not 200 or has not arrived by then.
        /// </summary>
        protected HttpClient GetClient()
        {
            HttpClient client = null;
            var codePostContent = new Dictionary<string, string>
            {
                { "client_id", crmCredentials.ClientId },
                { "scope", Scope },
                { "grant_type", "refresh_token" },
                { "refresh_token", refreshToken }
            };
            var codeRequest = XmlWebRequest.Post("https://login.microsoftonline.com/" + crmCredentials.TenantId + "/oauth2/v2.0/token", codePostContent, "", "", "", "");
            codeRequest.Finished += (object s, ItemEventArgs<XmlResult> e) =>
            {
                if (codeRequest.Result.HttpResultCode == 200)
                {
                    var tokenResponse = NewtonsoftJson.JsonConvert.DeserializeObject<AccessTokenResponse>(codeRequest.Result.Content);
                    client = new HttpClient();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenResponse.AccessToken);
                    // The reply's refresh token replaces the stored one, so the next call sends
                    // the new token.
                    refreshToken = tokenResponse.RefreshToken;
                }
                else
                {
                    Log.Error($"Error getting crm AccessToken. HttpResult={codeRequest.Result.HttpResultCode};", context: null, (Tag)UniConnectTag.Cache, exception: codeRequest.Result.Exception);
                    client = null;
                    // LoginRequired is raised here; in this class a fresh refresh token can only
                    // come from an authorization code passed to SetAccessCode.
                    OnLoginRequired(EventArgs.Empty);
                }
                // Set on both paths so the waiting caller resumes either way.
                waitForResponse.Set();
            };
            codeRequest.Enqueue();
            try
            {
#pragma warning disable CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
                // If the event is disposed during the wait, the empty catch lets client be
                // returned as it stands.
                waitForResponse.WaitOne(30 * 1000);
#pragma warning restore CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
            }
            catch (ObjectDisposedException)
            {
            }
            return client;
        }

        protected abstract void CacheRefreshThread();

        /// <summary>
        /// Normalizes a phone number for cache use. It parses the number against regionCode and
        /// returns E.164 when the library can classify it. Otherwise it falls back to the input
        /// with spaces stripped, or to the raw input or an empty string on a parse error.
        /// </summary>
        protected string FormatNumberForCaching(string number, bool returnEmptyOnError = false)
        {
            // Strings shorter than 5 characters, such as "112" or an extension "1234", are
            // returned unparsed.
            if (number.Length < 5)
            {
                return number;
            }

            PhoneNumberUtil phoneNumberUtil = PhoneNumberUtil.GetInstance();
            try
            {
#pragma warning disable CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
                PhoneNumber parsedNumber = phoneNumberUtil.Parse(number, regionCode);
#pragma warning restore CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
#pragma warning disable CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
                if (phoneNumberUtil.GetNumberType(parsedNumber) == PhoneNumberType.UNKNOWN)
#pragma warning restore CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
                {
                    // Unclassified numbers only lose their spaces, as "12 34 567" becomes
                    // "1234567".
                    return number.Replace(" ", "");
                }

#pragma warning disable CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
                // E.164 is a plus sign, the country code and the national number with no spaces.
                // For example, with region DE, "030 12345678" gives "+493012345678".
                return phoneNumberUtil.Format(parsedNumber, PhoneNumberFormat.E164);
#pragma warning restore CA1416 // Diese Aufrufmethode wird möglicherweise nur auf bestimmten Plattformen aufgerufen.
            }
            catch (NumberParseException)
            {
                // Parse failure returns the original string, or an empty string when
                // returnEmptyOnError is true.
                return returnEmptyOnError ? string.Empty : number;
            }
        }
        public abstract void Dispose();
    }
}
