/*
 * Maps DB_VERSION.VERSION, the count of upgrade scripts DatabaseContext has applied.
 */
using System.Data;

using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Data.Entities;

[DataMappedClass("DB_VERSION")]
public class ChatDbVersionDataHolder : IDataHolder
{
    [DataMap(DbType.Int32, FieldName = "VERSION")]
    public int Version { get; set; }
}
