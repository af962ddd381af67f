using Sharp.Xmpp.Im;
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Extensions;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;

/// <summary> Represents an Xmpp message. </summary>
public class XmppMessage : IMessage
{
    /// <summary> Initializes a new instance of the <see cref="XmppMessage"/> class. </summary>
    /// <param name="msg">Sharp Message</param>
    public XmppMessage(Message msg)
    {
        Msg = msg;
    }

    /// <summary> Initializes a new instance of the <see cref="XmppMessage"/> class. </summary>
    /// <param name="to">To jabber id</param>
    /// <param name="body">The body</param>
    /// <param name="subject">The subject</param>
    public XmppMessage(string to, string body, string subject) : this(
        new Message(to, body, subject)
    )
    {}

    /// <summary> Gets the underlying object </summary>
    internal Message Msg { get; }

    /// <summary> Gets or sets the message ID </summary>
    public string Id { get => Msg.Id; set => Msg.Id = value; }

    /// <summary> Gets or sets the body of the message </summary>
    public string Body { get => Msg.Body; set => Msg.Body = value; }

    /// <summary> Gets or sets the sender of the message </summary>
    public string From
    {
        get
        {
            // Strips the resource part so callers see a bare jid; "user@host/phone" becomes
            // "user@host", and a value without '/' is returned unchanged.
            var s = Msg.From!.ToString();
            var pos = s.IndexOf('/');
            if (s.Contains('/')) s = s.Substring(0, pos);
            return s;
        }
        // The setter takes the full string, so a resource set here is kept in the message and only
        // hidden by the getter.
        set => Msg.From = value;
    }

    /// <summary> Gets or sets the receiver of the message </summary>
    public string To
    {
        get
        {
            // Same resource stripping as From; throws if the message has no receiver.
            var s = Msg.To!.ToString();
            var pos = s.IndexOf('/');
            if (s.Contains('/')) s = s.Substring(0, pos);
            return s;
        }
        set => Msg.To = value;
    }

    /// <summary> Gets or sets the subject of the message </summary>
    public string Subject
    {
        get => Msg.Subject;
        set => Msg.Subject = value;
    }

    /// <summary> Gets a value indicating whether the message is read-only </summary>
    public bool IsReadOnly => IsGroupChat && GetGroupMembers() != null && !GetGroupMembers().Contains(From);

    /// <summary> Gets a value indicating whether the message belongs to a group chat </summary>
    public bool IsGroupChat => GetGroupChatId() != null;

    /// <summary> Gets the timestamp of the message </summary>
    public DateTimeOffset Timestamp => Msg.Timestamp;

    /// <summary> Gets the group chat ID of the message </summary>
    public string GetGroupChatId()
    {
        return Msg.GetGroupChatId();
    }

    /// <summary> Gets the group members from the message, if available. Also includes yourself </summary>
    public IEnumerable<string> GetGroupMembers()
    {
        return Msg.GetGroupMembers();
    }

    /// <summary> Get the name of the chat </summary>
    public string GetChatName()
    {
        return Msg.GetChatName();
    }

    /// <summary> Gets the chat ID of the message based on the local session ID </summary>
    /// <param name="sessionId">Local session ID</param>
    public string GetChatId(string sessionId)
    {
        var from = Msg.From!.GetBareJid().ToString();
        var to = Msg.To!.GetBareJid().ToString();
        // A group chat id always wins; otherwise the chat is keyed by the other party, so a
        // message sent by the session owner maps to its receiver and an incoming one to its
        // sender.
        return Msg.GetGroupChatId() ?? (from == sessionId ? to : from);
    }

    /// <summary> Sets the group members in the message </summary>
    /// <param name="members">Group members</param>
    public void SetGroupMembers(IEnumerable<string> members)
    {
        Msg.SetGroupMembers(members);
    }

    /// <summary> If the Message is a control message </summary>
    public bool IsControlMessage()
    {
        // Control messages are recognised only by this exact fixed body text; any other body,
        // including null, is a normal message.
        return Body == Constants.CONTROL_MESSAGE;
    }

    /// <summary> Sets the chat ID in the message </summary>
    /// <param name="chatId">Chat id</param>
    public void SetChatId(string chatId)
    {
        // Each call appends another chat_id element; the getter reads the first one, so repeated
        // calls do not change the stored id.
        Msg.SetChatId(chatId);
    }

    /// <summary> Sets the name of the chat </summary>
    public void SetChatName(string name)
    {
        Msg.SetChatName(name);
    }
}
