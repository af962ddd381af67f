using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Velrovo.Platform.Toolbox;
namespace Velrovo.Platform.Data
{
/// <summary>
/// Extension methods for the IDbConnection type.
/// </summary>
public static class IDbConnectionExtensions
{

/// <summary>
/// Executes a query and returns the number of rows affected.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database to execute the query on.</param>
/// <param name="queryText">The query to execute.</param>
/// <param name="parameters">An enumeration of parameters.</param>
/// <param name="transaction">An optional transaction to run this query in.</param>
/// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
public static QueryResult Execute(this IDbConnection connection, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1)
{   return connection.ExecuteInternal(database, queryText, DbQueryType.SqlInsertUpdateOrDeleteRows, SequenceType.NotASequence, parameters, transaction, queryTimeout); }
/// <summary>
/// Executes a query that inserts data into a table with an identity column and returns the inserted ID.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database to execute the query on.</param>
/// <param name="queryText">The query to execute.</param>
/// <param name="parameters">An enumeration of parameters.</param>
/// <param name="transaction">An optional transaction to run this query in.</param>
/// <param name="returnInsertedId">If <c>false</c>, then the value of the id column will not be returned in the query result.</param>
/// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
public static QueryResult ExecuteInsertSequence(this IDbConnection connection, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, bool returnInsertedId = true, int queryTimeout = -1)
{   return connection.ExecuteInternal(database, queryText, DbQueryType.SqlInsertUpdateOrDeleteRows, returnInsertedId ? SequenceType.ReturnInsertedId : SequenceType.NoSequenceToReturn, parameters, transaction, queryTimeout); }
/// <summary>
/// Executes a query and returns a single field.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database to execute the query on.</param>
/// <param name="queryText">The query to execute.</param>
/// <param name="parameters">An enumeration of parameters.</param>
/// <param name="transaction">An optional transaction to run this query in.</param>
/// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
/// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
public static QueryResult ExecuteScalar(this IDbConnection connection, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1, int cacheTime = -1)
{   return connection.ExecuteInternal(database, queryText, DbQueryType.SqlSelectSingleField, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }
/// <summary>
/// Executes a query and returns the resulting data.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database to execute the query on.</param>
/// <param name="queryText">The query to execute.</param>
/// <param name="parameters">An enumeration of parameters.</param>
/// <param name="transaction">An optional transaction to run this query in.</param>
/// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
/// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
public static QueryResult ExecuteSelect(this IDbConnection connection, IDatabase database, string queryText, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1, int cacheTime = -1)
{   return connection.ExecuteInternal(database, queryText, DbQueryType.SqlSelectRows, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }
/// <summary>
/// Executes a stored procedure and returns the number of rows affected.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database to execute the query on.</param>
/// <param name="procedureName">The name of the stored procedure.</param>
/// <param name="parameters">An enumeration of parameters.</param>
/// <param name="transaction">An optional transaction to run this query in.</param>
/// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
public static QueryResult ExecuteSP(this IDbConnection connection, IDatabase database, string procedureName, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1)
{   return connection.ExecuteInternal(database, procedureName, DbQueryType.StoredProcedure, SequenceType.NotASequence, parameters, transaction, queryTimeout); }
/// <summary>
/// Executes a stored procedure and returns a single field.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database to execute the query on.</param>
/// <param name="procedureName">The name of the stored procedure.</param>
/// <param name="parameters">An enumeration of parameters.</param>
/// <param name="transaction">An optional transaction to run this query in.</param>
/// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
/// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
public static QueryResult ExecuteSPScalar(this IDbConnection connection, IDatabase database, string procedureName, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1, int cacheTime = -1)
{   return connection.ExecuteInternal(database, procedureName, DbQueryType.StoredProcedureSelectSingleField, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }
/// <summary>
/// Executes a stored procedure and returns the resulting data.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database to execute the query on.</param>
/// <param name="procedureName">The name of the stored procedure.</param>
/// <param name="parameters">An enumeration of parameters.</param>
/// <param name="transaction">An optional transaction to run this query in.</param>
/// <param name="queryTimeout">The optional amount of time to wait for the query to run.</param>
/// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
public static QueryResult ExecuteSPSelect(this IDbConnection connection, IDatabase database, string procedureName, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1, int cacheTime = -1)
{   return connection.ExecuteInternal(database, procedureName, DbQueryType.StoredProcedureSelectRows, SequenceType.NotASequence, parameters, transaction, queryTimeout, cacheTime); }


/// <summary>
/// Executes a query and return the results.
/// </summary>
/// <param name="connection">The connection.</param>
/// <param name="database">The database that generated the query and will be used to execute it.</param>
/// <param name="queryText">The text of the query to execute.</param>
/// <param name="dbQueryType">The type of query that is being executed..</param>
/// <param name="sequenceType">Whether the query returns an inserted identity value.</param>
/// <param name="parameters">An enumeration of parameters for the query.</param>
/// <param name="transaction">An optional transaction to execute this query in.</param>
/// <param name="queryTimeout">The amount of time in seconds to wait for the query to run.</param>
/// <param name="cacheTime">The amount of time in seconds to cache the result of the query.</param>
/// <param name="command">An optional previously created command that contains the initial query text and parameters.</param>
internal static QueryResult ExecuteInternal(this IDbConnection connection, IDatabase database, string queryText, DbQueryType dbQueryType, SequenceType sequenceType, IEnumerable<IDataParameter>? parameters = null, IDbTransaction? transaction = null, int queryTimeout = -1, int cacheTime = -1, IDbCommand? command = null)
{
    // All failures inside the try block are reported through the returned result rather than
    // thrown, but the validation calls below run before the try, so an empty query text or an
    // out-of-range timeout or cache time reaches the caller as whatever Validate raises.
    QueryResult result = new QueryResult();

    // A value of -1 means "use the database default"; any other value is kept as given, so 0 or
    // another negative number is passed on to the validation below rather than replaced.
    if (queryTimeout == -1)
    {
        queryTimeout = database.DefaultQueryTimeout;
    }

    if (cacheTime == -1)
    {
        cacheTime = database.DefaultQueryCacheTime;
    }

    Validate.IsNotNullOrEmpty("queryText", queryText);
    // A cache time of 0 is allowed and turns caching off, because only values above zero read from
    // or write to the cache.
    Validate.IsZeroOrGreater("cacheTime", cacheTime);
    // The timeout must be at least one second after the default is applied, so a database whose
    // DefaultQueryTimeout is 0 makes every call that passes -1 fail validation.
    Validate.IsGreaterThanZero("queryTimeout", queryTimeout);

    try
    {
        bool retrieveQueryResults = false;
        bool returnSingleValue = false;
        // Only ReturnInsertedId fetches the last inserted id after the statement runs;
        // NoSequenceToReturn and NotASequence both skip that step.
        bool hasInsertedIdentityValue = sequenceType == SequenceType.ReturnInsertedId;
        CommandType commandType = CommandType.Text;
        switch (dbQueryType)
        {
            case DbQueryType.SqlSelectSingleField:
                returnSingleValue = true;
                break;

            case DbQueryType.SqlSelectRows:
                retrieveQueryResults = true;
                break;

            case DbQueryType.StoredProcedure:
                commandType = CommandType.StoredProcedure;
                break;

            case DbQueryType.StoredProcedureSelectRows:
                commandType = CommandType.StoredProcedure;
                retrieveQueryResults = true;
                break;

            case DbQueryType.StoredProcedureSelectSingleField:
                commandType = CommandType.StoredProcedure;
                returnSingleValue = true;
                break;

            // Any other query type runs as plain text through ExecuteNonQuery and returns the rows
            // affected.
            default:
                break;
        }

        // A new command is built only when none is supplied. A supplied command keeps its own
        // text, type and parameter set; queryText and the switch result are then not applied to
        // it.
        if (command == null)
        {
            command = database.CreateCommand();
            command.CommandText = queryText;
            command.CommandType = commandType;

            if (parameters != null)
            {
                parameters.ForEach(p => command.Parameters.Add(p));
            }
        }
        else if (parameters != null)
        {
            // The command already holds its parameters, so only values are copied, matched by
            // name. Each name in the list must already exist in the command's parameter
            // collection.
            parameters.ForEach(p => ((IDataParameter)command.Parameters[p.ParameterName]).Value = p.Value);
        }

        // The connection, transaction and timeout are set on every call, including for a supplied
        // command, so a reused command always runs on the connection and transaction of this call.
        command.Connection = connection;
        command.Transaction = transaction;
        command.CommandTimeout = queryTimeout;
        result.Command = command;

        if (retrieveQueryResults)
        {
            //
            // NOTE: When the query has already been cached, there is no need to lock down chache access since the
            //       result will be used even if the cached item is cleared by another thread.
            //
            string cacheKey = "";
            bool retrievedFromCache = false;
            if (cacheTime > 0)
            {
                // The cache key comes from the command, so it is taken only after the text and
                // parameter values above have been set.
                cacheKey = command.GetCacheKey();
                result.Data = DatabaseExtensions.sqlCache.Get(cacheKey);
                // A cached null counts as a cache miss, so the query runs again.
                retrievedFromCache = result.Data != null;
            }

            if (!retrievedFromCache)
            {
                IDataAdapter adapter = database.CreateDataAdapter(command);
                DataSet data = new DataSet();
                adapter.Fill(data);
                // Only the first table of the filled data set is kept; further result sets from
                // the same query are dropped.
                result.Data = data.Tables?[0];
                if (cacheTime > 0)
                {
                    // When the cache is on, the table is stored under the key built before the
                    // fill; a later hit returns this same DataTable instance.
                    DatabaseExtensions.sqlCache.AddOrUpdate(cacheKey, result.Data, cacheTime, false);
                }
                // The adapter is disposed only after a successful fill; if Fill throws, this line
                // is skipped.
                if (adapter is IDisposable d)
                {
                    d.Dispose();
                }
            }
            // For a select, RowsAffected holds the number of rows returned, and 0 when no table
            // came back.
            result.RowsAffected = result.Data?.Rows?.Count ?? 0;
        }
        else if (returnSingleValue)
        {
            result.SingleFieldResult = command.ExecuteScalar();
        }
        else
        {
            result.RowsAffected = command.ExecuteNonQuery();
        }
        // The identity is read after the statement itself, on the same connection and transaction,
        // so it reflects the insert that just ran.
        if (hasInsertedIdentityValue)
        {
            result.InsertedId = database.GetLastInsertedId(connection, transaction);
        }
        result.Success = true;
    }
    catch (System.Data.Common.DbException ex)
    {
        result.Exception = ex;
        // The provider error code is kept as text only for DbException; other exceptions leave
        // DbErrorCode unset.
        result.DbErrorCode = ex.ErrorCode.ToString();
        result.Success = false;
    }
    catch (Exception ex)
    {
        result.Exception = ex;
        result.Success = false;
    }

    return result;
}

#region Private
/// <summary>
/// Builds the WHERE text for the key columns and adds a matching typed parameter to the list for
/// each one. It reuses a parameter that already has the same name and adds a new one only when none
/// exists, so a key that is also a SET column is not added twice. The new parameters have no value;
/// callers set it later.
/// </summary>
private static string GenerateWhere(IDatabase database, ClassDataMapSettings classMap, List<IDataParameter> parameters, Where whereClause, string additionalWhere)
{
    bool firstpk;
    bool firstfk;
    StringBuilder sb = new StringBuilder();
    bool havewhere = false;
    switch (whereClause)
    {
        case Where.Primary:
            // Asking for a primary-key or foreign-key filter on a class with no such mapping fails
            // validation instead of producing an unfiltered statement.
            Validate.IsTrue("Primary", classMap.Mappings.Any(m => m.PrimaryKey != null));
            firstpk = true;
            classMap.Mappings.Where(m => m.PrimaryKey != null).ForEach(primaryKey =>
            {
                Validate.IsNotNull("primaryKey", primaryKey);
                Validate.IsNotNullOrEmpty("primaryKey", primaryKey!.DataMap.ParameterName);
                // Example: keys Id and Kind give " WHERE Id=@Id AND Kind=@Kind", using the mapped
                // field and parameter names.
                sb.Append($" {(firstpk ? "WHERE" : "AND")} {primaryKey.DataMap.FieldName}={primaryKey.DataMap.ParameterName}");
                firstpk = false;
                havewhere = true;
                IDataParameter parameter = parameters.FirstOrDefault(p => p.ParameterName == primaryKey.DataMap.ParameterName) ?? database.CreateParameter();
                parameter.DbType = primaryKey.DataMap.DbType;
                parameter.ParameterName = primaryKey.DataMap.ParameterName;
                if (!parameters.Any(p => p.ParameterName == primaryKey.DataMap.ParameterName))
                {
                    parameters.Add(parameter);
                }
            });
            break;

        case Where.Foreign:
            Validate.IsTrue("Foreign", classMap.Mappings.Any(m => m.ForeignKey != null));
            firstfk = true;
            classMap.Mappings.Where(m => m.ForeignKey != null).ForEach(foreignKey =>
            {
                Validate.IsNotNull("foreignKey", foreignKey);
                Validate.IsNotNullOrEmpty("foreignKey", foreignKey!.DataMap.ParameterName);
                sb.Append($" {(firstfk ? "WHERE" : "AND")} {foreignKey.DataMap.FieldName}={foreignKey.DataMap.ParameterName}");
                firstfk = false;
                havewhere = true;
                IDataParameter parameter = parameters.FirstOrDefault(p => p.ParameterName == foreignKey.DataMap.ParameterName) ?? database.CreateParameter();
                parameter.DbType = foreignKey.DataMap.DbType;
                parameter.ParameterName = foreignKey.DataMap.ParameterName;
                if (!parameters.Any(p => p.ParameterName == foreignKey.DataMap.ParameterName))
                {
                    parameters.Add(parameter);
                }
            });
            break;
        default:
        break;
    }
    // additionalWhere is inserted as raw SQL. It is joined with AND after the key conditions, or
    // opens the clause with WHERE when there are none.
    if (additionalWhere != "")
    {
        sb.Append($" {(havewhere ? "AND" : "WHERE")} {additionalWhere}");
    }
    return sb.ToString();
}
#endregion Private

public static DbQuery SqlSelect<T>(this IDbConnection connection,
    IDatabase database,
    Where? whereClause = Where.NoneOrCustom,
    string additionalWhere = "",
    IEnumerable<IDataParameter>? additionalParameters = null,
    string orderBy = "") where T : IDataHolder
{
    // The additional parameters go to the query object separately from the key parameters built
    // below.
    DbQuery result = new DbQuery(connection, database, DbQueryType.SqlSelectRows, SequenceType.NotASequence, additionalParameters, typeof(T));
    StringBuilder sbSql = new StringBuilder();
    List<IDataParameter> parameters = new List<IDataParameter>();
    ClassDataMapSettings classMap = DataMapCache.GetTypeMapping(typeof(T));

    Validate.IsNotNull("classMap", classMap);
    Validate.IsNotNullOrEmpty("TableName", classMap!.ClassAttribute.TableName);

    //
    // NOTE: GetAllFields() has duplicate fields. So, use this instead.
    //
    string fieldList = classMap.Mappings.Select(map => map.DataMap.FieldName).ToFlatString(",");
    Validate.IsNotNullOrEmpty("fieldList", fieldList);
    sbSql.Append($"SELECT {fieldList} FROM {classMap!.ClassAttribute.TableName}");
    // A null whereClause is treated as NoneOrCustom, so the statement is filtered only by
    // additionalWhere, or not at all when that is empty.
    sbSql.Append(GenerateWhere(database, classMap, parameters, whereClause ?? Where.NoneOrCustom, additionalWhere));
    result.Parameters = parameters;

    if (orderBy != "")
    {
        sbSql.Append($" ORDER BY {orderBy}");
    }

    result.QueryText = sbSql.ToString();
    return result;
}

public static DbQuery SqlInsert<T>(this IDbConnection connection, IDatabase database) where T : IDataHolder
{
    ClassDataMapSettings? classMap = DataMapCache.GetTypeMapping(typeof(T));
    Validate.IsNotNull("classMap", classMap);
    // The class's key sequence type decides whether executing this insert fetches the inserted id.
    DbQuery result = new DbQuery(connection, database, DbQueryType.SqlInsertUpdateOrDeleteRows, classMap!.PkSequenceType, null, typeof(T));
    StringBuilder sbSql = new StringBuilder();

    Validate.IsNotNullOrEmpty("TableName", classMap!.ClassAttribute.TableName);
    // Columns with an empty parameter name, and primary keys filled by a sequence, are left out of
    // the insert so the database assigns the key.
    IEnumerable<MemberDataMapSettings> parameterMaps = classMap.Mappings.Where(map => map.DataMap.ParameterName != "" && (map.PrimaryKey == null || map.PrimaryKey.SequenceType == SequenceType.NotASequence));
    string fieldList = parameterMaps.Select(map => map.DataMap.FieldName).ToFlatString(",");
    string valueList = parameterMaps.Select(map => map.DataMap.ParameterName).ToFlatString(",");
    Validate.IsNotNullOrEmpty("fieldList", fieldList);
    Validate.IsNotNullOrEmpty("valueList", valueList);
    sbSql.Append($"INSERT INTO {classMap!.ClassAttribute.TableName}({fieldList}) VALUES({valueList})");

    // The parameter list comes from the whole class map, so it can include parameters that are not
    // named in the VALUES list.
    result.Parameters = classMap.CreateParameterList(database);
    result.QueryText = sbSql.ToString();
    return result;
}

public static DbQuery SqlUpdate<T>(this IDbConnection connection,
    IDatabase database,
    Where? whereClause = Where.NoneOrCustom,
    string additionalWhere = "",
    IEnumerable<IDataParameter>? additionalParameters = null) where T : IDataHolder
{
    DbQuery result = new DbQuery(connection, database, DbQueryType.SqlInsertUpdateOrDeleteRows, SequenceType.NotASequence, additionalParameters, typeof(T));

    StringBuilder sbSql = new StringBuilder();
    ClassDataMapSettings classMap = DataMapCache.GetTypeMapping(typeof(T));
    Validate.IsNotNull("classMap", classMap);
    Validate.IsNotNullOrEmpty("TableName", classMap!.ClassAttribute.TableName);

    //
    // NOTE: GetAllFields() has duplicate fields. So, use this instead.
    //
    string fieldList = classMap.Mappings.Where(map => map.DataMap.ParameterName != "" && (map.PrimaryKey == null || map.PrimaryKey.SequenceType == SequenceType.NotASequence)).Select(map => $"{map.DataMap.FieldName}={map.DataMap.ParameterName}").ToFlatString(",");
    Validate.IsNotNullOrEmpty("fieldList", fieldList);
    sbSql.Append($"UPDATE {classMap!.ClassAttribute.TableName} SET {fieldList}");
    List<IDataParameter> parameters = classMap.CreateParameterList(database).ToList();
    // The parameter list from the class map is passed to GenerateWhere before it is stored, so any
    // key parameter already there is reused instead of added twice.
    sbSql.Append(GenerateWhere(database, classMap, parameters, whereClause ?? Where.NoneOrCustom, additionalWhere));

    result.Parameters = parameters;
    result.QueryText = sbSql.ToString();
    return result;
}

public static DbQuery SqlDelete<T>(this IDbConnection connection,
    IDatabase database,
    Where? whereClause = Where.NoneOrCustom,
    string additionalWhere = "",
    IEnumerable<IDataParameter>? additionalParameters = null) where T : IDataHolder
{
    DbQuery result = new DbQuery(connection, database, DbQueryType.SqlInsertUpdateOrDeleteRows, SequenceType.NotASequence, additionalParameters, typeof(T));

    StringBuilder sbSql = new StringBuilder();
    List<IDataParameter> parameters = new List<IDataParameter>();
    ClassDataMapSettings classMap = DataMapCache.GetTypeMapping(typeof(T));

    Validate.IsNotNull("classMap", classMap);
    Validate.IsNotNullOrEmpty("TableName", classMap!.ClassAttribute.TableName);

    sbSql.Append($"DELETE FROM {classMap!.ClassAttribute.TableName}");
    // With NoneOrCustom and an empty additionalWhere, no WHERE clause is added and the statement
    // deletes every row in the table.
    sbSql.Append(GenerateWhere(database, classMap, parameters, whereClause ?? Where.NoneOrCustom, additionalWhere));

    result.Parameters = parameters;
    result.QueryText = sbSql.ToString();
    return result;
}


}
}
