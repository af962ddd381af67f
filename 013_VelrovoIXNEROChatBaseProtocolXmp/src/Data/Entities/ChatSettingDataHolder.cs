/*
 * Maps one row of the SETTING table as a string key/value pair with an integer id that uses
 * ReturnInsertedId. It has no link to CHAT.
 */
using System.Data;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data.Entities
{
    [DataMappedClass("SETTING")]
    public class ChatSettingDataHolder : IChatSettingDataHolder
    {
        [DataMap(DbType.Int32, FieldName = "SETTINGID"), DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int SettingId { get; set; }

        /// <summary>
        /// Key and Value start as empty strings, so neither is null on a new instance.
        /// </summary>
        [DataMap(DbType.String, FieldName = "KEY")]
        public string Key { get; set; } = "";

        [DataMap(DbType.String, FieldName = "VALUE")]
        public string Value { get; set; } = "";
    }
}
