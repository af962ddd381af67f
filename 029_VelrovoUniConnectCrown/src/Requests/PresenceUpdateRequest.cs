using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to update the client's presence information.
    /// </summary>
    public class PresenceUpdateRequest : CommandRequest<PresenceUpdateParam>
    {
        /// <summary>
        /// Initializes a new instance of the PresenceUpdateRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public PresenceUpdateRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("presenceUpdate", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "presenceUpdate" method.
        /// </summary>
        public PresenceUpdateRequest(PresenceUpdateParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "presenceUpdate", finishedCallback)
        {
        }
    }
}
