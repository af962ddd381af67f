/*
 * Event payload with group identifier, title and participant identifiers; equality compares the
 * sequence by reference.
 */
using System.Collections.Generic;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

public record NewParticipantAddedToGroupEventArgs(string GroupId, string Title, IEnumerable<string> ParticipantIds);
