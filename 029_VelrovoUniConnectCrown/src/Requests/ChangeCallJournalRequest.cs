/*
 * Sends the changeCallJournals command through CommandRequest, built either without parameters or
 * with a ChangeCallJournalParam, and passes the CommandResult to the optional callback.
 */
namespace Velrovo.UniConnect.Crown.Requests;

using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

public class ChangeCallJournalRequest : CommandRequest<ChangeCallJournalParam>
{
	public ChangeCallJournalRequest(FinishedCallback<CommandResult> finishedCallback = null)
		: base("changeCallJournals", finishedCallback)
	{
	}

	public ChangeCallJournalRequest(ChangeCallJournalParam parameters, FinishedCallback<CommandResult> finishedCallback = null)
		: base(parameters, "changeCallJournals", finishedCallback)
	{
	}
}
