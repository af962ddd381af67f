/*
 * Maps every row of a table, in row order, into a new list of mapped instances through
 * ToDataHolder; an empty table gives an empty list.
 */
using System.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data;

public static class DataTableExtensions
{
    public static IEnumerable<T> ToDataHolders<T>(this DataTable dataTable) where T : IDataHolder, new()
    {
        Validate.IsNotNull("dataTable", dataTable, nameof(ToDataHolders));
        Validate.IsNotNull("dataTable.Rows", dataTable.Rows, nameof(ToDataHolders));
        var result = new List<T>();
        foreach (DataRow row in dataTable.Rows) result.Add(row.ToDataHolder<T>());
        return result;
    }
}
