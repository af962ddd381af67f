/*
 * Resolves phone numbers to contact details by querying a remote REST search endpoint with an
 * OAuth bearer token from the Microsoft identity platform. The constructor builds the sign-in URI.
 * SetAccessCode exchanges an authorization code for tokens, and GetAccessToken exchanges the
 * stored refresh token; both store the new access and refresh tokens and signal readiness.
 * ResolveNumber renews the token before every lookup by blocking on waitForToken, then sends the
 * search request and blocks until the answer arrives or shutdown is signalled. Shutdown and
 * Dispose set both wait handles so that a blocked lookup returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Web;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.OAuthClient;
using Velrovo.UniConnect.SearchEngine;
using Newtonsoft.Json;
using System.Web;
using System.Diagnostics;

namespace Velrovo.UniConnect.Cockpit
{
   public class CockpitConnector : ISearchEngine, IDisposable, ISsoAuthenticated
   {
      #region Fields
      private readonly string REDIRECTURI = "https://softphone-redirect.example/redirect";
      /// <summary>
      /// Milliseconds that ResolveNumber waits for a token before it checks whether one is held.
      /// </summary>
      private readonly int HTTPTIMEOUT = 30000;

      private string accessToken = "";

      /// <summary>
      /// Lets GetAccessToken raise EngineReady only on its first successful refresh; OnEngineReady
      /// sets it on every raise.
      /// </summary>
      private bool engineReportedReady = false;

      /// <summary>
      /// Set only by Shutdown, so that ResolveNumber stops waiting for a search answer.
      /// </summary>
      private AutoResetEvent shutdownSignal = new AutoResetEvent(false);
      /// <summary>
      /// Set by every completion path of the token requests, so a lookup waits only as long as the
      /// token exchange takes.
      /// </summary>
      private AutoResetEvent waitForToken = new AutoResetEvent(false);

      /// <summary>
      /// Replaced with the refresh token returned by each successful token exchange, so the next
      /// refresh uses the latest one.
      /// </summary>
      private string refreshToken;
      private readonly string scope;
      private CockpitCredentials cockpitCredentials;

      private bool disposedValue = false;
      private readonly object disposeLock = new object();
      #endregion

      // DLL Functions
      public string EngineName
      {
         get { return "NV-Cockpit"; }
      }

      public string WindowTitle
      {
         get
         {
            return "Cockpit Login";
         }
      }

      public bool IsRemoteSearch
      {
         get
         {
            return true;
         }
      }

      // Events
      public event EventHandler EngineReady;
      protected virtual void OnEngineReady( EventArgs e )
      {
         engineReportedReady = true;
         EngineReady?.Invoke( this, e );
      }

      public event EventHandler LoginRequired;
      protected virtual void OnLoginRequired( EventArgs e )
      {
         LoginRequired?.Invoke( this, e );
      }

      /// <summary>
      /// Fired when a new refreshToken is needed.
      /// </summary>
      public event ItemEventHandler<string> RefreshTokenChanged;
      protected virtual void OnRefreshTokenChanged( ItemEventArgs<string> e )
      {
         RefreshTokenChanged?.Invoke( this, e );
      }


      public string AuthenticateUri { get; private set; }

      public CockpitConnector( CockpitCredentials cockpitCredentials )
      {
         this.cockpitCredentials = cockpitCredentials;
         refreshToken = cockpitCredentials.RefreshToken;
         // Adding offline_access asks the token endpoint to return a refresh token, which
         // GetAccessToken needs later.
         scope = cockpitCredentials.Scope + " offline_access";
         var encodedScope = HttpUtility.UrlEncode(scope);
         var encodedRedirect = HttpUtility.UrlEncode(REDIRECTURI);

         // Authorization-code sign-in URI; the code from this sign-in is what SetAccessCode
         // exchanges, using the same scope and redirect URI.
         AuthenticateUri = $"https://login.microsoftonline.com/{cockpitCredentials.TenantId}/oauth2/v2.0/authorize?client_id={cockpitCredentials.ClientId}&response_type=code&response_mode=query&scope={encodedScope}&redirect_uri={encodedRedirect}";
      }

      public Image GetAvatar( string number, SearchResult result = null )
      {
         return null;
      }

      /// <summary>
      /// Starts a token refresh and returns without waiting; readiness or a login request is
      /// reported later through the events.
      /// </summary>
      public void Initialize()
      {
         GetAccessToken();
      }

      public SearchResult ResolveNumber( string number, string callId, SearchResult result, ref List<string> specialTags )
      {
         var nvTag = "";
         var found = false;

         // Clears any earlier signal so the wait below can only be released by this call's
         // refresh, Shutdown or the timeout.
         waitForToken.Reset();
         GetAccessToken();
         waitForToken.WaitOne(HTTPTIMEOUT);

         // After a timeout or a failed refresh, the only check is whether any access token is
         // held; if none is, no search is sent.
         if( string.IsNullOrEmpty(this.accessToken) )
            return null;

         var request = XmlWebRequest.Get($"{cockpitCredentials.RequestUrl}/api/data/rest/softphone/search?number={HttpUtility.UrlEncode(number)}&callid={callId}", "", "", "", $"Bearer {this.accessToken}");
         var answered = new ManualResetEvent(false);
         // Runs when the request completes and fills result and nvTag; the calling thread reads
         // them only after answered is set or shutdown is signalled.
         request.Finished += ( s, e ) =>
         {
            if( request.Result.HttpResultCode == 200 )
            {
               JsonObjects.SearchResult cockpitSearchResult = null;
               try
               {
                  cockpitSearchResult = JsonConvert.DeserializeObject<JsonObjects.SearchResult>(e.Item.Content);
               }
               catch( JsonException ex )
               {
                  Log.Error( "Error reading contact from NV-Api.", null, Tag.CockpitCore, exception: ex );
               }
               // Deserialization failure is only logged, so invalid JSON leaves result unchanged
               // and found false.
               if( cockpitSearchResult != null )
               {
                  // A caller may pass no result; a new one is created so the contact fields have
                  // somewhere to go.
                  if( result == null )
                     result = new SearchResult();

                  if( cockpitSearchResult.Data != null )
                  {
                     if( cockpitSearchResult.Data.Contact != null )
                     {
                        result.FirstName = cockpitSearchResult.Data.Contact.FirstName;
                        result.LastName = cockpitSearchResult.Data.Contact.LastName;
                        result.CompanyName = cockpitSearchResult.Data.Contact.Company;
                        result.SearchEngineName = EngineName;

                        found = true;
                     }
                     result.Avatar = null;
                     // The tag is the prefix plus the record URL; OpenRecord removes exactly these
                     // six prefix characters before opening it.
                     if( cockpitSearchResult.Data.Link != null )
                        nvTag = "<NV>: " + cockpitSearchResult.Data.Link.Url;
                  }
               }
            }
            else
            {
               // Any status other than 200 discards the caller's result and logs the request's
               // exception.
               result = null;
               Log.Error( "Error getting contact from NV-Api.", null, Tag.CockpitCore, exception: request.Result.Exception );
            }
            answered.Set();
         };

         // wait for http-request
         request.Enqueue();
         WaitHandle.WaitAny(new WaitHandle[] { answered, shutdownSignal });

         if( !string.IsNullOrEmpty(nvTag) )
            specialTags.Add(nvTag);

         // A result is returned only when a contact was found; a response with only a link still
         // adds its tag but yields null.
         return found ? result : null;
      }

      public IEnumerable<SearchResult> Search( string searchStrings, Type resultType )
         => new List<SearchResult>();

      /// <summary>
      /// Exchanges an authorization code for access and refresh tokens and publishes the new
      /// refresh token so it can be stored for later refreshes.
      /// </summary>
      public void SetAccessCode( string code )
      {
         if( !string.IsNullOrEmpty(code) )
         {
            var reqbody = new Dictionary<string, string>()
            {
               { "client_id", cockpitCredentials.ClientId },
               { "scope", scope },
               { "grant_type", "authorization_code" },
               { "code", code },
               { "redirect_uri", REDIRECTURI }
            };

            var request = XmlWebRequest.Post($"https://login.microsoftonline.com/{cockpitCredentials.TenantId}/oauth2/v2.0/token", reqbody, "", "", "", "");

            request.Finished += ( s, ev ) =>
            {
               if( request.Result.HttpResultCode == 200 )
               {
                  var responseBody = JsonConvert.DeserializeObject<AccessTokenResponse>(request.Result.Content);
                  refreshToken = responseBody.RefreshToken;
                  accessToken = responseBody.AccessToken;
                  OnRefreshTokenChanged(responseBody.RefreshToken);

                  OnEngineReady(EventArgs.Empty);
                  // Releases a ResolveNumber call that is waiting for a token.
                  waitForToken.Set();
               }
               else
               {
                  Log.Error($"Could not create refreshToken. HttpResult={request.Result.HttpResultCode};", null, Tag.CockpitCore);
                  // A failed exchange asks for another sign-in and does not set waitForToken, so a
                  // waiting lookup runs into its timeout.
                  OnLoginRequired(EventArgs.Empty);
               }
            };
            request.Enqueue();
         }
         else
         {
            // With no code, the engine still reports ready without fetching a token, and the
            // warning is logged.
            OnEngineReady(EventArgs.Empty);
            Log.Warn("No accesscode for NV-cockpit. Cockpit funktions not available", null, Tag.CockpitCore);
         }
      }

      private void GetAccessToken()
      {
         // Without a refresh token no request is sent; the user is asked to log in and waiters are
         // released at once.
         if( string.IsNullOrEmpty(refreshToken) )
         {
            Log.Debug("No NV-cockpit refresh-token found. Requesting user login.", null, Tag.Cockpit);
            OnLoginRequired(EventArgs.Empty);
            waitForToken.Set();
            return;
         }

         // get access token
         var codereqbody = new Dictionary<string, string>()
         {
            { "client_id", cockpitCredentials.ClientId },
            { "scope", scope },
            { "grant_type", "refresh_token" },
            { "refresh_token", refreshToken }
         };

         var codeRequest = XmlWebRequest.Post($"https://login.microsoftonline.com/{cockpitCredentials.TenantId}/oauth2/v2.0/token", codereqbody, "", "", "", "");

         codeRequest.Finished += ( s, e ) =>
         {
            if( codeRequest.Result.HttpResultCode == 200 )
            {
               var responseBody = JsonConvert.DeserializeObject<AccessTokenResponse>(codeRequest.Result.Content);
               refreshToken = responseBody.RefreshToken;
               accessToken = responseBody.AccessToken;

               // EngineReady fires once, on the first success; later refreshes before each lookup
               // stay silent.
               if( !engineReportedReady )
                  OnEngineReady(EventArgs.Empty);

               waitForToken.Set();
            }
            else
            {
               Log.Error($"Error getting cockpit AccessToken. HttpResult={codeRequest.Result.HttpResultCode};", null, Tag.CockpitCore, exception: codeRequest.Result.Exception);

               // error handling when refreshtoken is no longer valid
               OnLoginRequired(EventArgs.Empty);

               waitForToken.Set();
            }
         };
         codeRequest.Enqueue();
      }

      public void OpenRecord( string cockpitTag )
      {
         // Strips the six-character prefix that ResolveNumber adds to the tag, leaving only the
         // URL.
         var url = cockpitTag.Substring(6); // remove <NV>:
         // Only absolute http or https addresses are handed to the shell; anything else is logged
         // and ignored.
         if( !Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) )
         {
            Log.Warn("NV-cockpit record link is not a web address. Record not opened.", null, Tag.CockpitCore);
            return;
         }

         Process.Start(new ProcessStartInfo()
         {
            FileName = uri.AbsoluteUri,
            UseShellExecute = true
         });
      }

      public void Shutdown()
      {
         Log.Debug("Shutting down NV-cockpit.", null, Tag.CockpitCore);
         // Setting both handles wakes a ResolveNumber blocked on either the token or the search
         // answer.
         this.waitForToken.Set();
         this.shutdownSignal.Set();
      }

      protected virtual void Dispose( bool disposing )
      {
         // The lock and flag make disposal run once even when several threads call Dispose.
         lock( disposeLock )
         {
            if( !disposedValue )
            {
               if( disposing )
               {
                  // Waiters are released before the handles are disposed, so no thread is left
                  // waiting on a disposed handle.
                  Shutdown();

                  waitForToken.Dispose();
                  shutdownSignal.Dispose();
               }

               disposedValue = true;
            }
         }
      }

      public void Dispose()
      {
         // Do not change this code. Put cleanup code in 'Dispose( bool disposing )' method
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}
