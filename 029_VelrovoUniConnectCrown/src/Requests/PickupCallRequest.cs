using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to pickup a call object.
    /// </summary>
    public class PickupCallRequest : CommandRequest<PickupCallParam>
    {
        /// <summary>
        /// Initializes a new instance of the PickupCallRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public PickupCallRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("pickupCall", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "pickupCall" method.
        /// </summary>
        public PickupCallRequest(PickupCallParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "pickupCall", finishedCallback)
        {
        }
    }
}
