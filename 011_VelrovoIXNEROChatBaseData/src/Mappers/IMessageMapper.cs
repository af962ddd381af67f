/*
 * Converts a stored IChatMessageDataHolder record into a ChatMessage model object.
 */
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;

namespace Velrovo.IXNERO.ChatBase.Data.Mappers;

public interface IMessageMapper
{
    ChatMessage MapToChatMessage(IChatMessageDataHolder entity);
}
