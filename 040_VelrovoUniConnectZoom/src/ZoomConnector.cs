/*
 * Connects to the Zoom REST API over OAuth: it gets and refreshes tokens, polls on a background
 * loop for live meetings, and on request joins a running instant meeting or creates one. Token
 * requests go to the token endpoint. HandleTokenResponse stores the result, notifies
 * RefreshTokenChanged subscribers and signals waitForToken, which the retry tasks of the request
 * helpers wait on after a 401. LoginRequired is raised when no refresh token exists or the token
 * endpoint answers 400 or 401, and SetAccessCode then takes the resulting code. The requesting
 * flag under requestLock allows one meeting request (poll or start) at a time, so every ending
 * path clears it. currentMeetings, written by the poll under meetingsLock, is what StartZoomCall
 * reads to reuse an instant meeting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Web;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.OAuthClient;
using Velrovo.UniConnect.Zoom.JsonObjects;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;

namespace Velrovo.UniConnect.Zoom;

public class ZoomConnector : ISsoAuthenticated, IDisposable
{
    // Constants
    private readonly string redirectUri = "https://app-redirect.example/redirect";
    /// <summary>
    /// Ten seconds between polls; StopCheckThread can end the wait early through waitForNextCheck.
    /// </summary>
    private readonly TimeSpan CHECK_INTERVAL = new(0, 0, 10);

    // Get access token
    private ZoomCredentials zoomCredentials;
    /// <summary>
    /// Empty means no usable token; the retry tasks test this after waking to decide whether to
    /// send the request again.
    /// </summary>
    private string accessToken = "";
    /// <summary>
    /// Seeded from the stored credentials and replaced on each successful token response; an empty
    /// value makes GetAccessToken raise LoginRequired instead of calling the token endpoint.
    /// </summary>
    private string refreshToken;

    // ReSharper disable once FieldCanBeMadeReadOnly.Local
    private Meeting[] currentMeetings = [];
    /// <summary>
    /// State last reported through MeetingState, so the poll raises the event only when it changes.
    /// </summary>
    private bool hasMeetings;
    /// <summary>
    /// Set under requestLock by whoever starts a poll or a meeting start, and cleared by whichever
    /// path ends that request.
    /// </summary>
    private bool requesting;
    private bool checkThreadRunning;

    // Sync locks to ensure only one request is performed at the same time and only on meeting is retrieved.
    private readonly object requestLock = new();
    private readonly object meetingsLock = new();

    /// <summary>
    /// Released by HandleTokenResponse after a token request, by SetAccessCode when the login window
    /// is closed, or by Dispose. It is not released on a 400 or 401 response, so a waiting retry
    /// blocks until a later token response, a closed login window or disposal.
    /// </summary>
    private AutoResetEvent waitForToken = new(false);
    /// <summary>
    /// AutoResetEvent that wakes the polling loop before the interval ends; one Set releases one
    /// wait.
    /// </summary>
    private AutoResetEvent waitForNextCheck = new(false);

    public string WindowTitle => "Zoom Login";
    /// <summary>
    /// Built once in the constructor; the same redirectUri must be sent again when the code is
    /// exchanged in GetRefreshToken.
    /// </summary>
    public string AuthenticateUri { get; private set; }

    public event EventHandler? LoginRequired;
    public event ItemEventHandler<string>? RefreshTokenChanged;
    public event ItemEventHandler<string>? MeetingStarted;

    private void OnRefreshTokenChanged(ItemEventArgs<string> e)
    {
        RefreshTokenChanged?.Invoke(this, e);
    }

    private void OnLoginRequired(EventArgs e)
    {
        LoginRequired?.Invoke(this, e);
    }
    
	protected virtual void OnMeetingStarted(ItemEventArgs<string> e)
    {
        MeetingStarted?.Invoke(this, e);
    }

    public event ItemEventHandler<bool>? MeetingState;

    protected virtual void OnMeetingState(ItemEventArgs<bool> e)
    {
        Platform.Logging.Log.Debug($"Raising event \"MeetingState\". state={e.Item};", null, Tag.OAuthClient);
        MeetingState?.Invoke(this, e);
    }

    public ZoomConnector(ZoomCredentials zoomCredentials)
    {
        this.zoomCredentials = zoomCredentials;
        this.refreshToken = zoomCredentials.RefreshToken;
        AuthenticateUri = "https://zoom.us/oauth/authorize?response_type=code&client_id=" + zoomCredentials.ClientId + "&redirect_uri=" + redirectUri;
    }

    /// <summary>
    /// Returns at once if the loop runs; otherwise starts CheckMeetingThread on the thread pool,
    /// which sets checkThreadRunning itself.
    /// </summary>
    public void StartCheckThread()
    {
        lock (requestLock)
        {
            if (checkThreadRunning) return;
            Platform.Logging.Log.Debug("Starting zoom check thread.", tag: Tag.OAuthClient);

            Task.Run(CheckMeetingThread);
        }
    }

    public void StopCheckThread()
    {
        lock (requestLock)
        {
            if (!checkThreadRunning) return;
            Platform.Logging.Log.Debug("Stopping zoom check thread.", tag: Tag.OAuthClient);

            // The loop sees the cleared flag after its current iteration; the Set below wakes it
            // from its wait so it ends without sitting out the interval.
            checkThreadRunning = false;
            waitForNextCheck.Set();
        }
    }

    /// <summary>
    /// Receives the code from the login window; an empty code means the window was closed without
    /// logging in.
    /// </summary>
    public void SetAccessCode(string code)
    {
        if (!string.IsNullOrEmpty(code))
        {
            GetRefreshToken(code);
        }
        else
        {
            Platform.Logging.Log.Warn("ZoomConnector: Got empty access-code. User has not logged in to zoom (closed login window). Ending check-thread.", tag: Tag.OAuthClient);
            StopCheckThread();

            // Waiting retries are released with an empty token so they end their request.
            accessToken = "";
            ReleaseTokenWaits();
        }
    }

    /// <summary>
    /// Exchanges an authorization code for tokens. The Basic header is ClientId and ClientSecret
    /// joined by a colon, UTF-8 encoded and base64ed: "id" and "secret" give "Basic aWQ6c2VjcmV0".
    /// </summary>
    private void GetRefreshToken(string authorizationCode)
    {
        string authString = zoomCredentials.ClientId + ":" + zoomCredentials.ClientSecret;
        string basicAuthString = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authString));

        Dictionary<string, string> args = new()
        {
            { "grant_type", "authorization_code" },
            { "code", authorizationCode },
            { "redirect_uri", redirectUri }
        };

        var request = XmlWebRequest.Post("https://zoom.us/oauth/token", args, "", "", "", basicAuthString);
        // The response is handled asynchronously, when the queued request finishes.
        request.Finished += (s, ev) => HandleTokenResponse(request);
        request.Enqueue();
    }

    /// <summary>
    /// Uses the refresh token for a new access token, or asks for a login when none is stored;
    /// either way the result arrives later through HandleTokenResponse or SetAccessCode.
    /// </summary>
    private void GetAccessToken()
    {
        if (string.IsNullOrEmpty(refreshToken))
        {
            Platform.Logging.Log.Debug("No zoom refresh-token found. Requesting user login.", tag: Tag.OAuthClient);
            OnLoginRequired(EventArgs.Empty);
        }
        else
        {
            string authString = zoomCredentials.ClientId + ":" + zoomCredentials.ClientSecret;
            string basicAuthString = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authString));

            Dictionary<string, string> args = new()
            {
                { "grant_type", "refresh_token" },
                { "refresh_token", refreshToken }
            };

            var request = XmlWebRequest.Post("https://zoom.us/oauth/token", args, "", "", "", basicAuthString);
            request.Finished += (s, ev) => HandleTokenResponse(request);
            request.Enqueue();
        }
    }

    /// <summary>
    /// Both tokens are replaced on a 200, and the new refresh token is passed to
    /// RefreshTokenChanged subscribers.
    /// </summary>
    private void HandleTokenResponse(XmlWebRequest request)
    {
        if (request.Result.HttpResultCode == 200)
        {
            var response = JsonConvert.DeserializeObject<AccessTokenResponse>(request.Result.Content);
            refreshToken = response.RefreshToken;
            accessToken = response.AccessToken;

            OnRefreshTokenChanged(refreshToken);
            // Signalled only after both fields are set, so a woken retry reads the new access
            // token.
            ReleaseTokenWaits();
        }
        else
        {
            Platform.Logging.Log.Error($"Zoom authentication: Could not create access token. HttpResult={request.Result.HttpResultCode};", tag: Tag.OAuthClient);
            // Cleared so a retry woken later finishes with the failure instead of resending with
            // the old token.
            accessToken = "";

            // Request user login on Bad Request or 401 status code.
            if (request.Result.HttpResultCode is 401 or 400)
            {
                OnLoginRequired(EventArgs.Empty);
            }
            else
            {
                // Waiting requests are released to finish with the empty token; on 400 or 401 they
                // stay blocked until the user logs in or closes the login window.
                ReleaseTokenWaits();
            }
        }
    }

    /// <summary>
    /// A token response arriving after Dispose finds the event gone, so it releases nothing.
    /// </summary>
    private void ReleaseTokenWaits()
    {
        // Holding disposeLock keeps Set from running on the event after Dispose has disposed it.
        lock (disposeLock)
            if (!disposedValue)
                waitForToken.Set();
    }

    /// <summary>
    /// Sends an authorized GET and passes the result to finishCallback, refreshing the token and
    /// resending once per 401.
    /// </summary>
    private void PerformGetRequest(string endpoint, Action<XmlResult> finishCallback)
    {
        XmlWebRequest request;

        try
        {
            // The token is read when the request is built; a resend calls this method again, so it
            // carries the refreshed token.
            request = XmlWebRequest.Get(endpoint, "", "", "", "Bearer " + accessToken);
            request.Finished += (s, ev) =>
            {
                // A 401 status counts as an expired token: one refresh is attempted, then the
                // request repeats with the new token. Other statuses go straight to the callback.
                if (request.Result.HttpResultCode == 200)
                {
                    finishCallback(request.Result);
                }
                else if (request.Result.HttpResultCode == 401)
                {
                    // Runs on a separate task so the Finished handler returns instead of blocking
                    // on waitForToken.
                    Task.Run(() =>
                    {
                        GetAccessToken();
                        
                        // Wait for getting new access token. Access token is empty if token is invalid.
                        waitForToken.WaitOne();

                        // After Dispose the callback is never called and the request ends here.
                        lock (disposeLock)
                            if (disposedValue)
                                return;

                        // With a fresh token the whole request, including this 401 handling, is
                        // sent again; with an empty token the callback receives the original 401
                        // result.
                        if (!string.IsNullOrEmpty(accessToken))
                            PerformGetRequest(endpoint, finishCallback);
                        else
                            finishCallback(request.Result);
                    });  
                }
                else
                {
                    // Other statuses reach the callback unchanged; callers must check the status
                    // or exception themselves.
                    finishCallback(request.Result);
                }
            };

            request.Enqueue();
        }
        catch (Exception e)
        {
            Platform.Logging.Log.Error($"ZoomConnector: Error performing  GET request. Endpoint=\"{endpoint}\";", null, Tag.OAuthClient, exception: e);
            // The callback never runs when building or enqueuing fails, so requesting is cleared
            // here to let the next poll proceed.
            lock (requestLock)
            {
                requesting = false;
            }
        }
    }

    /// <summary>
    /// Unlike the GET helper, any non-200 status leads to a token refresh and resend, and when the
    /// refreshed token is empty finishCallback is not called.
    /// </summary>
    private void PerformPostRequest(string endpoint, Dictionary<string, string> args, Action<XmlResult> finishCallback)
    {
        try
        {
            var request = XmlWebRequest.Post(endpoint, args, "", "", "", "Bearer " + accessToken);
            request.Finished += (s, ev) =>
            {
                if (request.Result.HttpResultCode == 200)
                {
                    finishCallback(request.Result);
                }
                else
                {
                    Task.Run(() =>
                    {
                        GetAccessToken();

                        // Wait for getting new access token. Access token is empty if token is invalid.
                        waitForToken.WaitOne();

                        lock (disposeLock)
                            if (disposedValue)
                                return;

                        if (!string.IsNullOrEmpty(accessToken))
                            PerformPostRequest(endpoint, args, finishCallback);
                    });  
                }
            };

            request.Enqueue();
        }
        catch (Exception e)
        {
            Platform.Logging.Log.Error($"ZoomConnector: Error performing  PUT request. Endpoint=\"{endpoint}\";", null, Tag.OAuthClient, exception: e);
            lock (requestLock)
            {
                requesting = false;
            }
        }
    }

    /// <summary>
    /// Synchronous: UploadString blocks the calling thread until the response arrives, and
    /// finishCallback runs on that thread.
    /// </summary>
    private void PerformJsonRequest(string endpoint, string postData, Action<string> finishCallback)
    {
        using var client = new UcWebClient(30000);
        try
        {
            client.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + accessToken);
            client.Headers[HttpRequestHeader.ContentType] = "application/json";

            var result = client.UploadString(endpoint, postData);
            finishCallback(result);
        }
        catch (System.Net.WebException wex)
        {
            // ProtocolError means the server answered with an error status, so the response is
            // cast to read it.
            if (wex.Status == System.Net.WebExceptionStatus.ProtocolError)
            {
                var response = (System.Net.HttpWebResponse)wex.Response;
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // Same refresh, wait and resend cycle as the GET helper; with an empty token
                    // the callback gets the exception message, which InitiateZoomCall fails to
                    // parse, logs and then clears requesting.
                    Task.Run(() =>
                    {
                        GetAccessToken();

                        // Wait for getting new access token. Access token is empty if token is invalid.
                        waitForToken.WaitOne();

                        lock (disposeLock)
                            if (disposedValue)
                                return;

                        if (!string.IsNullOrEmpty(accessToken))
                            PerformJsonRequest(endpoint, postData, finishCallback);
                        else
                            finishCallback(wex.Message);
                    });
                }
                else
                {
                    // The callback is skipped for other status codes, so requesting is cleared
                    // here instead.
                    Platform.Logging.Log.Error($"Error in zoom request. StatusCode={response.StatusCode}; endpoint={endpoint}; json={postData};", null, Tag.OAuthClient, exception: wex);
                    lock (requestLock)
                    {
                        requesting = false;
                    }
                }
            }
            else
            {
                // Failures without a server response also skip the callback and clear requesting
                // here.
                lock (requestLock)
                {
                    requesting = false;
                }
            }
        }
        catch (Exception ex)
        {
            Platform.Logging.Log.Error($"Error setting up zoom request.  endpoint={endpoint}; json={postData};", null, Tag.OAuthClient, exception: ex);
            lock (requestLock)
            {
                requesting = false;
            }
        }
    }

    /// <summary>
    /// Does nothing while a poll or another start is underway; otherwise claims requesting and
    /// continues on the thread pool.
    /// </summary>
    public void StartZoomCall()
    {
        lock (requestLock)
        {
            if (requesting) return;
            requesting = true;
        }

        Task.Run(() => { GetInstantMeeting(); });
    }

    /// <summary>
    /// Creates a meeting of Type 1, the type GetInstantMeeting looks for when deciding to reuse
    /// one, and opens its start link.
    /// </summary>
    private void InitiateZoomCall()
    {
        Platform.Logging.Log.Debug("Requesting start zoom call.", tag: Tag.OAuthClient);

        var newMeeting = new Meeting
        {
            Type = 1,
            Settings = new MeetingRoomSettings
            {
                HostVideo = true,
                ParticipantVideo = true,
                CnMeeting = false,
                InMeeting = false,
                JoinBeforeHost = false,
                MuteUponEntry = false,
                WaterMark = false,
                UsePmi = false,
                ApprovalType = 0,
                RegistrationType = 1,
                Audio = "both",
                AutoRecording = "none",
                AlternativeHosts = "",
                CloseRegistration = true,
                WaitingRoom = false,
                ContactName = "",
                ContactEmail = "",
                RegistrantsEmailNotification = false,

                MeetingAuthentication = true,
                AuthenticationOption = "",
                AuthenticationDomains = ""
            }
        };

        // Posts the serialized meeting to the user's meetings endpoint; the callback runs
        // synchronously, before PerformJsonRequest returns.
        PerformJsonRequest("https://zoom.us/v2/users/me/meetings", JsonConvert.SerializeObject(newMeeting), (result) =>
        {
            Meeting? meeting = null;
            try
            {
                // A parse failure leaves meeting null, so the raw response is logged below
                // instead.
                meeting = JsonConvert.DeserializeObject<Meeting>(result);
            }
            catch (JsonException)
            {
            }
            if (meeting != null)
            {
                // UseShellExecute lets the operating system open the start URL with its registered
                // handler.
                var info = new ProcessStartInfo
                {
                    FileName = meeting.StartUrl,
                    UseShellExecute = true
                };

                Process.Start(info);

                // Subscribers get the join URL here, the same as when an existing meeting is
                // reused.
                OnMeetingStarted(meeting.JoinUrl);

                // Reported at once instead of waiting for the next poll; the poll raises the event
                // again only if it later finds no meeting.
                hasMeetings = true;
                OnMeetingState(new ItemEventArgs<bool>(hasMeetings));
            }
            else
            {
                Platform.Logging.Log.Error("Create zoom meeting. Response was no meeting. response=\"" + result + "\"", tag: Tag.OAuthClient);
            }

            // Cleared on success and on failure so later polls and starts can run.
            lock (requestLock)
            {
                requesting = false;
            }
        });
    }

    /// <summary>
    /// Holds meetingsLock across InitiateZoomCall, whose web request is synchronous, so a poll
    /// result cannot replace currentMeetings until the create request finishes.
    /// </summary>
    private void GetInstantMeeting()
    {
        // Reuse meeting if a instant meeting (type 1) is available
        lock (meetingsLock)
        {
            if (currentMeetings == null || currentMeetings.Length == 0 || !currentMeetings.Any(m => m.Type == 1))
            {
                // Start a new instant meeting is none is running.
                InitiateZoomCall();
            }
            else
            {
                // Join the current running instant meeting.
                OnMeetingStarted(currentMeetings.FirstOrDefault(m => m.Type == 1).JoinUrl);

                lock (requestLock)
                {
                    requesting = false;
                }
            }
        }
    }

    /// <summary>
    /// Polling loop: each pass starts a live-meetings request unless one is underway, then waits
    /// the interval or until stopped.
    /// </summary>
    private void CheckMeetingThread()
    {
        checkThreadRunning = true;
        while(checkThreadRunning)
        {
            lock (requestLock)
            {
                // If a start or an earlier poll is still running, this pass is skipped and the
                // next check comes after the interval.
                if (!requesting)
                {
                    // No request currently underway. Perform request.
                    requesting = true;
                    Platform.Logging.Log.Debug($"Checking for active zoom meeting.", tag: Tag.OAuthClient);

                    // Get all active meetings. Zoom assumes only one is active at the same time.
                    PerformGetRequest("https://zoom.us/v2/users/me/meetings?type=live", (result) =>
                    {
                        // Only Exception is checked, so a non-200 response without an exception is
                        // still parsed as a meeting list.
                        if (result.Exception == null)
                        {
                            try
                            {
                                var response = JsonConvert.DeserializeObject<GetMeetingsResponse>(result.Content);
                                if (response != null)
                                {
                                    lock (meetingsLock)
                                    {
                                        currentMeetings = response.Meetings;
                                        if (currentMeetings != null && currentMeetings.Length > 0)
                                        {
                                            Platform.Logging.Log.Debug($"Active zoom meeting found.", tag: Tag.OAuthClient);
                                            // MeetingState fires only on a change, here from no
                                            // meetings to some.
                                            if (!hasMeetings)
                                            {
                                                hasMeetings = true;
                                                OnMeetingState(new ItemEventArgs<bool>(hasMeetings));
                                            }
                                        }
                                        else
                                        {
                                            Platform.Logging.Log.Debug($"No active zoom meeting found.", tag: Tag.OAuthClient);
                                            if (hasMeetings)
                                            {
                                                hasMeetings = false;
                                                OnMeetingState(new ItemEventArgs<bool>(hasMeetings));
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Platform.Logging.Log.Error($"Error processing zoom meeting response. httpResultCode={result.HttpResultCode}; Content=\"{result.Content}\"", null, Tag.OAuthClient, exception: e);
                            }
                        }
                        else
                        {
                            Platform.Logging.Log.Error($"Error requesting zoom instant meeting.", tag: Tag.OAuthClient, exception: result.Exception);
                        }

                        // Cleared in every outcome of the callback so the next pass can poll
                        // again.
                        lock (requestLock)
                        {
                            requesting = false;
                        }
                    });
                }
            }

            // Skips the wait once stopped, so the loop ends at once.
            if (checkThreadRunning)
            {
                // Returns after ten seconds, or earlier when StopCheckThread signals.
                waitForNextCheck.WaitOne(CHECK_INTERVAL);
            }
        }
    }

    /// <summary>
    /// Shared with ReleaseTokenWaits and the retry tasks, so none of them can touch waitForToken
    /// while Dispose disposes it.
    /// </summary>
    private readonly object disposeLock = new object();
    private bool disposedValue;
    protected virtual void Dispose(bool disposing)
    {
        lock (disposeLock)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Trigger requests to exit
                    waitForToken.Set();

                    waitForToken.Dispose();

                    // Takes requestLock while disposeLock is held and wakes the polling loop so it
                    // ends.
                    StopCheckThread();

                    waitForNextCheck.Dispose();
                }

                // Set even when disposing is false, so later token responses and retries treat the
                // object as disposed.
                disposedValue = true;
            }
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // Keeps the runtime from running a finalizer, since cleanup has already happened.
        GC.SuppressFinalize(this);
    }
}
