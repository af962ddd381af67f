// Stand-in for the remote side of the Citrix virtual channel. Start: CitrixPeer <port>; the client
// finds it through CITRIX_VC_PORT=<port>. Console lines: "incoming <accountId> <number> [name]",
// "answer <callId>", "hangup <callId> [sipStatus]", "quit".
using CitrixPeer;

int port = args.Length > 0 ? int.Parse(args[0]) : 0;
using var engine = new RemoteEngine(port);
Console.WriteLine($"CitrixPeer listening on 127.0.0.1:{engine.Port}");
string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    var p = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (p.FirstOrDefault())
        {
            case "incoming": Console.WriteLine($"call {engine.AnnounceIncomingCall(int.Parse(p[1]), p[2], p.Length > 3 ? p[3] : "", "")}"); break;
            case "answer": engine.RemoteAnswer(int.Parse(p[1])); break;
            case "hangup": engine.RemoteHangup(int.Parse(p[1]), p.Length > 2 ? int.Parse(p[2]) : 0); break;
            default: Console.WriteLine("unknown command"); break;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine("error: " + ex.Message);
    }
}
