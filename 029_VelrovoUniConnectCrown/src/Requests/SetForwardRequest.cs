using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to control call and text forwarding.
    /// </summary>
    public class SetForwardRequest : CommandRequest<SetForwardParam>
    {
        /// <summary>
        /// Initializes a new instance of the SetForwardRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public SetForwardRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("setForward", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "setForward" method.
        /// </summary>
        public SetForwardRequest(SetForwardParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "setForward", finishedCallback)
        {
        }
    }
}
