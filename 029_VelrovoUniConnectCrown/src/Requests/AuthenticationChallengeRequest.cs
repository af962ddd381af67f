/*
 * Asks the server for an authentication challenge for the core's login name, allowing 3 seconds,
 * and parses the returned authenticationChallenge element into an AuthenticationNonce.
 */
namespace Velrovo.UniConnect.Crown.Requests;

using System.Security;
using System.Xml;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Crown.ApiObjects;

public class AuthenticationChallengeRequest : ApiRequest<AuthenticationNonce>
{
	private const int AUTH_REQUEST_TIMEOUT = 3000;
	
	private const string method = "requestAuthenticationChallenge";
	private const string response = "authenticationChallenge";

	private const string request =
		"<loginname>{0}</loginname>";
			
	public AuthenticationChallengeRequest(FinishedCallback<AuthenticationNonce> finishedCallback) : base(AUTH_REQUEST_TIMEOUT,
		finishedCallback)
	{
	}

	/// <summary>
	/// This returns at once because the base ProcessResponse calls it whenever a reply holds
	/// authenticationChallenge, which is this request's normal answer; reAuthSucceeded stays false,
	/// so parsing goes on.
	/// </summary>
	protected override void StartReAuthentication(AuthenticationNonce nonce)
	{
		Log.Debug("\"" + response + "\" is ignored by " + GetType().Name + ".");
		// Do not block.
	}

	public override string BuildXml()
	{
		// SecurityElement.Escape keeps characters such as < and & in the login name from breaking
		// the request XML.
		return string.Format(request, SecurityElement.Escape(Channel.ApiCore.LoginName)).AsApiRequestXml(method);
	}

	public override AuthenticationNonce ParseResult(XmlNode rootNode)
	{
		return (AuthenticationNonce)new AuthenticationNonce().ParseXml(rootNode[response]);
	}
}
