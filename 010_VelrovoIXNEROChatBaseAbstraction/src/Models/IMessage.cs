using System;
using System.Collections.Generic;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Models
{
    /// <summary>
    /// A chat message of any protocol, with the group chat data it may carry.
    /// </summary>
    public interface IMessage
    {
        string Id { get; set; }
        string Body { get; set; }
        string From { get; set; }
        string To { get; set; }
        string Subject { get; set; }
        bool IsReadOnly { get; }
        bool IsGroupChat { get; }
        DateTimeOffset Timestamp { get; }
        string GetGroupChatId();
        IEnumerable<string> GetGroupMembers();
        string GetChatName();
        string GetChatId(string sessionId);
        void SetGroupMembers(IEnumerable<string> members);
        bool IsControlMessage();
        void SetChatId(string chatId);
        void SetChatName(string name);
    }
}
