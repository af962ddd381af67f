using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    /// <summary>
    /// An api request to send a problem report to the server.
    /// </summary>
    public class SendProblemReportRequest : CommandRequest<ProblemReportParam>
    {
        /// <summary>
        /// Initializes a new instance of the SendProblemReportRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public SendProblemReportRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("sendProblemReport", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "sendProblemReport" method.
        /// </summary>
        public SendProblemReportRequest(ProblemReportParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "sendProblemReport", finishedCallback)
        {
        }
    }
}
