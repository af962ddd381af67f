/*
 * Bundles an ApiRequest and its RequestResult, both typed by the same ApiObject type, as event
 * arguments for a finished request. The constructor checks each argument with Validate.IsNotNull
 * before storing it, and the private setters keep both values fixed afterwards.
 */
namespace Velrovo.UniConnect.Crown.Requests
{
    using Velrovo.UniConnect.Crown.ApiObjects;
    using Velrovo.Platform.Toolbox;
    using System;

    /// <summary>
    /// The finished event arg.
    /// </summary>
    public class FinishedEventArgs<T> : EventArgs where T : ApiObject
    {
        /// <summary>
        /// The request.
        /// </summary>
        public ApiRequest<T> Request { get; private set; }

        /// <summary>
        /// The result.
        /// </summary>
        public RequestResult<T> Result { get; private set; }

        public FinishedEventArgs(ApiRequest<T> request, RequestResult<T> result)
        {
            Validate.IsNotNull("request", request);
            Validate.IsNotNull("result", result);

            this.Request = request;
            this.Result = result;
        }
    }
}
