using System;
using System.Collections.Generic;
using System.Data;

namespace Velrovo.Platform.Data;

/// <summary>
/// This class helps throwing an exception in case the query fails.
/// </summary>
public class QueryResult
{
    /// <summary>
    /// Throws DataException with the command text, or a placeholder when no command is set, and the
    /// stored Exception as inner; returns this so calls can chain.
    /// </summary>
    public QueryResult SuccessOrThrow()
    {
        if (!Success) throw new DataException($"Database query or statement failed: {Command?.CommandText ?? "(E_EMPTY_COMMAND)"}", Exception);
        return this;
    }
    
    public bool Success { get; set; }
    
    // optional stuff
    /// <summary>
    /// If the query was a select statement, this contains the results.
    /// </summary>
    public DataTable? Data { get; set; }
    
    /// <summary>
    /// Return <see cref="Data"/> mapped into a list of data holders.
    /// </summary>
    /// <typeparam name="T">Data holder type</typeparam>
    /// <returns></returns>
    public IEnumerable<T>? MappedData<T>() where T : IDataHolder, new() => Data?.ToDataHolders<T>();
    
    /// <summary>
    /// Stays -1 until a statement reports a count.
    /// </summary>
    public virtual int RowsAffected { get; set; } = -1;
    
    // If the query was a select query that returns a single field, this will contain the result.
    public object? SingleFieldResult { get; set; }
    
    public long InsertedId { get; set; }
    
    public string DbErrorCode { get; set; } = "";
    public Exception? Exception { get; set; }
    
    internal IDbCommand Command { get; set; }
}
