// Replacement for Sharp.Xmpp.Extensions (the library is not served by NuGet): chat states,
// user activity, archive paging, and the invitation and file transfer types the callers name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sharp.Xmpp.Extensions
{
    public enum ChatState
    {
        Active,
        Inactive,
        Gone,
        Composing,
        Paused
    }

    public class ChatStateChangedEventArgs(Jid jid, ChatState chatState) : EventArgs
    {
        public Jid Jid { get; } = jid;
        public ChatState ChatState { get; } = chatState;
    }

    public enum GeneralActivity
    {
        Undefined,
        Talking
    }

    public enum SpecificActivity
    {
        Other,
        OnThePhone
    }

    /// <summary>A contact's user activity (XEP-0108) as published through PEP.</summary>
    public class ActivityChangedEventArgs(Jid jid, GeneralActivity activity, SpecificActivity specific, string description = null) : EventArgs
    {
        public Jid Jid { get; } = jid;
        public GeneralActivity Activity { get; } = activity;
        public SpecificActivity Specific { get; } = specific;
        public string Description { get; } = description;
    }

    public enum InvitationState
    {
        Invited,
        Accepted,
        Declined
    }

    public class SessionInvitationEventArgs(Jid jid, int sessionId, InvitationState invitationState) : EventArgs
    {
        public Jid Jid { get; } = jid;
        public int SessionId { get; } = sessionId;
        public InvitationState InvitationState { get; } = invitationState;
    }

    public class ZoomInvitationEventArgs(Jid jid, string url, InvitationState invitationState) : EventArgs
    {
        public Jid Jid { get; } = jid;
        public string Url { get; } = url;
        public InvitationState InvitationState { get; } = invitationState;
    }

    public class FileTransfer
    {
    }

    /// <summary>Returns the local path to store an offered file in, or null to decline it.</summary>
    public delegate string FileTransferRequest(FileTransfer transfer);

    public class FileTransferProgressEventArgs : EventArgs
    {
    }

    public class FileTransferAbortedEventArgs : EventArgs
    {
    }

    /// <summary>A result set request (XEP-0059): at most Max items after the item After.</summary>
    public class XmppPageRequest(int max)
    {
        public int Max { get; } = max;
        public string After { get; set; }
    }

    /// <summary>One page of a result set; PageCount is the number of items on it.</summary>
    public class XmppPage<T>(IList<T> items, XmppPageRequest request, string last) : IEnumerable<T>
    {
        public int PageCount => items.Count;

        public XmppPageRequest NextPageRequest() => new XmppPageRequest(request.Max) { After = last };

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
