using System;
using System.Collections.Generic;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase
{
    /// <summary>
    /// Hooks through which the host application supplies users, avatars and presence to the chat.
    /// </summary>
    public interface IExternalDelegates
    {
        Func<string, byte[]?>? GetAvatarExternally { get; set; }
        Func<IEnumerable<string>, IEnumerable<string>>? ValidateChatUsers { get; set; }
        Func<string, ChatUserInfo>? GetChatUserExternally { get; set; }
        Func<IEnumerable<ChatUserInfo>>? GetAllChatUserExternally { get; set; }
        Action<string>? DialNumber { get; set; }
        Func<string, ExternalPresenceStates>? GetExternalPresence { get; set; }
        Func<string, string>? GetStatusMessage { get; set; }
        ChatUserInfo GetChatUserInfo(string id);
    }
}
