/*
 * Wraps one HttpWebRequest for an asynchronous POST call. Initialize must run first. The body is
 * then written through GetRequestStream, and BeginGetResponse starts the call. EndGetResponse,
 * called from its callback, stores the response that GetResponseStatusCode and GetResponseStream
 * read, so both throw InvalidOperationException until then. CloseResponse closes the response held
 * on the AsyncRequestState given to BeginGetResponse, not the one stored here.
 */
using Velrovo.Platform.Logging;
using System.Net;

namespace Velrovo.UniConnect.Crown.Requests
{
    using System;
    using System.IO;

    /// <summary>
    /// A (true) http request. Should not be used directly, use <see cref="DefaultRequestFactory"/> to build CrownRequests.
    /// </summary>
    internal class CrownRequest : ICrownRequest
    {
        private HttpWebRequest request;
        private HttpWebResponse response;
        private AsyncRequestState requestState;

        /// <summary>
        /// Initializes the underlying http request.
        /// </summary>
        /// <param name="requestUrl">The default request url.</param>
        public void Initialize(string requestUrl)
        {
            this.request = (HttpWebRequest)WebRequest.Create(requestUrl);
            this.request.Method = "POST";
            this.request.ContentType = "application/x-www-form-urlencoded";
            // A null proxy skips proxy detection, so the call goes straight to the url.
            this.request.Proxy = null;
            this.request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        }

        public Stream GetRequestStream()
        {
            return this.request?.GetRequestStream();
        }

        public IAsyncResult BeginGetResponse(AsyncCallback callback, object requestState)
        {
            // Any state that is not an AsyncRequestState becomes null here, is passed on as null
            // to the callback, and leaves CloseResponse nothing to close.
            this.requestState = requestState as AsyncRequestState;
            return this.request?.BeginGetResponse(callback, this.requestState);
        }

        public void Abort()
        {
            this.request?.Abort();
        }

        public void EndGetResponse(IAsyncResult asyncResult)
        {
            // Unlike the calls above, this has no null check and throws if Initialize was never
            // called.
            this.response = (HttpWebResponse)this.request.EndGetResponse(asyncResult);
        }

        public int GetResponseStatusCode()
        {
            if (this.response != null)
            {
                return (int)this.response.StatusCode;
            }

            throw new InvalidOperationException("Cant get StatusCode before EndGetResponse is called.");
        }

        public Stream GetResponseStream()
        {
            if (this.response != null)
            {
                return this.response.GetResponseStream();
            }

            throw new InvalidOperationException("Cant get ResponseStream before EndGetResponse is called.");
        }

        public void CloseResponse()
        {
            if (this.requestState?.Response != null)
            {
                this.requestState.Response.Close();
                this.requestState.Response.Dispose();
                this.requestState.Response = null;
            }

            this.requestState = null;
        }
    }
}
