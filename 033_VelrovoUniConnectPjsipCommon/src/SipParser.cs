using System;

namespace Velrovo.UniConnect.Pjsip.Common;

/// <summary>
/// Reads the caller and the server's call id from the text of a SIP message.
/// </summary>
public class SipParser
{
    /// <summary>
    /// Header in which the server sends its own id of the call.
    /// </summary>
    public const string CROWN_CALL_ID_HEADER = "X-Crown-CallId";

    public string CrownCallId { get; } = "";
    public bool CrownCallIdOk { get; }
    public string NameFrom { get; } = "";
    public string NumberFrom { get; } = "";

    public SipParser(string sipMessage)
    {
        foreach (var rawLine in (sipMessage ?? "").Split('\n'))
        {
            var line = rawLine.TrimEnd('\r');
            if (line.Length == 0) break; // end of headers
            int colon = line.IndexOf(':');
            if (colon < 0) continue;
            string name = line.Substring(0, colon).Trim();
            string value = line.Substring(colon + 1).Trim();
            if (name.Equals(CROWN_CALL_ID_HEADER, StringComparison.OrdinalIgnoreCase) && value.Length > 0)
            {
                CrownCallId = value;
                CrownCallIdOk = true;
            }
            else if ((name.Equals("From", StringComparison.OrdinalIgnoreCase) || name == "f") && NumberFrom.Length == 0)
            {
                // "Name" <sip:number@host>;tag=... or sip:number@host;tag=...
                int lt = value.IndexOf('<');
                NameFrom = lt > 0 ? value.Substring(0, lt).Trim().Trim('"') : "";
                string uri = lt >= 0 ? value.Substring(lt + 1, Math.Max(0, value.IndexOf('>', lt) - lt - 1)) : value.Split(';')[0];
                int scheme = uri.IndexOf(':');
                string user = uri.Substring(scheme + 1);
                int at = user.IndexOf('@');
                NumberFrom = at >= 0 ? user.Substring(0, at) : user;
            }
        }
    }
}

/// <summary>
/// Holds a call statistics dump of the SIP stack as taken at one moment.
/// </summary>
public class DumpParser(string dump)
{
    public string Dump { get; } = dump ?? "";

    public override string ToString() => Dump;
}
