using Sharp.Xmpp;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Extensions;

/// <summary> Provides extension methods for jabber id nodes. </summary>
public static class JidNodeExtensions
{
    /// <summary> Gets a well formed jabber id </summary>
    /// <param name="jid"> The jabber id</param>
    /// <returns> a well formed jabber id string</returns>
    public static string GetJid(this Jid jid)
    {
        // Lowercases both parts and drops the resource; a jid without node yields "@domain".
        return jid.Node?.ToLower() + '@' + jid.Domain.ToLower();
    }
}
