/*
 * Requests an authentication token for the core's login name with the given authentication key,
 * allowing 3 seconds, and parses the token from the authentication element nested in the response
 * element.
 */
namespace Velrovo.UniConnect.Crown.Requests;

using System.Xml;
using Velrovo.UniConnect.Crown.ApiObjects;
using System.Security;

public class AuthenticationTokenRequest : ApiRequest<AuthenticationToken>
{
	private const int AUTH_REQUEST_TIMEOUT = 3000;

	private const string method = "requestAuthenticationToken";
	private const string response = "requestAuthenticationTokenResponse";

	private const string request =
		@"
			<loginname>{0}</loginname>
            <authenticationKey>{1}</authenticationKey>
            <hashMethod>RSA</hashMethod>";

	private readonly string authKey;

	public AuthenticationTokenRequest(string authKey, FinishedCallback<AuthenticationToken> finishedCallback)
		: base(AUTH_REQUEST_TIMEOUT, finishedCallback)
	{
		this.authKey = authKey;
	}

	public override string BuildXml()
	{
		// Only the login name passes through SecurityElement.Escape; authKey is placed into the
		// XML as given.
		return string.Format(request, SecurityElement.Escape(Channel.ApiCore.LoginName), authKey).AsApiRequestXml(method);
	}

	public override AuthenticationToken ParseResult(XmlNode rootNode)
	{
		// If the response element or its authentication child is missing, this throws a
		// NullReferenceException, which the catch-all handler in Execute records and reports.
		return (AuthenticationToken)new AuthenticationToken().ParseXml(rootNode[response]["authentication"]);
	}
}
