/*
 * Runs the changeTimedDialplans command through CommandRequest, built either bare or with a
 * ChangeTimedDialplansParam, and hands the resulting CommandResult to the optional finished
 * callback.
 */
namespace Velrovo.UniConnect.Crown.Requests;

using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

public class ChangeTimedDialplansRequest : CommandRequest<ChangeTimedDialplansParam>
{
	public ChangeTimedDialplansRequest(FinishedCallback<CommandResult> finishedCallback = null)
		: base("changeTimedDialplans", finishedCallback)
	{
	}

	public ChangeTimedDialplansRequest(ChangeTimedDialplansParam parameters, FinishedCallback<CommandResult> finishedCallback = null)
		: base(parameters, "changeTimedDialplans", finishedCallback)
	{
	}
}
