/*
 * Defines what a database backend provides: a connect string, default cache and timeout values,
 * factories for connections, commands, parameters and adapters, last inserted ID, server time and
 * snapshots.
 */
using System;
using System.Data;

namespace Velrovo.Platform.Data;

public interface IDatabase
{
    string ConnectString { get; set; }
    
    int DefaultQueryCacheTime { get; set; }
    int DefaultQueryTimeout   { get; set; }
    
    long GetLastInsertedId(IDbConnection connection, IDbTransaction? transaction);
    
    DateTime GetServerTimestamp();
    
    IDbConnection    CreateConnection();
    IDbCommand       CreateCommand();
    IDataParameter   CreateParameter();
    IDataAdapter     CreateDataAdapter(IDbCommand command);
    
    bool CanSnapshot { get; }
    
    void Snapshot(string directory, bool withVacuum = true);
}
