/*
 * Describes a message record: the owning chat's ID and its text.
 */
using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;

public interface IChatMessageDataHolder : IDataHolder
{
    string ChatId { get; set; }
    string Message { get; set; }
}
