/*
 * Distinguishes seven statement kinds: plain SQL or stored procedure, by result shape.
 */
namespace Velrovo.Platform.Data;

internal enum DbQueryType
{
    SqlCreateAlterOrDropObject,
    SqlInsertUpdateOrDeleteRows,
    SqlSelectRows,
    SqlSelectSingleField,
    StoredProcedure,
    StoredProcedureSelectRows,
    StoredProcedureSelectSingleField
} 
