/*
 * Maps DB_VERSION's VERSION column, the schema version that DbUpdater reads and rewrites.
 */
using System;
using System.Data;
using Velrovo.Platform.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.IXNERO.DataLayer
{
    [DataMappedClass("DB_VERSION")]   
    public class DB_VERSION : IDataHolder
    {
        [DataMap(DbType.Int32, FieldName = "VERSION")]
        public int Version { get; set; }
    }
}
