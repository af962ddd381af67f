using System.Diagnostics;
using System.Net.Sockets;

namespace Backend.Tests.Sip;

/// <summary>
/// Debian's sipp as the SIP server and peer on 127.0.0.1:5060 over TCP (the registrar port the code
/// uses for TCP accounts), running a scenario from a temp folder with a message trace. A REGISTER
/// gets a digest challenge; the given user with password "secret" is accepted, anyone else refused with 403.
/// </summary>
sealed class Sipp : IDisposable
{
    readonly Process process;
    readonly string folder = Directory.CreateTempSubdirectory("sipp").FullName;

    /// <param name="onInvite">Steps for a call from the client, starting with the INVITE's receive.</param>
    /// <param name="afterRegister">Steps after a successful registration (e.g. calling the client).</param>
    public Sipp(string user, string onInvite = "", string afterRegister = "")
    {
        string first = onInvite == "" ? "<recv request=\"REGISTER\"/><nop next=\"reg\"/>" : "<recv request=\"REGISTER\" optional=\"true\" next=\"reg\"/>";
        string scenario = $"""
            <?xml version="1.0" encoding="UTF-8"?>
            <scenario name="s">
            {first}
            {onInvite}
            <nop next="end"/>
            <label id="reg"/>
            {Send("SIP/2.0 401 Unauthorized", Tagged, "WWW-Authenticate: Digest realm=\"127.0.0.1\", nonce=\"[pid]n[call_number]\"")}
            <recv request="REGISTER"><action><verifyauth assign_to="authok" username="{user}" password="secret"/></action></recv>
            <nop test="authok" next="regok"/>
            {Send("SIP/2.0 403 Forbidden", Tagged)}
            <nop next="end"/>
            <label id="regok"/>
            {Send("SIP/2.0 200 OK", Tagged, "[last_Contact:];expires=300")}
            {afterRegister}
            <label id="end"/>
            </scenario>
            """;
        File.WriteAllText(Path.Combine(folder, "s.xml"), scenario);
        process = Process.Start(new ProcessStartInfo("sipp", "-sf s.xml -i 127.0.0.1 -p 5060 -t t1 -nd -aa -nostdin -trace_msg -trace_err")
        {
            WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        })!;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        for (var until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(50))
        {
            try { using var c = new TcpClient("127.0.0.1", 5060); break; }
            catch (SocketException) when (DateTime.Now < until) { }
        }
    }

    /// <summary>Everything sipp sent and received so far.</summary>
    public string Trace => string.Concat(Directory.GetFiles(folder, "*_messages.log").Select(File.ReadAllText));

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
        Directory.Delete(folder, true);
    }

    public const string Tagged = "[last_Via:]\n[last_From:]\n[last_To:];tag=[pid]SIPpTag01[call_number]\n[last_Call-ID:]\n[last_CSeq:]";

    public const string Plain = "[last_Via:]\n[last_From:]\n[last_To:]\n[last_Call-ID:]\n[last_CSeq:]";

    public const string Contact = "Contact: <sip:[local_ip]:[local_port];transport=[transport]>";

    public const string Sdp = "Content-Type: application/sdp\n\nv=0\no=user1 53655765 2353687637 IN IP4 [local_ip]\ns=-\nc=IN IP4 [media_ip]\nt=0 0\nm=audio [media_port] RTP/AVP 0 101\na=rtpmap:0 PCMU/8000\na=rtpmap:101 telephone-event/8000";

    /// <summary>A send step; the last part may carry a body after an empty line.</summary>
    public static string Send(string startLine, params string[] parts)
    {
        string text = string.Join("\n", new[] { startLine }.Concat(parts));
        if (!text.Contains("\n\n")) text += "\nContent-Length: [len]\n\n";
        else text = text.Replace("\n\n", "\nContent-Length: [len]\n\n") + "\n";
        return $"<send><![CDATA[\n{text}\n]]></send>";
    }

    /// <summary>Makes a step jump to the label when done.</summary>
    public static string Then(string step, string label) => step.Replace("<send>", $"<send next=\"{label}\">");

    /// <summary>Answers an INVITE (or re-INVITE) with 200 and SDP and takes the ACK, then goes on at next.</summary>
    public static string Answer(string to, string next = null) =>
        Send("SIP/2.0 200 OK", "[last_Via:]\n[last_From:]\n" + to + "\n[last_Call-ID:]\n[last_CSeq:]", Contact, Sdp) + (next == null ? "<recv request=\"ACK\"/>" : $"<recv request=\"ACK\" next=\"{next}\"/>");
}
