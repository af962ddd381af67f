using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to terminate a call.
    /// </summary>
    public class TerminateCallRequest : CommandRequest<TerminateCallParam>
    {
        /// <summary>
        /// Initializes a new instance of the TerminateCallRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public TerminateCallRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("terminateCall", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "terminateCall" method.
        /// </summary>
        public TerminateCallRequest(TerminateCallParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "terminateCall", finishedCallback)
        {
        }
    }
}
