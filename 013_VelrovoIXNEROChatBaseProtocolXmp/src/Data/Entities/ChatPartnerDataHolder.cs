/*
 * Maps one row of CHAT_PARTNER, linking a participant identifier to a chat through the CHATID
 * foreign key. Its integer key uses ReturnInsertedId.
 */
using System.Data;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data.Entities
{
    [DataMappedClass("CHAT_PARTNER")]
    public class ChatPartnerDataHolder : IChatPartnerDataHolder
    {
        [DataMap(DbType.Int32, FieldName = "CHAT_PARTNERID"), DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int PartnerId { get; set; }

        [DataMap(DbType.String, FieldName = "CHATID"), DataMapFK("CHAT", "CHATID")]
        public string ChatId { get; set; }

        /// <summary>
        /// Stored in column JID; it defaults to empty rather than null.
        /// </summary>
        [DataMap(DbType.String, FieldName = "JID")]
        public string Uid { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to true, so a new partner counts as participating until set otherwise.
        /// </summary>
        [DataMap(DbType.Boolean, FieldName = "PARTICIPATING")]
        public bool Participating { get; set; } = true;
    }
}
