namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
/// Action to perform with answering machine.
/// </summary>
public class AnsweringMachineActionParam : CommandParam
{
    /// <summary>
    /// AnswerMachineId is a plain long, so its tag is always sent, as 0 when unset. The action and
    /// voiceBoxMessageId tags are left out when they are null.
    /// </summary>
    internal override string GetCommandTagsXml() => NullableStringXml(Action, "action") 
                                                    + NullableStringXml(AnsweringMachineId, "answeringMachineId")
                                                    + NullableStringXml(VoiceBoxMessageId, "voiceBoxMessageId");

    /// <summary><inheritdoc cref="AnsweringMachineAction"/></summary>
    /// <seealso cref="AnsweringMachineAction"/>
    public string? Action { get; set; }
    /// <summary>The answering machine (voice box) to use</summary>
    public long AnsweringMachineId { get; set; }
    /// <summary>The message to act on, where the action implies it. If omitted the whole answering machine is assumed.</summary>
    public long? VoiceBoxMessageId { get; set; }
}
