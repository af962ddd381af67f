/*
 * Runs one HTTP GET or form POST and records its outcome in a WebResult, so subclasses only turn
 * response bytes into content of type T. After construction a caller either calls Enqueue, which
 * hands the request to a static worker queue, or RunParallel, which starts a dedicated thread.
 * Both end in StartRequest, which picks DoGet or DoPost. Each of those fills a fresh Result,
 * converts any exception into it and then raises Finished. The queue is created lazily under a
 * lock and disposed when it drains.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    /// <summary>
    /// Class for requesting web requests
    /// </summary>
    /// <typeparam name="T">
    /// The type of the content
    /// </typeparam>
    /// <typeparam name="TResult">
    /// The type of the result class, which is a subclass of WebResult<T>
    /// </typeparam>
    public abstract class WebRequestBase<T, TResult> where TResult : WebResult<T>, new()
    {
        #region Private fields

        private readonly string username;
        private readonly string password;
        private readonly string userAgent;
        private readonly string authorizationString;
        private readonly Dictionary<string, string> postData;
        /// <summary>
        /// Per-request timeout in milliseconds, used for both GET and POST. It is replaced only by
        /// a validated value given to Enqueue or RunParallel.
        /// </summary>
        private int timeoutMillis = 30 * 1000;
        /// <summary>
        /// Static fields of a generic class exist once per set of type arguments, so XmlWebRequest,
        /// BinaryWebRequest and ImageWebRequest each get their own queue. The field is null
        /// whenever no queue is alive.
        /// </summary>
        private static WorkerQueue<WebRequestBase<T, TResult>> queue = null;
        /// <summary>
        /// Guards creating, filling and disposing the queue, so the empty-queue handler cannot null
        /// it between the check in SetupQueue and the add in Enqueue.
        /// </summary>
        private static readonly object locker = new object();

        #endregion

        #region Accessors

        public string Url { get; protected set; }
        /// <summary>
        /// Replaced by a new TResult when the request starts, so it is null before then and
        /// complete once Finished is raised.
        /// </summary>
        public TResult Result { get; private set; }

        #endregion

        #region Constructor

        protected WebRequestBase(string url, string username = "", string password = "", string userAgent = "", string authorizationString = "")
            : this(url, null /* postData */, username, password, userAgent, authorizationString) { }

        protected WebRequestBase(string url, Dictionary<string, string> postData, string username = "", string password = "", string userAgent = "",
            string authorizationString = "")
        {
            Url = url;
            this.postData = postData;
            this.username = username;
            this.password = password;
            this.userAgent = userAgent;
            this.authorizationString = authorizationString;
        }

        #endregion
        
        #region Private and protected methods - common

        /// <summary>
        /// Must run while holding locker, as Enqueue does. The queue's message handler calls
        /// StartRequest for each queued item.
        /// </summary>
        private static void SetupQueue()
        {
            // We need the queue for web requests
            // Note: It is not intended that a single web request can be executed more than once. If this is required,
            // the code must be carefully reviewed and probably significantly changed!
            //
            if (queue == null)
            {
                // The queue gets as message a function which starts the actual request.
                //
                queue = new WorkerQueue<WebRequestBase<T, TResult>>((se, ev) => ev?.Item?.StartRequest(), nameof(SetupQueue));

                // When the queue is empty, we can dispose it
                queue.QueueEmpty += (se, ev) =>
                        {
                            lock (locker)
                            {
                                // Rechecked under the lock, so a request queued after the event
                                // fired keeps the queue alive.
                                if (queue.IsEmpty)
                                {
                                    queue.Dispose();
                                    queue = null;
                                }
                            }
                        };
            }
        }

        /// <summary>
        /// -1 keeps the current timeout, which is 30 seconds by default. Any other value outside
        /// 1000 to 60000 ms is rejected before the request is queued.
        /// </summary>
        public void Enqueue(int timeoutMillis = -1)
        {
            if (timeoutMillis != -1)
            {
                Validate.IsInRange(nameof(timeoutMillis), timeoutMillis, 1000, 60000, nameof(Enqueue));
                this.timeoutMillis = timeoutMillis;
            }

            lock (locker)
            {
                SetupQueue();
                queue.Enqueue(this);
            }
        }

        public void RunParallel(int timeoutMillis = -1)
        {
            if (timeoutMillis != -1)
            {
                Validate.IsInRange(nameof(timeoutMillis), timeoutMillis, 1000, 60000, nameof(RunParallel));
                this.timeoutMillis = timeoutMillis;
            }

            // The thread is named after the subclass and the host, for example
            // XmlWebRequest_host:81, and Finished is raised on it.
            new System.Threading.Thread(StartRequest) { Name = GetType().Name + "_" + GetServerFromUrl() }.Start();
        }

        /// <summary>
        /// The choice rests only on whether post data was supplied; an empty dictionary still means
        /// POST.
        /// </summary>
        private void StartRequest()
        {
            if (postData == null) { DoGet(); }
            else { DoPost(); }
        }

        private string GetServerFromUrl()
        {
            // Keeps everything after the first "://". Without it, IndexOf gives -1 and the cut
            // starts at index 2.
            string result = Url.Substring(Url.IndexOf("://") + 3);
            if (result.Contains("?")) { result = result.Substring(0, result.IndexOf("?")); }
            if (result.Contains("/")) { result = result.Substring(0, result.IndexOf("/")); }

            return result;
        }
        #endregion

        #region Private and protected methods - GET requests

        private void DoGet()
        {
            Result = new TResult();

            WebResponse response = null;
            WebRequest request = null;

            // An empty username means no credentials, and the password is then ignored.
            var credentials = (username == "") ? null : new NetworkCredential(username, password);

            try
            {
                request = WebRequest.Create(Url);
                request.Timeout = timeoutMillis;

                // The cast assumes an HTTP or HTTPS URL. For other schemes it throws, and the
                // general catch records HTTP_REQUEST_BROKEN.
                if (!string.IsNullOrWhiteSpace(userAgent)) { ((HttpWebRequest)request).UserAgent = userAgent; }
                if (credentials != null) { request.Credentials = credentials; request.PreAuthenticate = true; }
                if (!string.IsNullOrWhiteSpace(authorizationString))
                {
                    request.Headers.Add(HttpRequestHeader.Authorization, authorizationString);
                }

                Result.Server = GetServerFromUrl();
                response = request.GetResponse();
                // GetResponse throws WebException for error statuses, so those are recorded in the
                // catch below instead.
                Result.HttpResultCode = (int)((HttpWebResponse)response).StatusCode;
                Result.HttpResultMessage = ((HttpWebResponse)response).StatusDescription;
                Result.ContentLength = response.ContentLength;
                Result.ContentType = response.ContentType;
                // Content is converted last. If conversion throws, the general catch replaces the
                // status already set with HTTP_REQUEST_BROKEN.
                Result.Content = ReadResponseStream(response.GetResponseStream());
            }
            catch (WebException webException)
            {
                // Only error statuses carry a response. Failures such as timeouts leave the code
                // at -1 and the message empty, and assigning response here lets the finally close
                // it.
                if (webException.Response != null)
                {
                    response = webException.Response;
                    Result.HttpResultCode = (int)((HttpWebResponse)webException.Response).StatusCode;
                    Result.HttpResultMessage = ((HttpWebResponse)webException.Response).StatusDescription;
                    Result.ContentLength = webException.Response.ContentLength;
                    Result.ContentType = webException.Response.ContentType;
                }
                Result.Exception = webException;
            }
            catch (Exception exception)
            {
                Result.HttpResultCode = WebResult<T>.HTTP_REQUEST_BROKEN;
                Result.HttpResultMessage = exception.GetType().Name;
                Result.Exception = exception;
            }
            finally
            {
                // Close failures are swallowed, so they cannot replace the recorded result or stop
                // Finished.
                if (response != null) { try { response.Close(); } catch { } }
                OnRequestFinished(Result);
            }
        }

        #endregion

        #region Private and protected methods - Post requests

        private void DoPost()
        {
            UcWebClient webClient = null;
            Result = new TResult();
            var credentials = (username == "") ? null : new NetworkCredential(username, password);

            try
            {
                webClient = new UcWebClient(timeoutMillis);
                if (credentials != null) { webClient.Credentials = credentials; }

                if (!string.IsNullOrWhiteSpace(userAgent)) { webClient.Headers.Add(HttpRequestHeader.UserAgent, userAgent); }
                if (!string.IsNullOrWhiteSpace(authorizationString))
                {
                    webClient.Headers.Add(HttpRequestHeader.Authorization, authorizationString);
                }

                Result.Server = GetServerFromUrl();
                var data = new NameValueCollection();
                postData.ForEach(kvp => data.Add(kvp.Key, kvp.Value));

                var response = webClient.UploadValues(Url, data);
                // UploadValues throws on error statuses, so reaching here means success. The code
                // is fixed at 200 whatever 2xx status was returned, and ContentType stays empty.
                Result.HttpResultCode = WebResult<T>.HTTP_RESULT_OK;
                Result.HttpResultMessage = "OK";
                Result.ContentLength = response.Length;
                Result.Content = ReadPostResponse(response);
            }
            catch (WebException webException)
            {
                if (webException.Response != null)
                {
                    Result.HttpResultCode = (int)((HttpWebResponse)webException.Response).StatusCode;
                    Result.HttpResultMessage = ((HttpWebResponse)webException.Response).StatusDescription;
                    Result.ContentLength = webException.Response.ContentLength;
                    Result.ContentType = webException.Response.ContentType;
                    try { webException.Response.Close(); } catch { }
                }
                else
                {
                    // Without a response, the code holds the numeric WebExceptionStatus rather
                    // than an HTTP status, and the message holds its name, for example Timeout.
                    Result.HttpResultCode = (int)webException.Status;
                    Result.HttpResultMessage = webException.Status.ToString();
                }
                Result.Exception = webException;
            }
            catch (Exception exception)
            {
                Result.HttpResultCode = WebResult<T>.HTTP_REQUEST_BROKEN;
                Result.HttpResultMessage = exception.GetType().Name;
                Result.Exception = exception;
            }
            finally
            {
                OnRequestFinished(Result);
                webClient?.Dispose();
            }
        }

        #endregion

        #region Events

        public event ItemEventHandler<TResult> Finished;
        /// <summary>
        /// Runs on the thread that performed the request, not the caller's, so UI handlers must
        /// marshal back themselves.
        /// </summary>
        protected virtual void OnRequestFinished(ItemEventArgs<TResult> e) => Finished?.Invoke(this, e);

        #endregion

        #region Abstract methods

        /// <summary>
        /// ReadResponseStream receives the live GET response stream, which DoGet closes afterwards.
        /// ReadPostResponse receives the already buffered POST body. Exceptions from either end up
        /// in Result.
        /// </summary>
        protected abstract T ReadResponseStream(Stream stream);
        protected abstract T ReadPostResponse(byte[] response);

        #endregion
    }
}
