using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to book the client into team.
    /// </summary>
    public class TeamBookingRequest : CommandRequest<TeamBookingParam>
    {
        /// <summary>
        /// Initializes a new instance of the TeamBookingRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public TeamBookingRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("teamBooking", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "teamBooking" method.
        /// </summary>
        public TeamBookingRequest(TeamBookingParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "teamBooking", finishedCallback)
        {
        }
    }
}
