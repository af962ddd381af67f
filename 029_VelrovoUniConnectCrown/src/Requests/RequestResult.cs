using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.Requests
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// All the details about the information about the result of an <see cref="ApiRequest{T}"/>.
    /// </summary>
    public class RequestResult
    {
        /// <summary>
        /// Indicates if the request has successfully finished.
        /// </summary>
        public bool Success => State == RequestState.Success;

        /// <summary>
        /// Gets or sets the state of this request.
        /// </summary>
        public RequestState State { get; private set; }

        /// <summary>
        /// Gets or sets the exception details. This is null if no exception occured.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Gets the http status code received from the server.
        /// </summary>
        public int HttpResponseCode { get; private set; }

        /// <summary>
        /// Gets the information what API failed and why (found out by analyzing the <see cref="HttpResponseCode"/>
        /// </summary>
        public string ResponseText { get; internal set; } = string.Empty;

        /// <summary>
        /// Gets the raw result parsed by the API library
        /// </summary>
        public List<byte> ResponseData { get; internal set; } = new List<byte>();

        /// <summary>
        /// Gets the time that passed from starting the request until the result is finished.
        /// </summary>
        public TimeSpan RunningTime { get; internal set; } = ApiRequest.zeroSpan;

        /// <summary>
        /// A new result starts in the Unknown state with no exception, a status code of 0, empty
        /// text and data, and zero running time.
        /// </summary>
        public RequestResult()
        {
        }

        /// <summary>
        /// Sets the current state.
        /// </summary>
        /// <param name="newState">The new state.</param>
        internal void SetState(RequestState newState)
        {
            // Only the first state change is kept; once the state leaves Unknown, later calls do
            // nothing.
            if (State == RequestState.Unknown)
            {
                State = newState;
            }
        }

        /// <summary>
        /// Sets an exception which occured while executing the request.
        /// </summary>
        /// <param name="exception">The exception details.</param>
        /// <param name="newState">The new state.</param>
        internal void SetException(Exception exception, RequestState newState)
        {
            // The first exception is kept, so later failures cannot hide what went wrong first.
            if (this.Exception == null)
            {
                this.Exception = exception;
            }

            this.SetState(newState);
        }

        /// <summary>
        /// Sets the http response code.
        /// </summary>
        /// <param name="httpResponseCode">The http response code.</param>
        internal void SetHttpResponseCode(int httpResponseCode)
        {
            // A status code of 0 means none was set; the first non-zero code wins.
            if (this.HttpResponseCode == 0)
            {
                this.HttpResponseCode = httpResponseCode;
            }
        }
    }

    /// <summary>
    /// All the details about the information about the result of an <see cref="ApiRequest{T}"/>.
    /// </summary>
    public class RequestResult<T> : RequestResult where T : ApiObject
    {
        /// <summary>
        /// Gets or sets the parsed parts of the api response.
        /// </summary>
        public T Response { get; internal set; }

        /// <summary>
        /// Response stays null until the request sets it.
        /// </summary>
        public RequestResult()
        {
        }
    }
}
