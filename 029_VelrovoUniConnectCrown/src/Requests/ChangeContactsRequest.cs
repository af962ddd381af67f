/*
 * Wraps the changeContacts command in a CommandRequest; one constructor omits the
 * ChangeContactsParam, the other passes it on, and either may take a callback.
 */
namespace Velrovo.UniConnect.Crown.Requests;

using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

public class ChangeContactsRequest : CommandRequest<ChangeContactsParam>
{
	public ChangeContactsRequest(FinishedCallback<CommandResult> finishedCallback = null)
		: base("changeContacts", finishedCallback)
	{
	}

	public ChangeContactsRequest(ChangeContactsParam parameters, FinishedCallback<CommandResult> finishedCallback = null)
		: base(parameters, "changeContacts", finishedCallback)
	{
	}
}
