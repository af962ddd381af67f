// Replacement for Sharp.Xmpp.Im (the library is not served by NuGet): messages, presence status
// and roster as the chat protocol part uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Sharp.Xmpp.Im
{
    /// <summary>A message stanza; Data is its XML element, kept as sent or received.</summary>
    public class Message
    {
        public Message(XmlElement element)
        {
            Data = element ?? throw new ArgumentNullException(nameof(element));
            // Offline or delayed delivery carries the original send time (XEP-0203).
            var stamp = element["delay", "urn:xmpp:delay"]?.GetAttribute("stamp");
            Timestamp = string.IsNullOrEmpty(stamp) ? DateTime.Now : ParseStamp(stamp);
        }

        public Message(Jid to, string body = null, string subject = null)
        {
            Data = new XmlDocument().CreateElement("message");
            To = to;
            Id = Guid.NewGuid().ToString("N");
            Data.SetAttribute("type", "chat");
            Body = body;
            Subject = subject;
            Timestamp = DateTime.Now;
        }

        public XmlElement Data { get; }

        public DateTime Timestamp { get; internal set; }

        public string Id { get => Attr("id"); set => SetAttr("id", value); }

        public Jid From { get => Attr("from"); set => SetAttr("from", value?.ToString()); }

        public Jid To { get => Attr("to"); set => SetAttr("to", value?.ToString()); }

        public string Body { get => Data["body"]?.InnerText; set => SetChild("body", value); }

        public string Subject { get => Data["subject"]?.InnerText; set => SetChild("subject", value); }

        internal static DateTime ParseStamp(string stamp) =>
            DateTime.Parse(stamp, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        private string Attr(string name) => Data.HasAttribute(name) ? Data.GetAttribute(name) : null;

        private void SetAttr(string name, string value)
        {
            if (value == null) Data.RemoveAttribute(name);
            else Data.SetAttribute(name, value);
        }

        private void SetChild(string name, string value)
        {
            var node = Data[name];
            if (value == null)
            {
                if (node != null) Data.RemoveChild(node);
                return;
            }

            if (node == null)
            {
                node = Data.OwnerDocument.CreateElement(name, Data.NamespaceURI);
                Data.AppendChild(node);
            }

            node.InnerText = value;
        }
    }

    public enum Availability
    {
        Unavailable,
        Available,
        Away,
        Chat,
        Dnd,
        Xa
    }

    public class Status
    {
        public Status(Availability availability, string message = null, sbyte priority = 0)
        {
            Availability = availability;
            Message = message;
            Priority = priority;
        }

        public Availability Availability { get; }
        public string Message { get; }
        public sbyte Priority { get; }
    }

    public enum SubscriptionState
    {
        None,
        To,
        From,
        Both
    }

    public class RosterItem(Jid jid, string name, SubscriptionState subscriptionState, bool pending)
    {
        public Jid Jid { get; } = jid;
        public string Name { get; } = name;
        public SubscriptionState SubscriptionState { get; } = subscriptionState;

        /// <summary>Whether a subscription request to this contact is pending (ask='subscribe').</summary>
        public bool Pending { get; } = pending;
    }

    public class Roster(IEnumerable<RosterItem> items) : IEnumerable<RosterItem>
    {
        private readonly List<RosterItem> _items = new(items);

        public IEnumerator<RosterItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Answers a subscription request: true approves it.</summary>
    public delegate bool SubscriptionRequest(Jid from);

    public class StatusEventArgs(Jid jid, Status status) : EventArgs
    {
        public Jid Jid { get; } = jid;
        public Status Status { get; } = status;
    }

    public class RosterUpdatedEventArgs(RosterItem item, bool removed) : EventArgs
    {
        public RosterItem Item { get; } = item;
        public bool Removed { get; } = removed;
    }

    public class UnsubscribedEventArgs(Jid jid) : EventArgs
    {
        public Jid Jid { get; } = jid;
    }

    public class MessageEventArgs(Jid jid, Message message, bool isForwarded = false) : EventArgs
    {
        public Jid Jid { get; } = jid;
        public Message Message { get; } = message;

        /// <summary>True for a carbon copy (XEP-0280) of a message sent or received by another resource.</summary>
        public bool IsForwarded { get; } = isForwarded;
    }
}
