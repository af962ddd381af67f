/*
 * Event payload with a chat identifier and a flag that is false unless the caller passes true.
 */
namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

public record LeaveGroupRequestedArgs(string ChatId, bool NotifySelf = false);
