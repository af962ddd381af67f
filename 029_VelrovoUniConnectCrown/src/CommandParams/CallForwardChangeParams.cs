/*
 * Enumerations for call-forward changes: the target kind, the condition that triggers forwarding,
 * and the edit to apply.
 */
namespace Velrovo.UniConnect.Crown.CommandParams;

public enum ForwardTargetType
{
    Off,
    AnsweringMachine,
    Number
}

public enum ForwardType
{
    Immediate,
    Timed,
    Busy,
    Dnd,
    Unavailable
}

public enum ModificationType
{
    Add,
    Replace,
    Remove
}
