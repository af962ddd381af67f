using System.Collections.Generic;
using System.Data;

namespace Velrovo.Platform.Data
{
/// <summary>
/// Extension methods for the IDbTransaction type.
/// </summary>
public static class IDbTransactionExtensions
{
    #region Execute methods

    /// <summary>
    /// Executes a query and returns the number of rows affected.
    /// </summary>
    /// <param name="transaction">The transaction used to connect to the database.</param>
    /// <param name="database">The database to execute the query on.</param>
    /// <param name="queryText">The query to execute.</param>
    /// <param name="parameters">An enumeration of parameters.</param>
    /// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
    public static QueryResult Execute(this IDbTransaction transaction, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, int queryTimeout = -1)
    {   return transaction.Connection.ExecuteInternal(database, queryText, DbQueryType.SqlInsertUpdateOrDeleteRows, SequenceType.NotASequence, parameters, transaction, queryTimeout); }
    /// <summary>
    /// Executes a query that inserts data into a table with an identity column and returns the inserted ID.
    /// </summary>
    /// <param name="transaction">The transaction used to connect to the database.</param>
    /// <param name="database">The database to execute the query on.</param>
    /// <param name="queryText">The query to execute.</param>
    /// <param name="parameters">An enumeration of parameters.</param>
    /// <param name="returnInsertedId">If <c>false</c>, then the value of the id column will not be returned in the query result.</param>
    /// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
    public static QueryResult ExecuteInsertSequence(this IDbTransaction transaction, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, bool returnInsertedId = true, int queryTimeout = -1)
    {   return transaction.Connection.ExecuteInternal(database, queryText, DbQueryType.SqlInsertUpdateOrDeleteRows, returnInsertedId ? SequenceType.ReturnInsertedId : SequenceType.NoSequenceToReturn, parameters, transaction, queryTimeout); }
    /// <summary>
    /// Executes a query and returns a single field.
    /// </summary>
    /// <param name="transaction">The transaction used to connect to the database.</param>
    /// <param name="database">The database to execute the query on.</param>
    /// <param name="queryText">The query to execute.</param>
    /// <param name="parameters">An enumeration of parameters.</param>
    /// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
    /// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
    public static QueryResult ExecuteScalar(this IDbTransaction transaction, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, int queryTimeout = -1, int cacheTime = -1)
    {   return transaction.Connection.ExecuteInternal(database, queryText, DbQueryType.SqlSelectSingleField, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }
    /// <summary>
    /// Executes a query and returns the resulting data.
    /// </summary>
    /// <param name="transaction">The transaction used to connect to the database.</param>
    /// <param name="database">The database to execute the query on.</param>
    /// <param name="queryText">The query to execute.</param>
    /// <param name="parameters">An enumeration of parameters.</param>
    /// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
    /// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
    public static QueryResult ExecuteSelect(this IDbTransaction transaction, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, int queryTimeout = -1, int cacheTime = -1)
    {   return transaction.Connection.ExecuteInternal(database, queryText, DbQueryType.SqlSelectRows, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }


    /// <summary>
    /// Executes a stored procedure and returns the number of rows affected.
    /// </summary>
    /// <param name="transaction">The transaction used to connect to the database.</param>
    /// <param name="database">The database to execute the query on.</param>
    /// <param name="procedureName">The name of the stored procedure.</param>
    /// <param name="parameters">An enumeration of parameters.</param>
    /// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
    public static QueryResult ExecuteSP(this IDbTransaction transaction, IDatabase database, string procedureName, IEnumerable<IDataParameter>? parameters = null, int queryTimeout = -1)
    {   return transaction.Connection.ExecuteInternal(database, procedureName, DbQueryType.StoredProcedure, SequenceType.NotASequence, parameters, transaction, queryTimeout); }
    /// <summary>
    /// Executes a stored procedure and returns a single field.
    /// </summary>
    /// <param name="transaction">The transaction used to connect to the database.</param>
    /// <param name="database">The database to execute the query on.</param>
    /// <param name="procedureName">The name of the stored procedure.</param>
    /// <param name="parameters">An enumeration of parameters.</param>
    /// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
    /// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
    public static QueryResult ExecuteSPScalar(this IDbTransaction transaction, IDatabase database, string procedureName, IEnumerable<IDataParameter>? parameters = null, int queryTimeout = -1, int cacheTime = -1)
    {   return transaction.Connection.ExecuteInternal(database, procedureName, DbQueryType.StoredProcedureSelectSingleField, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }
    /// <summary>
    /// Executes a stored procedure and returns the resulting data.
    /// </summary>
    /// <param name="transaction">The transaction used to connect to the database.</param>
    /// <param name="database">The database to execute the query on.</param>
    /// <param name="procedureName">The name of the stored procedure.</param>
    /// <param name="parameters">An enumeration of parameters.</param>
    /// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
    /// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
    public static QueryResult ExecuteSPSelect(this IDbTransaction transaction, IDatabase database, string procedureName, IEnumerable<IDataParameter>? parameters = null, int queryTimeout = -1, int cacheTime = -1)
    {   return transaction.Connection.ExecuteInternal(database, procedureName, DbQueryType.StoredProcedureSelectRows, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }

    #endregion Execute methods


    #region Query creation methods

    /// <summary>
    /// All query builders take the connection from the transaction and build the statement only;
    /// they do not bind the transaction. It must be given when the returned query is run.
    /// </summary>
    public static DbQuery SqlSelect<T>(this IDbTransaction transaction,
        IDatabase database,
        Where? whereClause = Where.NoneOrCustom,
        string additionalWhere = "",
        IEnumerable<IDataParameter>? additionalParameters = null,
        string orderBy = "") where T : IDataHolder
    {   return transaction.Connection.SqlSelect<T>(database, whereClause, additionalWhere, additionalParameters, orderBy); }

    /// <summary>
    /// Builds an insert statement for T without running it; the key sequence type comes from T's
    /// mapping.
    /// </summary>
    public static DbQuery SqlInsert<T>(this IDbTransaction transaction, IDatabase database)  where T : IDataHolder
    {   return transaction.Connection.SqlInsert<T>(database); }

    /// <summary>
    /// Builds an update statement for T; a null or NoneOrCustom filter with no additionalWhere
    /// updates every row.
    /// </summary>
    public static DbQuery SqlUpdate<T>(this IDbTransaction transaction,
        IDatabase database,
        Where? whereClause = Where.NoneOrCustom,
        string additionalWhere = "",
        IEnumerable<IDataParameter>? additionalParameters = null) where T : IDataHolder
    {   return transaction.Connection.SqlUpdate<T>(database, whereClause, additionalWhere, additionalParameters); }

    /// <summary>
    /// Builds a delete statement for T; a null or NoneOrCustom filter with no additionalWhere
    /// deletes every row.
    /// </summary>
    public static DbQuery SqlDelete<T>(this IDbTransaction transaction,
        IDatabase database,
        Where? whereClause = Where.NoneOrCustom,
        string additionalWhere = "",
        IEnumerable<IDataParameter>? additionalParameters = null) where T : IDataHolder
    {   return transaction.Connection.SqlDelete<T>(database, whereClause, additionalWhere, additionalParameters); }


    #endregion Query creation methods
}
}
