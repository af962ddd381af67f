using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.Requests
{
    using System.Xml;
    using Velrovo.UniConnect.Crown.ApiObjects;

    /// <summary>
    /// An api request to sign up (login).
    /// </summary>
    public class SignUpRequest : ApiRequest<SignUpLoginname>
    {
        /// <summary>
        /// The maximum amount of time that may pass until it is assumed that there is no connection to the server.
        /// </summary>
        private const int SIGNUP_REQUEST_TIMEOUT = 3000;

        /// <summary>
        /// Holds the method name string to call the Api request.
        /// </summary>
        private const string method = "signup";

        /// <summary>
        /// Holds the method name string to call the Api response.
        /// </summary>
        private const string response = "signupResponse";

        /// <summary>
        /// Holds the xml format of the request.
        /// </summary>
        private const string request = @"
			<loginname>{0}</loginname>
            <password>{1}</password>
            <sequenceNumber>{2}</sequenceNumber>
            <clientKey>{3}</clientKey>
            <transformation>RSA/NONE/PKCS1Padding</transformation>
            <description>{4}</description>
			{5}";

        /// <summary>
        /// Holds the xml format for a custom principal name.
        /// </summary>
        private const string principalString = @"<principalName>{0}</principalName>";

        /// <summary>
        /// The username for this sign-up.
        /// </summary>
        private readonly string username;

        /// <summary>
        /// The password for this sign-up.
        /// </summary>
        private readonly string password;

        /// <summary>
        /// The hot desking id.
        /// </summary>
        private readonly string hotdeskingid;

        /// <summary>
        /// The principal name for the request.
        /// </summary>
        private readonly string principalName;

        /// <summary>
        /// The client platform.
        /// </summary>
        private readonly string platform;

        /// <summary>
        /// Configuration of the API
        /// </summary>
        private readonly ApiConfiguration ApiConfiguration;

        /// <summary>
        /// Initializes a new instance of the SignUpRequest class.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="configuration">The api configuration.</param>
        /// <param name="hotdeskingId">The optional hot desking id.</param>
        /// <param name="platform">The client platform</param>
        /// <param name="principalName">The principalName.</param>
        /// <param name="finishedCallback">The callback to invoke when the request has finished.</param>
        protected internal SignUpRequest(string username, string password, ApiConfiguration configuration, string hotdeskingId = "", string platform = "WIN", string principalName = "", FinishedCallback<SignUpLoginname> finishedCallback = null) : base(SIGNUP_REQUEST_TIMEOUT, finishedCallback, null)
        {
            // The values are stored as given and inserted into the XML template, escaped, when
            // BuildXml runs.
            this.username = username;
            this.password = password;
            this.hotdeskingid = hotdeskingId;
            this.principalName = principalName;
            this.platform = platform;
            this.ApiConfiguration = configuration;
        }

        public override string BuildXml()
        {
            // A client key pair that is missing is created here and stored in the configuration,
            // so later sign-ups reuse it.
            ClientKeyPair clientKeyPair = ApiConfiguration.ClientKeyPair;

            // Create the client key pair if it does not exist or was removed
            if (clientKeyPair == null)
            {
                clientKeyPair = new ClientKeyPair();
                // NOTE: It does not work if the keys are generated in this api, since i cant read the private key out of the
                // RSA that i get from .net. The DecryptBase64() method calls a DecryptString().FromBase64() method that does 
                // not know how to handle the data from .net RSA.ExportParameters(false), and .net does not provide a method
                // to export the private key in a PEM format, since this is a format for unix and may only exist in .net core.
                // If the server connection problem is ever fixed, the problem that .net RSA does not store the key is the same.
                clientKeyPair.GenerateKeyPair();

                // Must be stored before the format call below, which reads the public key back
                // from the configuration.
                ApiConfiguration.ClientKeyPair = clientKeyPair;
            }

            // The principal tag is left out entirely when no principal name is given, so the
            // server never gets an empty element.
            var principalNameTag = string.Empty;
            if (!string.IsNullOrEmpty(this.principalName))
            {
                principalNameTag = string.Format(principalString, System.Security.SecurityElement.Escape(this.principalName));
            }

            // The server's public key from the configuration must already be present here. The
            // password is encrypted with it as base64. The description is built as
            // user@server#hotdeskingId-platform, for example "anna@srv#-WIN" when there is no hot
            // desking id.
            return string.Format(
                request,
                System.Security.SecurityElement.Escape(this.username),
                ApiConfiguration.ServerPublicKey.EncryptBase64(this.password),
                ApiConfiguration.ServerPublicKey.SequenceNumber,
                ApiConfiguration.ClientKeyPair.PublicKey,
                System.Security.SecurityElement.Escape($@"{this.username}@{ApiConfiguration.Server}#{this.hotdeskingid}-{this.platform}"),
                principalNameTag)
                .AsApiRequestXml(method, string.Empty);
        }

        /// <summary>
        /// The login data is read from the "signupResponse" element.
        /// </summary>
        public override SignUpLoginname ParseResult(XmlNode rootNode)
        {
            return (SignUpLoginname)new SignUpLoginname().ParseXml(rootNode[response]);
        }
    }
}
