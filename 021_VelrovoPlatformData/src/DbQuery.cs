using System.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data;

/// <summary>
/// This helper class tracks important SQL query properties when creating the query
/// During execution these properties can be overridden (or completed) with arguments of the query execution
/// </summary>
public class DbQuery
{
    #region Fields

    /// <summary>
    /// Extra parameters are unioned with the mapped ones, so the same instance is never added
    /// twice.
    /// </summary>
    private readonly IEnumerable<IDataParameter> AdditionalParameters;
    private IEnumerable<IDataParameter>? executingParameters;
    /// <summary>
    /// The command from the previous run is handed back on the next Execute so the executor can
    /// reuse it.
    /// </summary>
    private IDbCommand? command;

    #endregion

    #region Properties

    public string QueryText { get; set; } = "";

    #endregion

    #region Constructor

    internal DbQuery(IDatabase database, DbQueryType queryType, SequenceType sequenceType,
                IEnumerable<IDataParameter>? additionalParameters, Type? dataHolderType)
    {
        Database = database;
        Connection = null;
        QueryType = queryType;
        SequenceType = sequenceType;
        AdditionalParameters = additionalParameters ?? new List<IDataParameter>();
        DataHolderType = dataHolderType;
    }

    internal DbQuery(IDbConnection connection, IDatabase database, DbQueryType queryType, SequenceType sequenceType,
                IEnumerable<IDataParameter>? additionalParameters, Type? dataHolderType)
    {
        Database = database;
        Connection = connection;
        QueryType = queryType;
        SequenceType = sequenceType;
        AdditionalParameters = additionalParameters ?? new List<IDataParameter>();
        DataHolderType = dataHolderType;
    }

    #endregion

    #region Internal properties

    internal IDbConnection? Connection { get; set; }
    internal IDatabase Database { get; set; }
    internal DbQueryType QueryType { get; set; }
    internal SequenceType SequenceType { get; set; }
    internal Type? DataHolderType { get; set; }

    #endregion

    #region Public properties

    public IEnumerable<IDataParameter> Parameters
    {
        get
        {
            // The parameter list is built once and then reused, so values written by ToParameters
            // stay in place between executions.
            if (executingParameters != null) return executingParameters;
            // Requires DataHolderType to name a type with a DataMappedClass attribute; otherwise
            // validation fails.
            var classMap = DataMapCache.GetTypeMapping(DataHolderType!);
            Validate.IsNotNull(nameof(classMap), classMap, nameof(Parameters));
            return executingParameters = classMap!.CreateParameterList(Database).Union(AdditionalParameters);
        }
        internal set => executingParameters = value.Union(AdditionalParameters);
    }

    /// <summary>
    /// Execute the query
    /// </summary>
    /// <param name="parameterData">You can give a IDataHolder instance to hold the parameters as defined for the query</param>
    /// <param name="transaction">You can execute this query within the context of an open transaction</param>
    /// <param name="queryTimeout">Set the queryTimeout (optional)</param>
    /// <param name="cacheTime">Caching (in seconds) the result; default -1 (default cache time); 0 (no caching);
    /// N (if the same sql text is given within N seconds older cached result is used)</param>
    /// <returns>An instance of the QueryResult class that gives in Success the success state of execution
    /// If success, than the data property (as DataTable) gives the resulting data</returns>
    public QueryResult Execute(IDataHolder? parameterData = null, IDbTransaction? transaction = null, int queryTimeout = -1, int cacheTime = -1)
    {
        try
        {
            if (parameterData != null)
                parameterData.ToParameters(Parameters);
            // A query bound to a connection runs on it; otherwise the database opens and closes
            // its own connection for each call.
            var result = Connection?.ExecuteInternal(Database, QueryText, QueryType, SequenceType, Parameters, transaction,
                                queryTimeout, cacheTime, command)
                         ?? Database.ExecuteInternal(QueryText, QueryType, SequenceType, Parameters, transaction,
                                queryTimeout, cacheTime, command);
            command = result.Command;
            // For an insert with a generated key, the new id is written back into the key member
            // of the data holder that supplied the values.
            if (SequenceType == SequenceType.ReturnInsertedId && parameterData != null)
            {
                var mapping = DataMapCache.GetTypeMapping(parameterData.GetType());
                Validate.IsNotNull("classMap", mapping, nameof(Execute));
                Validate.IsNotNullOrEmpty(nameof(mapping.ClassAttribute.TableName),
                    mapping!.ClassAttribute!.TableName, nameof(Execute));

                mapping.Mappings.FirstOrDefault(
                        m => m.PrimaryKey != null && m.PrimaryKey.SequenceType == SequenceType.ReturnInsertedId)
                    ?.Set(parameterData, result.InsertedId);
            }

            return result;
        }
        catch (Exception ex)
        {
            return new QueryResult
            {
                Success = false,
                Exception = ex
            };
        }
    }

    #endregion
}
