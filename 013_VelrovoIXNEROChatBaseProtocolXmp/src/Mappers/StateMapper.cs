using System;
using Sharp.Xmpp.Extensions;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using ChatState = Velrovo.IXNERO.ChatBase.Abstractions.Models.ChatState;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;

/// <summary> Provides mapping methods between generic <see cref="ChatState"/> and Xmpp <see cref="Sharp.Xmpp.Extensions.ChatState"/> states. </summary>
public static class StateMapper
{
    /// <summary> Maps a <see cref="Sharp.Xmpp.Extensions.ChatState"/> to its corresponding generic <see cref="ChatState"/>. </summary>
    /// <param name="state">The Xmpp chat state to be mapped.</param>
    /// <returns>The mapped generic state.</returns>
    public static ChatState MapToGenericState(this Sharp.Xmpp.Extensions.ChatState state)
    {
        // Maps one to one; any value outside the five known states throws rather than falling back
        // to a default.
        return state switch
        {
            Sharp.Xmpp.Extensions.ChatState.Active => ChatState.Active,
            Sharp.Xmpp.Extensions.ChatState.Composing => ChatState.Composing,
            Sharp.Xmpp.Extensions.ChatState.Inactive => ChatState.Inactive,
            Sharp.Xmpp.Extensions.ChatState.Paused => ChatState.Paused,
            Sharp.Xmpp.Extensions.ChatState.Gone => ChatState.Gone,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
    }

    /// <summary> Maps a generic <see cref="ChatState"/> to its corresponding Xmpp <see cref="Sharp.Xmpp.Extensions.ChatState"/>. </summary>
    /// <param name="state">The generic state to be mapped.</param>
    /// <returns>The mapped Xmpp chat state.</returns>
    public static Sharp.Xmpp.Extensions.ChatState MapToXmppState(this ChatState state)
    {
        // The inverse of the mapping above, so a state survives a round trip unchanged; unknown
        // values throw.
        return state switch {
            ChatState.Active => Sharp.Xmpp.Extensions.ChatState.Active,
            ChatState.Composing => Sharp.Xmpp.Extensions.ChatState.Composing,
            ChatState.Inactive => Sharp.Xmpp.Extensions.ChatState.Inactive,
            ChatState.Paused => Sharp.Xmpp.Extensions.ChatState.Paused,
            ChatState.Gone => Sharp.Xmpp.Extensions.ChatState.Gone,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
    }
}
