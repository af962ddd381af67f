using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Desktop;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Teams
{
    /// <summary>
    /// The connector to ms-teams
    /// </summary>
    public class TeamsConnector : IDisposable
    {
        /// <summary> The publicClient app </summary>
        private readonly IPublicClientApplication publicClientApp;

        /// <summary>
        /// Event that is raised if a login has to be performed by the user.
        /// </summary>
        public event EventHandler LoginRequired;

        /// <summary>
        /// Called when [login required].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnLoginRequired(EventArgs e)
        {
            LoginRequired?.Invoke(this, e);
        }

        /// <summary>
        /// Event that is raised if the presence changes in ms-teams.
        /// </summary>
#pragma warning disable CA1003 // Ereignishandler mit EventHandle<T> verwenden
        public event EventHandler<Presence> PresenceChanged;
#pragma warning restore CA1003 // Ereignishandler mit EventHandle<T> verwenden

        /// <summary>
        /// Called when [presence changed].
        /// </summary>
        /// <param name="newPresence">The new presence.</param>
        protected virtual void OnPresenceChanged(Presence newPresence)
        {
            PresenceChanged?.Invoke(this, newPresence);
            // Updated after the handlers run, so a handler that reads invokedPresence still sees
            // the previous value.
            invokedPresence = newPresence;
        }

        /// <summary>
        /// The CLIENTID registered as pwa-app in the azure active directory.
        /// </summary>
        private readonly string CLIENTID = "<CLIENT_ID>";

        /// <summary>
        /// The Tenant of ms-teams.
        /// </summary>
        private readonly string TENANT = "common";

        /// <summary>
        /// The graph api REST endpoint for current use.
        /// </summary>
        private string graphAPIEndpoint = "https://graph.microsoft.com/v1.0/me";

        /// <summary>
        /// The scopes required to query the current presence from ms-teams.
        /// </summary>
        private string[] scopes = new string[] { "user.read", "presence.readwrite", "offline_access" };

        /// <summary>
        /// To lock access to running or disposedValue.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// To detect redundant calls to dispose.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Synchronisation with presenceReader.
        /// </summary>
        private AutoResetEvent waiter = new AutoResetEvent(false);

        /// <summary>
        /// Indicates if this instance is running.
        /// </summary>
        private volatile bool running;

        /// <summary>
        /// The thread that reads the presence every second.
        /// </summary>
        private Thread presenceReader;

        /// <summary>
        /// If set, the last received presence from ms-teams.
        /// </summary>
        private Presence lastReceived = new Presence();

        /// <summary>
        /// Set to true, if a login is in progress.
        /// </summary>
        private bool isWaitingForLogin;

        /// <summary>
        /// The Presence invoked last time.
        /// </summary>
        private Presence invokedPresence;

        /// <summary>
        /// Initializes a new instance of the <see cref="TeamsConnector"/> class.
        /// </summary>
        /// <param name="storePath">The store path.</param>
        public TeamsConnector(string storePath)
        {
            // The "common" authority lets users from any tenant sign in. The nativeclient redirect
            // URI is the one used with the embedded browser.
            this.publicClientApp = PublicClientApplicationBuilder.Create(this.CLIENTID)
              .WithAuthority(AzureCloudInstance.AzurePublic, this.TENANT)
              .WithWindowsEmbeddedBrowserSupport()
              .WithRedirectUri("https://login.microsoftonline.com/common/oauth2/nativeclient")
              .Build();

            // Bound before any token request, so every acquisition uses the cache at storePath.
            TokenCacheHelper.EnableSerialization(this.publicClientApp.UserTokenCache, storePath);
        }

        #region Public methods

        /// <summary>
        /// Connect to ms-teams.
        /// </summary>
        public void Connect()
        {
            // The check and the set of running happen under one lock, so concurrent Connect calls
            // start only one reader thread.
            lock (this.lockObject)
            {
                if (this.running)
                {
                    return;
                }
                else
                {
                    this.running = true;
                }
            }

            this.presenceReader = new Thread(this.ReadPresence);
            this.presenceReader.Start();
        }

        /// <summary>
        /// Do login to ms-teams.
        /// </summary>
        /// <returns>True, if successful.</returns>
        public async Task<bool> Login()
        {
            // Prevents overlapping logins. A second caller gets false at once and does not wait
            // for the first one to finish.
            if (this.isWaitingForLogin)
            {
                return false;
            }

            this.isWaitingForLogin = true;

            try
            {
                // Integrated Windows auth needs no user interaction. Any exception from it falls
                // through to the interactive prompt.
                await this.publicClientApp.AcquireTokenByIntegratedWindowsAuth(this.scopes).ExecuteAsync().ConfigureAwait(false);
                Log.Info("Acquired new MSTeams-Token silently.", tag: Tag.BRIRENIX_SDK);
            }
            catch (Exception)
            {
                try
                {
                    // SelectAccount shows the account picker even when an account is cached.
                    await this.publicClientApp.AcquireTokenInteractive(this.scopes)
                        .WithPrompt(Prompt.SelectAccount)
                        .ExecuteAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.Error("Error Acquiring MSTeams Token interactive.", tag: Tag.BRIRENIX_SDK, ex: ex);
                    return false;
                }
            }
            finally
            {
                // Runs on every exit, including the false return after a failed interactive login,
                // so a later Login can try again.
                this.isWaitingForLogin = false;
            }

            return true;
        }

        /// <summary>
        /// Set current Presence in ms-teams.
        /// </summary>
        /// <param name="presence">The presence.</param>
        /// <returns>A Task.</returns>
        public async Task SetPresence(Presence presence)
        {
            // Compares only availability with the last polled presence. A request that differs
            // only in activity or status message is not sent.
            if (presence.Availability == this.lastReceived.Availability)
            {
                return;
            }

            AuthenticationResult authResult = await this.AcquireTokenSilent().ConfigureAwait(true);

            if (authResult != null)
            {
                PresenceChangeRequest request = new PresenceChangeRequest
                {
                    SessionId = this.CLIENTID,
                    Availability = presence.Availability,
                    Activity = presence.Activity,
                    Status = presence.StatusMessage,
                };

                Log.Debug($"Setting presence in Teams to [\"{request.Availability}\"] / [\"{request.Activity}\"]", tag: Tag.BRIRENIX_SDK);

                // Recorded before the post, so that when the next poll reads this availability
                // back, the comparison in ReadPresence treats it as already known and raises no
                // PresenceChanged.
                this.invokedPresence = presence;
                await this.PostHttpContentWithToken(this.graphAPIEndpoint + "/presence/setPresence", authResult.AccessToken, JsonSerializer.Serialize(request)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Set StatusMessage to ms teams.
        /// </summary>
        /// <param name="statusMessage">The <see cref="StatusMessage"/> to set.</param>
        /// <returns>A Task.</returns>
        public async Task SetStatusMessage(StatusMessage statusMessage)
        {
            AuthenticationResult authResult = await this.AcquireTokenSilent().ConfigureAwait(true);
            var request = new StatusChangeRequest()
            {
                StatusMessage = statusMessage,
            };

            // The stored status message is updated even when no token is obtained and nothing is
            // posted.
            if (this.invokedPresence != null)
            {
                this.invokedPresence.StatusMessage = statusMessage;
            }

            if (authResult != null)
            {
                Log.Debug("Setting StatusMessage to [\"" + statusMessage.Message?.Content + "\"]", tag: Tag.BRIRENIX_SDK);
                await this.PostHttpContentWithToken(this.graphAPIEndpoint + "/presence/setStatusMessage", authResult.AccessToken, JsonSerializer.Serialize(request)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the teams presence in a supplementary thread.
        /// </summary>
        private async void ReadPresence()
        {
            while (this.running)
            {
                AuthenticationResult authResult = await this.AcquireTokenSilent().ConfigureAwait(true);
                if (authResult != null)
                {
                    string result = await this.GetHttpContentWithToken(this.graphAPIEndpoint + "/presence", authResult.AccessToken).ConfigureAwait(false);

                    try
                    {
                        Presence presence = JsonSerializer.Deserialize<Presence>(result);
                        // A null result, for example from a JSON "null" body, raises no event.
                        if (presence != null && !presence.IsEqual(this.lastReceived))
                        {
                            // Raised only when availability differs from the last raised or
                            // self-set presence. A change of activity or status message alone is
                            // not reported.
                            if (presence.Availability != this.invokedPresence?.Availability)
                            {
                                Log.Debug($"Got new teams presence. newAvailability=\"{presence.Availability}\"; newActivity=\"{presence.Activity}\"; newStatusMessage=\"{presence.StatusMessage?.Message?.Content}\";", tag: Tag.BRIRENIX_SDK);

                                this.OnPresenceChanged(presence);
                            }
                        }

                        // Kept even when no event was raised, so SetPresence always compares
                        // against the latest poll.
                        this.lastReceived = presence;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error parsing presence-result: result=\"" + result + "\";", ex: ex, tag: Tag.BRIRENIX_SDK);
                    }
                }
                else
                {
                    Log.Error("Could not acquire Token. Aborting read teams presence.", tag: Tag.BRIRENIX_SDK);
                    // Clearing running lets a later Connect start a new reader thread once the
                    // user has logged in again.
                    this.running = false;
                    return;
                }

                if (this.running)
                {
                    // Waits up to one second between polls. Dispose sets the waiter so the loop
                    // wakes early and sees running as false.
                    try
                    {
                        this.waiter.WaitOne(1000);
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Acquire the token over http, silently. At least one login is necessary to allow this.
        /// </summary>
        /// <returns>A Task that can be awaited.</returns>
        private async Task<AuthenticationResult> AcquireTokenSilent()
        {
            try
            {
                var accounts = await this.publicClientApp.GetAccountsAsync().ConfigureAwait(false);

                if (accounts.Any())
                {
                    // Always uses the first cached account. SignOut removes that same first
                    // account.
                    var account = accounts.FirstOrDefault();

                    return await this.publicClientApp.AcquireTokenSilent(this.scopes, account).ExecuteAsync().ConfigureAwait(false);
                }
                else
                {
                    Log.Info("No active MS-Teams account found. Login required", tag: Tag.BRIRENIX_SDK);
                    // Raised on every call that finds no account. In the polling loop this happens
                    // once, because a null result stops the loop.
                    this.OnLoginRequired(EventArgs.Empty);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Acquiring MSTeams Token silently.", tag: Tag.BRIRENIX_SDK, ex: ex);
                // Any silent failure, such as an expired refresh token, is treated as needing a
                // new login.
                this.OnLoginRequired(EventArgs.Empty);
                return null;
            }
        }

        /// <summary>
        /// log-out current user. It is not possible to change the current user. Logging out enables the possibility to re-login
        /// with new user. However the next login must be interactive.
        /// </summary>
        public async void SignOut()
        {
            var accounts = await this.publicClientApp.GetAccountsAsync().ConfigureAwait(false);

            if (accounts.Any())
            {
                try
                {
                    await this.publicClientApp.RemoveAsync(accounts.FirstOrDefault()).ConfigureAwait(false);
                    Log.Info("Teams user successfully logged out. New interactive login during next Startup.", tag: Tag.BRIRENIX_SDK);
                }
                catch (MsalException ex)
                {
                    Log.Error("Error signing-out user.", tag: Tag.BRIRENIX_SDK, ex: ex);
                }
            }
        }

        /// <summary>
        /// Gets the http content with token.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="token">The token.</param>
        /// <returns>A Task.</returns>
        private async Task<string> GetHttpContentWithToken(string url, string token)
        {
            using var httpClient = new HttpClient();
            try
            {
                var message = new HttpRequestMessage(HttpMethod.Get, url);

                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                HttpResponseMessage response = await httpClient.SendAsync(message).ConfigureAwait(false);
                // A non-success status throws here and ends in the catch below.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error("Error in Http-get to url: [" + url + "]", tag: Tag.BRIRENIX_SDK, ex: ex);
                // Returns the exception text in place of a body. The JSON parse in ReadPresence
                // then fails and logs this text.
                return ex.ToString();
            }
        }

        /// <summary>
        /// Posts the HTTP content with token.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="token">The token.</param>
        /// <param name="content">The content.</param>
        /// <returns>A Task.</returns>
        private async Task PostHttpContentWithToken(string url, string token, string content)
        {
            using var httpClient = new HttpClient();
            try
            {
                var message = new HttpRequestMessage(HttpMethod.Post, url);

                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                message.Content = new StringContent(content, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await httpClient.SendAsync(message).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                // Failures are only logged. Callers of SetPresence and SetStatusMessage are not
                // told about them.
                Log.Error($"Error in Http-post to url: [{url}]; content=\"{content}\";", tag: Tag.BRIRENIX_SDK, ex: ex);
            }
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            lock (this.lockObject)
            {
                if (!this.disposedValue)
                {
                    if (disposing)
                    {
                        this.running = false;
                        // Set before Dispose so a reader blocked in WaitOne is released.
                        this.waiter.Set();
                        this.waiter.Dispose();
                    }

                    this.disposedValue = true;
                }
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
