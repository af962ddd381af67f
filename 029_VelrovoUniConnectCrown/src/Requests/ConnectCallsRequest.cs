using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to connect two call objects.
    /// </summary>
    public class ConnectCallsRequest : CommandRequest<ConnectCallsParam>
    {
        /// <summary>
        /// Initializes a new instance of the ConnectCallsRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public ConnectCallsRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("connectCalls", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "connectCalls" method.
        /// </summary>
        public ConnectCallsRequest(ConnectCallsParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "connectCalls", finishedCallback)
        {
        }
    }
}
