using Sharp.Xmpp.Im;
using System;
using System.Xml;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.IXNERO.ChatBase.Data.Mappers;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data.Entities;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;

/// <summary> Provides mapping methods and extension methods between Sharp XMPP and Velrovo chat messages. </summary>
public class XmppMessageMapper : IMessageMapper
{
    private readonly IDataCrypt _crypt;

    /// <summary> Initializes a new instance of the <see cref="XmppMessageMapper"/> class. </summary>
    /// <param name="crypt"> The encryption provider to use </param>
    /// <exception cref="ArgumentNullException"> raised if crypt is null </exception>
    public XmppMessageMapper(IDataCrypt crypt)
    {
        // The exception's parameter name is filled with this message text.
        _crypt = crypt ?? throw new ArgumentNullException("crypt cannot be null");
    }

    /// <summary> Maps a Sharp XMPP message to a <see cref="XmppMessage"/> object. </summary>
    /// <param name="message">The Sharp XMPP message.</param>
    /// <returns>The <see cref="XmppMessage"/> object.</returns>
    public static XmppMessage MapToXmppMessage(Message message)
    {
        return new XmppMessage(message);
    }

    /// <summary> Maps an entity to a chat message. </summary>
    /// <param name="entity">The entity to map.</param>
    /// <returns>A chat message object.</returns>
    /// <exception cref="InvalidOperationException">Thrown if the entity is not of type $ChatMessageDataHolder.</exception>
    public ChatMessage MapToChatMessage(IChatMessageDataHolder entity)
    {
        // Only stored rows created by this protocol can be rebuilt; any other holder type throws.
        if (entity is ChatMessageDataHolder xmppMsg)
        {
            var xdoc = new XmlDocument();
            // The stored column holds the encrypted XML of the whole message; decryption failure
            // or malformed XML throws here before any message is built.
            xdoc.LoadXml(_crypt.Decrypt(xmppMsg.Message));

            return new()
            {
                TimeStamp = xmppMsg.Timestamp,
                Message = new XmppMessage(new Message(xdoc.DocumentElement!)),
                FileName = xmppMsg.FileName,
                DisplayFileName = xmppMsg.DisplayFileName
            };
        }
        throw new InvalidOperationException("entity is not of type $ChatMessageDataHolder");
    }
}
