/*
 * A settable set of optional callbacks through which the host supplies user, avatar, presence and
 * dialing behaviour; each stays null until assigned.
 */
using System;
using System.Collections.Generic;
using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase;

public class ExternalDelegates : IExternalDelegates
{
    public Func<string, byte[]?>? GetAvatarExternally { get; set; }

    public Func<IEnumerable<string>, IEnumerable<string>>? ValidateChatUsers { get; set; }

    public Func<string, ChatUserInfo>? GetChatUserExternally { get; set; }

    public Func<IEnumerable<ChatUserInfo>>? GetAllChatUserExternally { get; set; }
    public Action<string>? DialNumber { get; set; }

    public Func<string, ExternalPresenceStates>? GetExternalPresence { get; set; }

    public Func<string, string>? GetStatusMessage { get; set; }

    /// <summary>
    /// Falls back to a user whose display name is the id itself, e.g. id x yields DisplayName x,
    /// when no lookup is set or it returns null.
    /// </summary>
    public ChatUserInfo GetChatUserInfo(string id)
    {
        return GetChatUserExternally?.Invoke(id) ?? new ChatUserInfo {Id = id, DisplayName = id};
    }
}
