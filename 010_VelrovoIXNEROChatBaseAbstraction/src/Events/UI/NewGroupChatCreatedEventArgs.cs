/*
 * Event payload pairing a title with participant identifiers; record equality compares the
 * sequence by reference, not by contents.
 */
using System.Collections.Generic;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

public record NewGroupChatCreatedEventArgs(string Title, IEnumerable<string> ParticipantIds);
