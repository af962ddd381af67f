/*
 * Exposes a CRM index through the ISearchEngine contract. The constructor picks BusinessCentral
 * when no Dynamics URL is configured and Dynamics otherwise, forwards the index's events, and
 * builds the OAuth authorize URL. Initialize starts indexing, and the first cache pass raises
 * EngineReady once until Shutdown resets the flag. Lookups and access codes are passed straight to
 * the index, and Dispose runs Shutdown once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Web;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.OAuthClient;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.UniConnect.Crm
{
    public class CrmConnector : ISearchEngine, IDisposable, ISsoAuthenticated
    {
        /// <summary>
        /// Set once in the constructor; every engine member delegates to it.
        /// </summary>
        private IIndex index = null;
        /// <summary>
        /// Ensures EngineReady fires once per start even though the index raises CacheCreated after
        /// every refresh.
        /// </summary>
        private bool engineReadyRaised = false;

        #region ISearchEngine Members
        public string EngineName => index.IndexName;
        public string WindowTitle => "CRM Login";
        public bool IsRemoteSearch => false;

        public event EventHandler EngineReady;
        protected virtual void OnEngineReady(EventArgs e)
        {
            EngineReady?.Invoke(this, e);
        }
        #endregion

        public string AuthenticateUri { get; private set; }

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

        readonly object disposeLock = new object();


        public CrmConnector(CrmCredentials crmCredentials)
        {
            if (string.IsNullOrEmpty(crmCredentials.DynamicsUrl))
            {
                index = new BusinessCentral(crmCredentials);
            }
            else
            {
                index = new Dynamics(crmCredentials);
            }
            index.CacheCreated += Index_CacheCreated;
            index.LoginRequired += (s, e) => OnLoginRequired(e);
            index.RefreshTokenChanged += (s, e) => OnRefreshTokenChanged(e);

            // The scope mirrors the chosen index: the Business Central default scope, or the
            // Dynamics URL's user_impersonation scope, each with offline_access for a refresh
            // token.
            string scopeEncoded = HttpUtility.UrlEncode((string.IsNullOrEmpty(crmCredentials.DynamicsUrl) ? @"https://api.businesscentral.dynamics.com/.default" : $@"{crmCredentials.DynamicsUrl}/user_impersonation") + " offline_access");
            string redirectEncoded = HttpUtility.UrlEncode(@"https://login.microsoftonline.com/common/oauth2/nativeclient");
            // Requests an authorization code returned in the query of the native-client redirect;
            // the code is later handed to the index through SetAccessCode.
            AuthenticateUri = $"https://login.microsoftonline.com/{crmCredentials.TenantId}/oauth2/v2.0/authorize?client_id={crmCredentials.ClientId}&response_type=code&response_mode=query&scope={scopeEncoded}&redirect_uri={redirectEncoded}";
        }

        public void Initialize()
        {
            index.StartIndex();

            Log.Debug("CRMEngine ready.", null, Tag.Crm);
        }

        public Image GetAvatar(string number, SearchResult result = null)
        {
            return null;
        }

        public SearchResult ResolveNumber(string number, string callId, SearchResult result, ref List<string> specialTags)
        {
            return index.SearchByNumber(number, result);
        }

        public IEnumerable<SearchResult> Search(string searchStrings, Type resultType)
        {
            Log.Debug($"Searching for [\"{searchStrings}\"] in CRM.", null, Tag.Crm);
            return index.SearchByName(searchStrings, resultType);
        }

        public void OpenRecord(string crmTag)
        {
            // Drops the 7-character "<crm>: " prefix that CreateUrl adds, leaving the URL for the
            // shell's default handler; a tag shorter than 7 characters throws.
            string url = crmTag.Substring(7);
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        public void SetAccessCode(string code)
        {
            index.SetAccessCode(code);
        }

        /// <summary>
        /// Clearing engineReadyRaised lets EngineReady fire again if the connector is started anew.
        /// </summary>
        public void Shutdown()
        {
            index.StopIndex();
            index.Dispose();
            engineReadyRaised = false;
        }


        private void Index_CacheCreated(object sender, EventArgs e)
        {
            if (!engineReadyRaised)
            {
                engineReadyRaised = true;
                OnEngineReady(EventArgs.Empty);
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

        /// <summary>
        /// disposeLock and disposedValue make repeated Dispose calls run Shutdown only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (disposeLock)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        Log.Debug("Disposing CRMEngine.", null, Tag.Lifecycle);
                        Shutdown();
                    }
                    disposedValue = true;
                }
            }
        }

        public void Dispose()
        {
            // Verändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) weiter oben ein.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
