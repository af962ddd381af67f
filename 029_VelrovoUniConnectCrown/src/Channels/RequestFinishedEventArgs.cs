/*
 * Event data pairing a finished ApiRequest with its RequestResult; both are passed to
 * Validate.IsNotNull before being stored, and the private setters fix them after construction.
 */
using System;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.Channels
{
    public class RequestFinishedEventArgs : EventArgs
    {
        public ApiRequest Request { get; private set; }
        public RequestResult Result { get; private set; }

        public RequestFinishedEventArgs(ApiRequest request, RequestResult result)
        {
            Validate.IsNotNull("request", request, ".ctor");
            Validate.IsNotNull("result", result, ".ctor");

            Request = request;
            Result = result;
        }
    }
}
