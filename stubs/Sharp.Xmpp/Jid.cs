// Replacement for Sharp.Xmpp's Jid (the library is not served by NuGet): an XMPP address
// node@domain/resource, compared case-insensitively in node and domain.
using System;

namespace Sharp.Xmpp
{
    public sealed class Jid : IEquatable<Jid>
    {
        public Jid(string jid)
        {
            ArgumentNullException.ThrowIfNull(jid);
            var slash = jid.IndexOf('/');
            var bare = slash < 0 ? jid : jid.Substring(0, slash);
            Resource = slash < 0 ? null : jid.Substring(slash + 1);
            var at = bare.IndexOf('@');
            Node = at < 0 ? null : bare.Substring(0, at);
            Domain = at < 0 ? bare : bare.Substring(at + 1);
        }

        public Jid(string domain, string node, string resource = null)
        {
            Domain = domain;
            Node = node;
            Resource = resource;
        }

        public string Node { get; }
        public string Domain { get; }
        public string Resource { get; }

        public Jid GetBareJid() => new Jid(Domain, Node);

        public override string ToString() =>
            (string.IsNullOrEmpty(Node) ? "" : Node + "@") + Domain + (string.IsNullOrEmpty(Resource) ? "" : "/" + Resource);

        public static implicit operator Jid(string jid) => jid == null ? null : new Jid(jid);

        public bool Equals(Jid other) =>
            other is not null
            && string.Equals(Node ?? "", other.Node ?? "", StringComparison.OrdinalIgnoreCase)
            && string.Equals(Domain, other.Domain, StringComparison.OrdinalIgnoreCase)
            && string.Equals(Resource ?? "", other.Resource ?? "", StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as Jid);

        public override int GetHashCode() => ToString().ToLowerInvariant().GetHashCode();

        public static bool operator ==(Jid a, Jid b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(Jid a, Jid b) => !(a == b);
    }
}
