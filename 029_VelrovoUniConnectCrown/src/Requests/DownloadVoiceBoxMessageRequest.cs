using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.Requests
{
    using System.Collections.Generic;

    /// <summary>
    /// An api request download a voice box message.
    /// </summary>
    public class DownloadVoiceBoxMessageRequest : CommandRequest<DownloadVoiceBoxMessageParam>
    {
        /// <summary>
        /// Initializes a new instance of the DownloadVoiceBoxMessageRequest class.
        /// </summary>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public DownloadVoiceBoxMessageRequest(FinishedCallback<CommandResult> finishedCallback = null) : base("downloadVoiceBoxMessage", finishedCallback)
        {
        }

        /// <summary>
        /// Sends the given parameters under the "downloadVoiceBoxMessage" method.
        /// </summary>
        public DownloadVoiceBoxMessageRequest(DownloadVoiceBoxMessageParam parameters, FinishedCallback<CommandResult> finishedCallback = null) : base(parameters, "downloadVoiceBoxMessage", finishedCallback)
        {
        }

        /// <summary>
        /// Process the binary response.
        /// </summary>
        /// <param name="responseData">A byte-list with the binary data received from the server.</param>
        protected override void ProcessResponse(List<byte> responseData)
        {
            // Because we know, that the result will be binary, we can simply
            // add an empty result object here.
            this.Result.Response = new CommandResult();
            // The raw bytes are the payload here, so no XML is parsed; the response object is only
            // there so Response is not null.
            this.Result.ResponseData.AddRange(responseData);
        }
    }
}
