using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.Requests
{
    using System.Xml;

    /// <summary>
    /// An api request to get the servers public key.
    /// </summary>
    public class PublicKeyRequest : ApiRequest<ServerPublicKey>
    {
        /// <summary>
        /// The maximum amount of time that may pass until it is assumed that there is no connection to the server.
        /// </summary>
        private const int PUBLIC_KEY_REQUEST_TIMEOUT = 3000;

        /// <summary>
        /// Holds the method name string to call the Api command.
        /// </summary>
        private const string method = "requestPublicKey";

        /// <summary>
        /// Holds the method name string to call the Api response.
        /// </summary>
        private const string response = "requestPublicKeyResponse";

        /// <summary>
        /// Holds the xml format of the request.
        /// </summary>
        private const string request = "<keyFormat>{0}</keyFormat>";

        /// <summary>
        /// The requested key format.
        /// </summary>
        private readonly string keyFormat;

        /// <summary>
        /// Initializes a new instance of the PublicKeyRequest class.
        /// </summary>
        /// <param name="keyFormat">The requested key format. Can be "PEM" or "CER".</param>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        public PublicKeyRequest(string keyFormat = "PEM", FinishedCallback<ServerPublicKey> finishedCallback = null) : base(PUBLIC_KEY_REQUEST_TIMEOUT, finishedCallback, null)
        {
            // The value is inserted into the XML as given, without checking or escaping.
            this.keyFormat = keyFormat;
        }

        /// <summary>
        /// The token is empty because this request is sent before sign-up, when there is no auth
        /// token yet.
        /// </summary>
        public override string BuildXml()
        {
            return string.Format(request, this.keyFormat).AsApiRequestXml(method, string.Empty);
        }

        /// <summary>
        /// The public key is read from the "requestPublicKeyResponse" element.
        /// </summary>
        public override ServerPublicKey ParseResult(XmlNode rootNode)
        {
            return (ServerPublicKey)new ServerPublicKey().ParseXml(rootNode[response]);
        }
    }
}
