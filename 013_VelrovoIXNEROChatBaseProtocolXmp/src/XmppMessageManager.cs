/*
 * Sends single messages and reads the server-side message archive through a lazily resolved XMPP
 * client, mapping each archived Message to the program's XmppMessage model. Archive reads page
 * through results PAGE_SIZE at a time, and control messages are recognised by exact equality with
 * a shared constant.
 */
namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp;

using Models;

using Sharp.Xmpp;
using Sharp.Xmpp.Client;
using Sharp.Xmpp.Extensions;
using Sharp.Xmpp.Im;

public class XmppMessageManager : IMessageManager
{
  public const int PAGE_SIZE = 100;

  private readonly Lazy<XmppClient> _client;

  public XmppMessageManager(Lazy<XmppClient> client)
  {
    _client = client;
  }

  private XmppClient Client => _client.Value;
    
  public bool IsControlMessage(string message)
  {
    return message == GetControlMessage();
  }

  public string GetControlMessage()
  {
    return Constants.CONTROL_MESSAGE;
  }

  public virtual void SendMessage(Abstractions.Models.IMessage message)
  {
    if (message is not XmppMessage msg)
    {
      throw new InvalidOperationException("message cannot be cast to XmppMessage");
    }

    if (msg.Msg == null)
    {
      throw new InvalidOperationException("Msg cannot be null");
    }


    Client?.SendMessage(msg.Msg);
  }

  public async Task<IEnumerable<Abstractions.Models.IMessage>> GetAllMessages(DateTimeOffset from, DateTimeOffset to)
  {
    var gotResults = true;
    var request = new XmppPageRequest(PAGE_SIZE);
    var archive = new List<Message>();
    // Fetching continues only while a page comes back full: a PageCount of 100 requests the next
    // page, while 37, zero or a null result ends the loop.
    while (gotResults)
    {
      var res = await Client?.GetArchivedMessages(request, null, from, to)!;
      if (res?.PageCount > 0)
      {
        archive.AddRange(res);
        gotResults = res.PageCount >= PAGE_SIZE;
        if (gotResults)
        {
          request = res.NextPageRequest();
        }
      }
      else
      {
        gotResults = false;
      }
    }

    return archive.Select(Mappers.XmppMessageMapper.MapToXmppMessage);
  }


  public Abstractions.Models.IMessage? GenerateBlankMessageModel()
  {
    // The blank model uses a single space for both text fields.
    return new XmppMessage(" ", " ", null);
  }

  public Abstractions.Models.IMessage? GetFirstMessageByDate(DateTimeOffset date)
  {
    // A page size of one returns just the first archived message from date onward, or null when
    // the archive has none.
    XmppPageRequest request = new XmppPageRequest(1);
    var msg = Client.GetArchivedMessages(request, null, date, null).Result.FirstOrDefault();

    if (msg == null)
    {
      return null;
    }

    return Mappers.XmppMessageMapper.MapToXmppMessage(msg);
  }
}
