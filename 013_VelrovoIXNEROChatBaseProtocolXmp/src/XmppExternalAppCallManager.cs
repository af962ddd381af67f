/*
 * Passes session and meeting invitations and their answers on to the XMPP client, casting each
 * string id to a Jid. The client comes from a Lazy supplied by the protocol, so it is resolved on
 * first use rather than at construction.
 */
namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp;

using Sharp.Xmpp.Client;

public class XmppExternalAppCallManager : IExternalAppCallManager
{
  private readonly Lazy<XmppClient> _client;

  public XmppExternalAppCallManager(Lazy<XmppClient> client)
  {
    _client = client;
  }

  public XmppClient? Client => _client.Value;

  public void AnswerAldeBexInvitation(string id, int sessionId, bool accept = true)
  {
    Client?.AnswerAldeBexInvitation((Sharp.Xmpp.Jid)id, sessionId, accept);
  }

  public void InviteToAldeBexSession(string id, int sessionId)
  {
    Client.InviteToAldeBexSession((Sharp.Xmpp.Jid)id, sessionId);
  }

  public void InviteToZoomInstantMeeting(string id, string url)
  {
    Client?.InviteToZoomInstantMeeting((Sharp.Xmpp.Jid)id, url);
  }

  public void AnswerZoomInvitation(string id, string url, bool accept = true)
  {
    Client.AnswerZoomInvitation((Sharp.Xmpp.Jid)id, url, accept);
  }
}
