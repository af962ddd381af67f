/*
 * Maps one row of the CHAT table to properties, one DataMap column per property, including stored
 * window size and position and an unread counter. The CHAT_MESSAGE and CHAT_PARTNER holders point
 * at this row's CHATID through their foreign keys, so the key ties a chat to its messages and
 * partners.
 */
using System.Data;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data.Entities
{
    [DataMappedClass("CHAT")]
    public class ChatDataHolder : IChatDataHolder
    {
        /// <summary>
        /// NotASequence means nothing generates this key, so the caller must set a unique ChatId
        /// before the row is inserted.
        /// </summary>
        [DataMap(DbType.String, FieldName = "CHATID"), DataMapPK(SequenceType = SequenceType.NotASequence)]
        public string ChatId { get; set; }

        [DataMap(DbType.Boolean, FieldName = "GROUPCHAT")]
        public bool IsGroupChat { get; set; }

        [DataMap(DbType.DateTime, FieldName = "STARTED")]
        public DateTime Started { get; set; }

        [DataMap(DbType.DateTime, FieldName = "LASTENTRY")]
        public DateTime LastEntryTimestamp { get; set; }

        [DataMap(DbType.Boolean, FieldName = "READONLY")]
        public bool IsReadOnly { get; set; }

        [DataMap(DbType.Double, FieldName = "WINDOWWIDTH")]
        public double WindowWidth { get; set; }

        [DataMap(DbType.Double, FieldName = "WINDOWHEIGHT")]
        public double WindowHeight { get; set; }

        [DataMap(DbType.Double, FieldName = "WINDOWX")]
        public double WindowX { get; set; }

        [DataMap(DbType.Double, FieldName = "WINDOWY")]
        public double WindowY { get; set; }

        [DataMap(DbType.String, FieldName = "CHATNAME")]
        public string ChatName { get; set; }

        [DataMap(DbType.String, FieldName = "MISSEDCOUNT")]
        public int UnreadMessageCount { get; set; }
    
        /// <summary>
        /// Defaults to true, so a newly created holder counts as valid unless the caller clears it.
        /// </summary>
        [DataMap(DbType.Boolean, FieldName = "VALID")]
        public bool IsValid { get; set; } = true;
    }
}
