using CommandParams = Velrovo.UniConnect.Crown.CommandParams;
using ApiObjects = Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.Requests {
  /// <summary>
  /// Can be used to execute a service action for a given answering machine within the autoops tenant
  /// mailbox.
  /// </summary>
  public class AnsweringMachineActionRequest : CommandRequest<CommandParams.AnsweringMachineActionParam> {

    /// <summary>
    /// Parameters are left out here; the command name matches the one used by the other
    /// constructor.
    /// </summary>
    public AnsweringMachineActionRequest(FinishedCallback<ApiObjects.CommandResult> finishedCallback = null) : base("answeringMachineAction", finishedCallback) { }

    public AnsweringMachineActionRequest(CommandParams.AnsweringMachineActionParam parameters, FinishedCallback<ApiObjects.CommandResult> finishedCallback = null) : base(parameters, "answeringMachineAction", finishedCallback) { }
  }
}
