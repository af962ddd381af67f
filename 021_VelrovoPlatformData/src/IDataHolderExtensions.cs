using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data
{
/// <summary>
/// Extension methods for the IDataHolder type.
/// </summary>
public static class IDataHolderExtensions
{
/// <summary>
/// Populates a row with data from an IDataHolder object.
/// </summary>
/// <param name="dataHolder">The object holding the data properties.</param>
/// <param name="dataRow">The DataRow to populate data into.</param>
public static DataRow ToDataRow(this IDataHolder dataHolder, DataRow dataRow)
{
    Validate.IsNotNull("dataRow", dataRow);
    ClassDataMapSettings? classDataMap = DataMapCache.GetTypeMapping(dataHolder.GetType());
    Validate.IsNotNull("classDataMap", classDataMap);

    //
    // Only move data to columns that the table supports as subclasses may have added new properties that don't have columns associated with them.
    //
    foreach (DataColumn column in dataRow.Table.Columns)
    {
        // Column names are matched to mapped field names ignoring case. A column with no mapping
        // gets DBNull, and so does a mapped member whose value is null.
        string columnName = column.ColumnName;
        MemberDataMapSettings? propertyMap = classDataMap!.Mappings.FirstOrDefault(m => m.DataMap.FieldName.Equals(columnName, StringComparison.OrdinalIgnoreCase));
        dataRow[columnName] = GetAndConvertDateTimeValue(dataHolder, propertyMap) ?? DBNull.Value;
    }
    return dataRow;
}

/// <summary>
/// Creates a new DataRow in the specified DataTable with data from an IDataHolder object.
/// </summary>
/// <param name="dataHolder">The object holding the data properties.</param>
/// <param name="dataTable">The DataTable to add the new DataRow to.</param>
/// <param name="appendRow">Specifies whether the new DataRow should be appended to the DataTable.</param>
/// <returns>The new DataRow containing the data from the IDataHolder object.</returns>
public static DataRow ToDataRow(this IDataHolder dataHolder, DataTable dataTable, bool appendRow = true)
{
    // The row is filled before it is added to the table, so when appendRow is true the table
    // receives a complete row.
    DataRow outputDataRow = dataHolder.ToDataRow(dataTable.NewRow());
    if (appendRow)
    {
        dataTable.Rows.Add(outputDataRow);
    }
    return outputDataRow;
}

/// <summary>
/// Converts the properties of the <see cref="IDataHolder"/>to an enumeration of parameters.
/// </summary>
/// <param name="dataHolder">The <see cref="IDataHolder"/>to convert into parameters.</param>
/// <param name="database">The <see cref="IDatabase"/> instance is needed to create new parameter objects.</param>
/// <returns>An enumeration of parameters.</returns>
public static IEnumerable<IDataParameter> ToParameters(this IDataHolder dataHolder, IDatabase database)
{
    List<IDataParameter> parameters = new List<IDataParameter>();
    Validate.IsNotNull("parameters", parameters);
    ClassDataMapSettings? classDataMap = DataMapCache.GetTypeMapping(dataHolder.GetType());
    Validate.IsNotNull("classDataMap", classDataMap);
    // Members with an empty parameter name get no parameter. The parameters follow the order of
    // the class map.
    classDataMap!.Mappings.Where(m => m.DataMap.ParameterName != "").ForEach(m =>
    {
        IDataParameter parameter = database.CreateParameter()!;
        parameter.ParameterName = m.DataMap.ParameterName;
        switch (m.DataMap.DbType)
        {
            case DbType.Date:
            case DbType.DateTime:
            case DbType.Time:
            case DbType.DateTime2:
            case DbType.DateTimeOffset:
                // Date and time members are sent as Int64 because their values are converted to
                // UTC ticks below.
                parameter.DbType = DbType.Int64;
            break;

            default:
                parameter.DbType = m.DataMap.DbType;
            break;
        }
        parameter.Value = GetAndConvertDateTimeValue(dataHolder, m) ?? DBNull.Value;
        parameters.Add(parameter);
    });
    return parameters;
}

/// <summary>
/// Updates an existing enumeration of parameters with the values of the <see cref="IDataHolder"/>.
/// It is assumed that use the get the parameters from the IDataHolder to get the same parameters.
/// </summary>
/// <param name="dataHolder">The <see cref="IDataHolder"/>to convert into parameters.</param>
/// <param name="parameters">An existing enumeration of parameters that were originally retrieved from the data holder.</param>
public static void ToParameters(this IDataHolder dataHolder, IEnumerable<IDataParameter> parameters)
{
    Validate.IsNotNull("parameters", parameters);
    ClassDataMapSettings? classDataMap = DataMapCache.GetTypeMapping(dataHolder.GetType());
    Validate.IsNotNull("classDataMap", classDataMap);
    parameters.ForEach(p =>
    {
        // A parameter whose name has no mapping, compared without case, is set to DBNull instead
        // of being left unchanged.
        MemberDataMapSettings? m = classDataMap!.Mappings.FirstOrDefault(m => m.DataMap.ParameterName.Equals(p.ParameterName, StringComparison.OrdinalIgnoreCase));
        p.Value = GetAndConvertDateTimeValue(dataHolder, m) ?? DBNull.Value;
    });
}

#region Private
/// <summary>
/// Returns the member's value, with dates changed to UTC ticks. Returns null when the mapping is
/// null or the value is null.
/// </summary>
private static object? GetAndConvertDateTimeValue(IDataHolder dataHolder, MemberDataMapSettings? memberDataMap)
{
    object? value = memberDataMap?.Get(dataHolder);
    if (value != null)
    {
        bool isDateTime = false;
        switch (memberDataMap?.DataMap.DbType)
        {
            case DbType.Date:
            case DbType.DateTime:
            case DbType.Time:
            case DbType.DateTime2:
            case DbType.DateTimeOffset:
                isDateTime = true;
                break;
            // An Int64 column holds ticks when the member's type name contains System.DateTime,
            // which includes a nullable DateTime.
            case DbType.Int64:
                if (memberDataMap?.MemberInfo is FieldInfo fieldInfo)
                {
                    isDateTime = fieldInfo.FieldType.ToString().Contains("System.DateTime");
                }
                else if (memberDataMap?.MemberInfo is PropertyInfo propInfo)
                {
                    isDateTime = propInfo.PropertyType.ToString().Contains("System.DateTime");
                }
                break;
            default:
            break;
        }
        if (isDateTime && value is DateTimeOffset dateTimeOffset)
        {
            value = dateTimeOffset.UtcTicks;
        }
        else if (isDateTime && value is TimeSpan timeSpan)
        {
            value = timeSpan.Ticks;
        }
        else if (isDateTime)
        {
            DateTime dateTime = Convert.ToDateTime(value);
            // ToUniversalTime treats an Unspecified kind as local time and leaves a Utc value
            // unchanged. For example, a local time of 10:00 at UTC+2 is stored as the ticks of
            // 08:00 UTC.
            dateTime = dateTime.ToUniversalTime();
            value = dateTime.Ticks;
        }
    }
    return value;
}

#endregion Private
}
}
