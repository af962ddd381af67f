using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to forward a call object.
    /// </summary>
    public class ForwardCallRequest : CommandRequest<ForwardCallParam>
    {
        /// <summary>
        /// Initializes a new instance of the ForwardCallRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public ForwardCallRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("forwardCall", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "forwardCall" method.
        /// </summary>
        public ForwardCallRequest(ForwardCallParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "forwardCall", finishedCallback)
        {
        }
    }
}
