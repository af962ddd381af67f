/*
 * Maps one row of CHAT_MESSAGE. Each message belongs to a chat through CHATID, a foreign key to
 * CHAT.CHATID. Its own integer key uses ReturnInsertedId rather than CHAT's NotASequence, so it is
 * not supplied by the caller.
 */
using System.Data;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data.Entities
{
    [DataMappedClass("CHAT_MESSAGE")]
    public class ChatMessageDataHolder : IChatMessageDataHolder
    {
        [DataMap(DbType.Int32, FieldName = "CHAT_MESSAGEID"), DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int ChatMessageId { get; set; }

        [DataMap(DbType.String, FieldName = "CHATID"), DataMapFK("CHAT", "CHATID")]
        public string ChatId { get; set; }

        [DataMap(DbType.DateTime, FieldName = "TIMESTAMP")]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Message and both file names start as empty strings, so they are never null on a new
        /// instance.
        /// </summary>
        [DataMap(DbType.String, FieldName = "MESSAGE")]
        public string Message { get; set; } = string.Empty;

        [DataMap(DbType.Int32, FieldName = "FILETRANSFERSTATE")]
        public int FileTransferState { get; set; }

        [DataMap(DbType.String, FieldName = "FILENAME")]
        public string FileName { get; set; } = string.Empty;

        [DataMap(DbType.String, FieldName = "DISPLAYFILENAME")]
        public string DisplayFileName { get; set; } = string.Empty;

        [DataMap(DbType.String, FieldName = "XMPPID")]
        public string XmppId { get; set; }

        /// <summary>
        /// The property name differs from its column, which is ARCHIVE.
        /// </summary>
        [DataMap(DbType.Boolean, FieldName = "ARCHIVE")]
        public bool IsMam { get; set; }

        /// <summary>
        /// Defaults to true until the caller clears it.
        /// </summary>
        [DataMap(DbType.Boolean, FieldName = "VALID")]
        public bool IsValid { get; set; } = true;
    }
}
