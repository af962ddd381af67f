/*
 * Issues the changeRoutes command via CommandRequest, with or without a ChangeRoutesParam,
 * reporting a CommandResult to the optional callback.
 */
namespace Velrovo.UniConnect.Crown.Requests;

using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

public class ChangeRoutesRequest : CommandRequest<ChangeRoutesParam>
{
	public ChangeRoutesRequest(FinishedCallback<CommandResult> finishedCallback = null)
		: base("changeRoutes", finishedCallback)
	{
	}

	public ChangeRoutesRequest(ChangeRoutesParam parameters, FinishedCallback<CommandResult> finishedCallback = null)
		: base(parameters, "changeRoutes", finishedCallback)
	{
	}
}
