// Replacement for the SIP stack behind pjsua2: parsing and building SIP messages (RFC 3261 text form).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace pjsua2
{
    internal sealed class SipMessage
    {
        private static readonly Dictionary<string, string> Compact = new(StringComparer.OrdinalIgnoreCase)
        {
            ["f"] = "From", ["t"] = "To", ["i"] = "Call-ID", ["v"] = "Via", ["m"] = "Contact", ["l"] = "Content-Length", ["c"] = "Content-Type", ["k"] = "Supported", ["r"] = "Refer-To",
        };

        // The stack hands message text to the application byte for byte, as the native binding does.
        internal static readonly Encoding Wire = Encoding.Latin1;

        public string StartLine = "";
        public readonly List<KeyValuePair<string, string>> Headers = new();
        public string Body = "";

        public bool IsRequest => !StartLine.StartsWith("SIP/", StringComparison.Ordinal);
        public string Method => IsRequest ? StartLine.Split(' ')[0] : CSeqMethod;
        public string RequestUri => StartLine.Split(' ')[1];
        public int Status => IsRequest ? 0 : int.Parse(StartLine.Split(' ')[1]);
        public string Reason => IsRequest ? "" : string.Join(" ", StartLine.Split(' ').Skip(2));
        public string CSeqMethod => (this["CSeq"] ?? "0 X").Trim().Split(' ').Last();
        public int CSeqNumber => int.Parse((this["CSeq"] ?? "0").Trim().Split(' ')[0]);
        public string CallId => this["Call-ID"] ?? "";

        public string this[string name]
        {
            get => Headers.Where(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).FirstOrDefault();
            set { Remove(name); if (value != null) Add(name, value); }
        }

        public IEnumerable<string> All(string name) => Headers.Where(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value);

        public SipMessage Add(string name, string value) { Headers.Add(new(name, value)); return this; }

        public void Remove(string name) => Headers.RemoveAll(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase));

        public override string ToString()
        {
            var sb = new StringBuilder(StartLine).Append("\r\n");
            foreach (var h in Headers.Where(h => !h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)))
                sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            sb.Append("Content-Length: ").Append(Wire.GetByteCount(Body)).Append("\r\n\r\n").Append(Body);
            return sb.ToString();
        }

        public static SipMessage Parse(string text)
        {
            var m = new SipMessage();
            int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string head = end < 0 ? text : text.Substring(0, end);
            m.Body = end < 0 ? "" : text.Substring(end + 4);
            var lines = head.Split("\r\n");
            m.StartLine = lines[0].Trim();
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t') && m.Headers.Count > 0)
                {
                    var last = m.Headers[^1];
                    m.Headers[^1] = new(last.Key, last.Value + " " + line.Trim());
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon <= 0) continue;
                string name = line.Substring(0, colon).Trim();
                m.Headers.Add(new(Compact.TryGetValue(name, out var full) ? full : name, line.Substring(colon + 1).Trim()));
            }
            return m;
        }

        /// <summary>Value of a ";name=value" parameter of a header value (outside &lt;&gt;).</summary>
        public static string Param(string headerValue, string name)
        {
            if (headerValue == null) return null;
            int gt = headerValue.LastIndexOf('>');
            foreach (var p in headerValue.Substring(gt + 1).Split(';').Skip(1))
            {
                var kv = p.Split('=', 2);
                if (kv[0].Trim().Equals(name, StringComparison.OrdinalIgnoreCase)) return kv.Length > 1 ? kv[1].Trim() : "";
            }
            return null;
        }

        /// <summary>The URI of a name-addr ("Name" &lt;sip:a@b&gt;;tag=x) or addr-spec.</summary>
        public static string Uri(string nameAddr)
        {
            if (nameAddr == null) return "";
            int lt = nameAddr.IndexOf('<');
            if (lt >= 0) return nameAddr.Substring(lt + 1, nameAddr.IndexOf('>', lt) - lt - 1);
            return nameAddr.Split(';')[0].Trim();
        }

        /// <summary>A name-addr without its header parameters (e.g. the tag).</summary>
        public static string WithoutParams(string nameAddr)
        {
            int gt = nameAddr.LastIndexOf('>');
            return gt >= 0 ? nameAddr.Substring(0, gt + 1) : nameAddr.Split(';')[0];
        }

        public static string User(string uri)
        {
            string s = uri.Substring(uri.IndexOf(':') + 1);
            int at = s.IndexOf('@');
            return at >= 0 ? s.Substring(0, at) : "";
        }

        /// <summary>Host, port and transport a SIP URI points at (port 5060, or 5061 for TLS, when absent).</summary>
        public static (string Host, int Port, string Transport) Target(string uri)
        {
            string s = uri.Substring(uri.IndexOf(':') + 1);
            string transport = "UDP";
            var parts = s.Split(';');
            foreach (var p in parts.Skip(1))
                if (p.StartsWith("transport=", StringComparison.OrdinalIgnoreCase)) transport = p.Substring(10).ToUpperInvariant();
            string hostPort = parts[0];
            hostPort = hostPort.Substring(hostPort.IndexOf('@') + 1);
            int colon = hostPort.LastIndexOf(':');
            int port = transport == "TLS" ? 5061 : 5060;
            if (colon > 0 && int.TryParse(hostPort.Substring(colon + 1), out var p2)) { port = p2; hostPort = hostPort.Substring(0, colon); }
            return (hostPort, port, transport);
        }

        public static string NewTag() => Guid.NewGuid().ToString("N").Substring(0, 10);

        public static string NewBranch() => "z9hG4bK" + Guid.NewGuid().ToString("N").Substring(0, 16);
    }
}
