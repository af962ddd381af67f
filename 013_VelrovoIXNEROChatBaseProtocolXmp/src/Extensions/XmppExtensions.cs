using Sharp.Xmpp;
using Sharp.Xmpp.Core;
using Sharp.Xmpp.Im;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Extensions;

/// <summary> Provide extension methods for messages. </summary>
public static class XmppExtensions
{
    private const string NAME = "velrovo";

    private const string GROUPCHAT_NAMESPACE = "http://www.chatvendor.example/xmpp#groupchat";

    /// <summary> Gets the chat id from the message. </summary>
    /// <param name="msg">The message.</param>
    /// <returns>The group chat id, or null if the message is not a group chat message.</returns>
    public static string? GetGroupChatId(this Message msg)
    {
        // Group chat data lives in one custom child element; an element of the same name in
        // another namespace is ignored.
        var node = msg.Data[NAME];
        if (node == null || node.NamespaceURI != GROUPCHAT_NAMESPACE) return null;
        return node["chat_id"]?.InnerText;
    }

    /// <summary> Gets the group members from the message. </summary>
    /// <param name="msg">The message.</param>
    /// <returns>An enumerable of group members, or an empty array if the message is not a group chat message.</returns>
    public static IEnumerable<string> GetGroupMembers(this Message msg)
    {
        var node = msg.Data[NAME];
        if (node == null || node.NamespaceURI != GROUPCHAT_NAMESPACE) return Array.Empty<string>();
        // Members are stored space separated, so a member id containing whitespace would be split
        // into several entries.
        if (!string.IsNullOrEmpty(node["group_members"]?.InnerText)) return node["group_members"]!.InnerText.Split();
        return Array.Empty<string>();
    }

    /// <summary> Gets the name of the chat from the message. </summary>
    /// <param name="msg">The message.</param>
    /// <returns>The name of the chat, or null if the message is not a group chat message.</returns>
    public static string? GetChatName(this Message msg)
    {
        var node = msg.Data[NAME];
        if (node == null || node.NamespaceURI != GROUPCHAT_NAMESPACE) return null;
        // Returns the escaped text as stored, because the setter escapes the name before writing
        // it.
        return node["chat_name"]?.InnerText;
    }

    /// <summary> Gets the velrovo XML element from the message, create it if it doesn't exist. </summary>
    /// <param name="msg">The message.</param>
    /// <returns>The velrovo XML element.</returns>
    private static XmlElement GetOrCreateVelrovoNode(this Message msg)
    {
        var cur = msg.Data[NAME];
        if (cur != null) return cur;

        // Creating the element with the group chat namespace is what makes the getters accept it
        // later.
        var node = Xml.Element(NAME, GROUPCHAT_NAMESPACE);
        Xml.Child(msg.Data, node);
        // Reads the element back from the message data so the caller gets the instance that is
        // attached there.
        return msg.Data[NAME]!;
    }

    /// <summary> Sets the group members in the message. </summary>
    /// <param name="msg">The message.</param>
    /// <param name="members">The group members.</param>
    public static void SetGroupMembers(this Message msg, IEnumerable<string> members)
    {
        var group = msg.GetOrCreateVelrovoNode();
        var node = Xml.Element("group_members");
        node.InnerText = string.Join(" ", members);
        // Appends without removing earlier elements, so only the first group_members element is
        // read back.
        Xml.Child(group, node);
    }

    /// <summary> Sets the chat name in the message. </summary>
    /// <param name="msg"> The message </param>
    /// <param name="chatName"> The chat name </param>
    public static void SetChatName(this Message msg, string chatName)
    {
        var group = msg.GetOrCreateVelrovoNode();
        var node = Xml.Element("chat_name");
        // The name is escaped before storage, so special characters come back in escaped form and
        // are not unescaped when read.
        node.InnerText = SecurityElement.Escape(chatName);
        Xml.Child(group, node);
    }

    /// <summary> Sets the chat id in th message </summary>
    /// <param name="msg"> The message </param>
    /// <param name="chatId"> The chat id </param>
    public static void SetChatId(this Message msg, string chatId)
    {
        var group = msg.GetOrCreateVelrovoNode();
        var node = Xml.Element("chat_id");
        node.InnerText = chatId;
        Xml.Child(group, node);
    }
}
