// Replacement for Sharp.Xmpp's Xml helper (the library is not served by NuGet).
using System.Xml;

namespace Sharp.Xmpp
{
    public static class Xml
    {
        /// <summary>Creates a detached element with the given name and namespace.</summary>
        public static XmlElement Element(string name, string @namespace = null) =>
            new XmlDocument().CreateElement(name, @namespace);

        /// <summary>Appends a copy of child to e and returns e.</summary>
        public static XmlElement Child(this XmlElement e, XmlElement child)
        {
            e.AppendChild(e.OwnerDocument.ImportNode(child, true));
            return e;
        }
    }
}
