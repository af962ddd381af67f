/*
 * Answers presence questions and sets the user's own status for the protocol-neutral layer. Each
 * query takes a loosely typed argument, accepts only the XMPP type behind it and throws
 * InvalidOperationException otherwise. SetStatus translates the generic availability into the XMPP
 * one before sending it through the lazily resolved client.
 */
namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp;

using Events.EventArgs;

using Models;

using Sharp.Xmpp.Client;
using Sharp.Xmpp.Extensions;
using Sharp.Xmpp.Im;

public class XmppPresenceManager : IPresenceManager
{
  private readonly Lazy<XmppClient> _client;

  public XmppPresenceManager(Lazy<XmppClient> client)
  {
    _client = client;
  }

  private XmppClient Client => _client.Value;

  public bool IsSpecificOnThePhone(ActivityChangedByProtocolEventArgs e)
  {
    if (e.ProtocolSpecificArgs is ActivityChangedEventArgs xmppEvent)
    {
      return xmppEvent.Specific == SpecificActivity.OnThePhone;
    }

    throw new InvalidOperationException("Cannot convert ProtocolSpecificArgs to ActivityChangedEventArgs");
  }

  public bool IsSubscriptionStateBothOrTo(object item)
  {
    ArgumentNullException.ThrowIfNull(item, nameof(item));

    if (item is RosterItem ritem)
    {
      // Only To and Both give true, the states in which the contact's presence is delivered to the
      // user; every other state gives false.
      return ritem.SubscriptionState == SubscriptionState.Both ||
             ritem.SubscriptionState == SubscriptionState.To;
    }

    throw new InvalidOperationException("item cannot be cast to RosterItem");
  }

  public void SetStatus(Abstractions.Models.Available available, string? message)
  {
    Availability av;
    switch (available)
    {
      case Abstractions.Models.Available.Available:
        av = Availability.Available;
        break;
      case Abstractions.Models.Available.Free2Chat:
        av = Availability.Chat;
        break;
      case Abstractions.Models.Available.Away:
        av = Availability.Away;
        break;
      case Abstractions.Models.Available.DoNotDisturb:
        av = Availability.Dnd;
        break;
      case Abstractions.Models.Available.ExtendedAway:
        av = Availability.Xa;
        break;
      // Any generic value not listed above is sent as Unavailable.
      default:
        av = Availability.Unavailable;
        break;
    }

    Client.SetStatus(av, message);
  }
}
