using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to initiate a call.
    /// </summary>
    public class InitiateCallRequest : CommandRequest<InitiateCallParam, InitiateCallCommandResult>
    {
        /// <summary>
        /// Initializes a new instance of the InitiateCallRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public InitiateCallRequest(FinishedCallback<InitiateCallCommandResult> finishedCallback = null) : base("initiateCall", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "initiateCall" method; the result is parsed as an
        /// InitiateCallCommandResult.
        /// </summary>
        public InitiateCallRequest(InitiateCallParam parameters, FinishedCallback<InitiateCallCommandResult> finishedCallback = null) : base(parameters, "initiateCall", finishedCallback)
        {
        }
    }
}
