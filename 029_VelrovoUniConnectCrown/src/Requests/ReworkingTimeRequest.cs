using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to trigger the ending of reworking time.
    /// </summary>
    public class ReworkingTimeRequest : CommandRequest<ReworkingTimeParam>
    {
        /// <summary>
        /// Initializes a new instance of the ReworkingTimeRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public ReworkingTimeRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("handleReworkingTime", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "handleReworkingTime" method.
        /// </summary>
        public ReworkingTimeRequest(ReworkingTimeParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "handleReworkingTime", finishedCallback)
        {
        }
    }
}
