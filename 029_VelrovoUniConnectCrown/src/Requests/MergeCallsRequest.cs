using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to merge two calls.
    /// </summary>
    public class MergeCallsRequest : CommandRequest<MergeCallsParam>
    {
        /// <summary>
        /// Initializes a new instance of the MergeCallsRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public MergeCallsRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("connectCalls", finishedCallback)
        {
        }

        /// <summary>
        /// Sent under the "connectCalls" method name, the same one ConnectCallsRequest uses.
        /// </summary>
        public MergeCallsRequest(MergeCallsParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "connectCalls", finishedCallback)
        {
        }
    }
}
