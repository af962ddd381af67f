/*
 * Describes a chat-participant record that links a chat ID to a partner and a participation flag.
 */
using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;

public interface IChatPartnerDataHolder : IDataHolder
{
    public string Uid { get; set; }
    public string ChatId { get; set; }
    public int PartnerId { get; set; }
    public bool Participating { get; set; }
}
