/*
 * Holds the outcome of one web request: status, headers, content and any exception. The request
 * classes fill it through internal setters.
 */
using System;

namespace Velrovo.Platform.Web
{
    public abstract class WebResult<T>
    {
        #region HTTP Constants

        internal const int HTTP_RESULT_OK = 200;
        internal const int HTTP_REQUEST_BROKEN = -1;

        #endregion

        #region Intern methods

        /// <summary>
        /// Stays -1 until a response status or error code is recorded.
        /// </summary>
        public int HttpResultCode { get; internal set; } = HTTP_REQUEST_BROKEN;
        public string HttpResultMessage { get; internal set; } = "";
        public string ContentType { get; internal set; } = "";
        public string Server { get; internal set; } = "";

        #endregion

        #region Constructor

        protected WebResult() { }

        #endregion

        #region Public accessors

        public Exception Exception { get; internal set; }
        public T Content { get; internal set; }
        public long ContentLength { get; internal set; }

        /// <summary>
        /// True only for exactly 200 with no exception, so other 2xx statuses count as failure.
        /// </summary>
        public bool Success => HttpResultCode == HTTP_RESULT_OK && Exception == null;

        #endregion
    }
}
