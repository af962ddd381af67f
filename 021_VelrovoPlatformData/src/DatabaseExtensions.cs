using System.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data;

public static class DatabaseExtensions
{
    /// <summary>
    /// Shared cache of selected tables, keyed by command cache keys.
    /// </summary>
    internal static readonly Cache<DataTable> sqlCache = new();

    #region Generic database methods

    /// <summary>
    /// Return a List of IDataParameters created compatible with the database implementation
    /// </summary>
    /// <param name="database">Database instance</param>
    /// <param name="parameterNamesTypesAndValues">
    /// Each n-tripple (parameterName, dbTypeValue, value) defines an IDataParameter
    /// Parameter names are given like @someKindOfValue, database specific
    /// DbType value gives the type of value (from System.Data.DbType enum)
    /// Value should be the defined type value or null/DBNull.Value
    /// </param>
    public static IEnumerable<IDataParameter> GetParameters(this IDatabase database,
        params object[] parameterNamesTypesAndValues)
    {
        var parameters = new List<IDataParameter>();
        // Values come in triples of name, DbType and value; any count not divisible by three fails
        // validation.
        if (parameterNamesTypesAndValues is { Length: > 0 })
        {
            Validate.IsTrue(nameof(parameterNamesTypesAndValues), parameterNamesTypesAndValues.Length % 3 == 0,
                nameof(GetParameters));
            for (var i = 0; i < parameterNamesTypesAndValues.Length; i += 3)
            {
                var paramName = Convert.ToString(parameterNamesTypesAndValues[i])!;
                // The first character may set the direction: '<' output, '~' input/output, '='
                // return value, '>' input. That character is then dropped from the name, so "<@id"
                // becomes "@id" as an output parameter.
                var name = "<>~=".Contains(paramName[0]) ? paramName[1..] : paramName;
                var dir = ParameterDirection.Input;
                switch (paramName[0])
                {
                    case '<':
                        dir = ParameterDirection.Output;
                        break;
                    case '~':
                        dir = ParameterDirection.InputOutput;
                        break;
                    case '=':
                        dir = ParameterDirection.ReturnValue;
                        break;
                }

                // The type slot must be a boxed DbType, or the unboxing cast throws.
                var type = (DbType)parameterNamesTypesAndValues[i + 1];
                var value = parameterNamesTypesAndValues[i + 2];

                var parameter = database.CreateParameter();
                parameter.Direction = dir;
                parameter.ParameterName = name;
                parameter.DbType = type;
                // Null becomes DBNull.Value because drivers reject a null parameter value.
                parameter.Value = value ?? DBNull.Value;
                parameters.Add(parameter);
            }
        }

        return parameters;
    }

    /// <summary>
    /// Execute any SQL statement with parameter values supplied
    /// </summary>
    public static QueryResult Execute(this IDatabase database, string queryText,
        IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1)
    {
        return database.ExecuteInternal(queryText, DbQueryType.SqlInsertUpdateOrDeleteRows, SequenceType.NotASequence,
            parameters, transaction, queryTimeout);
    }

    /// <summary>
    /// Execute an insert SQL statement and retrieve an inserted sequence (normally an autoincrement id number)
    /// </summary>
    /// <param name="returnInsertedId">If true, the result InsertId will be filled as a number with a generated id, otherwise no id is fetched</param>
    public static QueryResult ExecuteInsertSequence(this IDatabase database, string queryText,
        IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null,
        bool returnInsertedId = true, int queryTimeout = -1)
    {
        return database.ExecuteInternal(queryText, DbQueryType.SqlInsertUpdateOrDeleteRows,
            returnInsertedId ? SequenceType.ReturnInsertedId : SequenceType.NoSequenceToReturn,
            parameters, transaction, queryTimeout);
    }

    /// <summary>
    /// Execute an SQL statement that is a scalar select and retrieve a single value
    /// </summary>
    /// <param name="cacheTime">Caching (in seconds) the result; default -1 (default cache time); 0 (no caching); N (if the same sql text is given within N seconds older cached result is used)</param>
    public static QueryResult ExecuteScalar(this IDatabase database, string queryText,
        IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1,
        int cacheTime = -1)
    {
        return database.ExecuteInternal(queryText, DbQueryType.SqlSelectSingleField, SequenceType.NotASequence,
            parameters, transaction, queryTimeout, cacheTime);
    }

    /// <summary>
    /// Execute an SQL statement which is a select that returns records
    /// </summary>
    /// <param name="cacheTime">Caching (in seconds) the result; default -1 (default cache time); 0 (no caching); N (if the same sql text is given within N seconds older cached result is used)</param>
    /// <returns>With success, the selected data can be found in the Data property of the result as IDataReader, which can be iterated (result.Data)</returns>
    public static QueryResult ExecuteSelect(this IDatabase database, string queryText,
        IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1,
        int cacheTime = -1)
    {
        return database.ExecuteInternal(queryText, DbQueryType.SqlSelectRows, SequenceType.NotASequence, parameters,
            transaction, queryTimeout, cacheTime);
    }

    /// <summary>
    /// Execute a storedProcedureName with given parameters for update/insert/delete
    /// </summary>
    public static QueryResult ExecuteSP(this IDatabase database, string procedureName,
        IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1)
    {
        return database.ExecuteInternal(procedureName, DbQueryType.StoredProcedure, SequenceType.NotASequence,
            parameters, transaction, queryTimeout);
    }

    /// <summary>
    /// Execute a storedProcedureName with given parameters for update/insert/delete and return a scalar result
    /// </summary>
    /// <param name="cacheTime">Caching (in seconds) the result; default -1 (default cache time); 0 (no caching); N (if the same sql text is given within N seconds older cached result is used)</param>
    public static QueryResult ExecuteSPScalar(this IDatabase database, string procedureName,
        IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1,
        int cacheTime = -1)
    {
        return database.ExecuteInternal(procedureName, DbQueryType.StoredProcedureSelectSingleField,
            SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime);
    }

    /// <summary>
    /// Execute a storedProcedureName with given parameters for returning selected data
    /// </summary>
    /// <param name="cacheTime">Caching (in seconds) the result; default -1 (default cache time); 0 (no caching); N (if the same sql text is given within N seconds older cached result is used)</param>
    /// <returns>With success, the selected data can be found in the Data property of the result as IDataReader, which can be iterated (result.Data)</returns>
    public static QueryResult ExecuteSPSelect(this IDatabase database, string procedureName,
        IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1,
        int cacheTime = -1)
    {
        return database.ExecuteInternal(procedureName, DbQueryType.StoredProcedureSelectRows, SequenceType.NotASequence,
            parameters, transaction, queryTimeout, cacheTime);
    }

    #endregion

    #region Helper internal methods

    internal static QueryResult ExecuteInternal(this IDatabase database, string queryText, DbQueryType dbQueryType,
        SequenceType sequenceType, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null,
        int queryTimeout = -1, int cacheTime = -1, IDbCommand? command = null)
    {
        // Inside a transaction its connection is used and left open; otherwise a new connection is
        // created and closed in finally, even when the call throws.
        var connection = transaction?.Connection ?? database.CreateConnection();
        try
        {
            return connection!.ExecuteInternal(database, queryText, dbQueryType, sequenceType, parameters, transaction,
                queryTimeout, cacheTime, command);
        }
        finally
        {
            // Close connection, when connection was local
            if (transaction == null)
                connection!.Close();
        }
    }

    #endregion

    #region Query helpers

    /// <summary>
    /// Constructs a SELECT statement helper
    /// </summary>
    /// <typeparam name="T">The IDataHolder to map the data to/from</typeparam>
    /// <param name="database">The database instance</param>
    /// <param name="whereClause">Only the name of the fields to be part of Where clause</param>
    /// <param name="additionalWhere">Added to the generated SQL-statement</param>
    /// <param name="additionalParameters">Added to the generated SQL-statement as SQL parameters</param>
    /// <param name="orderBy">The names of the fields to order by</param>
    /// <returns>The DbQuery instance, that must be executed through Execute()</returns>
    public static DbQuery SqlSelect<T>(this IDatabase database, Where? whereClause = null,
        string additionalWhere = "", IEnumerable<IDataParameter>? additionalParameters = null,
        string orderBy = "") where T : IDataHolder
    {
        // A null connection makes the query open its own connection on every Execute.
        return IDbConnectionExtensions.SqlSelect<T>(null, database, whereClause, additionalWhere, additionalParameters, orderBy);
    }

    /// <summary>
    /// Constructs an INSERT statement helper
    /// </summary>
    /// <typeparam name="T">The IDataHolder to map the data to/from</typeparam>
    /// <param name="database">The database instance</param>
    /// <returns>The DbQuery instance, that must be executed through Execute()</returns>
    public static DbQuery SqlInsert<T>(this IDatabase database) where T : IDataHolder
    {
        return IDbConnectionExtensions.SqlInsert<T>(null, database);
    }

    /// <summary>
    /// Constructs an UPDATE statement helper
    /// </summary>
    /// <typeparam name="T">The IDataHolder to map the data to/from</typeparam>
    /// <param name="database">The database instance</param>
    /// <param name="whereClause">Only the name of the fields to be part of Where clause</param>
    /// <param name="additionalWhere">Added to the generated SQL-statement</param>
    /// <param name="additionalParameters">Added to the generated SQL-statement as SQL parameters</param>
    /// <returns>The DbQuery instance, that must be executed through Execute() (supplying needed input parameters)</returns>
    public static DbQuery SqlUpdate<T>(this IDatabase database, Where? whereClause = null,
        string additionalWhere = "", IEnumerable<IDataParameter>? additionalParameters = null)
        where T : IDataHolder
    {
        return IDbConnectionExtensions.SqlUpdate<T>(null, database, whereClause, additionalWhere, additionalParameters);
    }

    /// <summary>
    /// Constructs a DELETE statement helper
    /// </summary>
    /// <typeparam name="T">The IDataHolder to map the data to/from</typeparam>
    /// <param name="database">The database instance</param>
    /// <param name="whereClause">Only the name of the fields to be part of Where clause</param>
    /// <param name="additionalWhere">Added to the generated SQL-statement</param>
    /// <param name="additionalParameters">Added to the generated SQL-statement as SQL parameters</param>
    /// <returns>The DbQuery instance, that must be executed through Execute() (supplying needed input parameters)</returns>
    public static DbQuery SqlDelete<T>(this IDatabase database, Where? whereClause = null,
        string additionalWhere = "", IEnumerable<IDataParameter>? additionalParameters = null) where T : IDataHolder
    {
        return IDbConnectionExtensions.SqlDelete<T>(null, database, whereClause, additionalWhere, additionalParameters);
    }

    #endregion
}
