/*
 * Copies one DataRow into a new instance of a mapped type, matching each column to a member by its
 * mapped field name without regard to case. Int64 tick values for date and time members are turned
 * back into DateTime, DateTimeOffset or TimeSpan before they are set. This mirrors
 * CreateParameterList, which sends those types as Int64.
 */
using System.Data;
using System.Reflection;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data;

public static class DataRowExtensions
{
    public static T ToDataHolder<T>(this DataRow dataRow) where T : IDataHolder, new()
    {
        Validate.IsNotNull("dataRow", dataRow, nameof(ToDataHolder));
        var result = new T();
        // This is null when T has no DataMappedClassAttribute, and the following check rejects
        // that case.
        var mapping = DataMapCache.GetTypeMapping(result.GetType())!;
        Validate.IsNotNull("classDataMap", mapping, "ToDataHolder");
        foreach (DataColumn col in dataRow.Table.Columns)
        {
            var columnName = col.ColumnName;
            // A column with no matching mapped member gives null here and is skipped by the
            // null-conditional Set below.
            var member = mapping!.Mappings.FirstOrDefault(m =>
                m.DataMap!.FieldName.Equals(columnName, StringComparison.OrdinalIgnoreCase));
            var value = !dataRow.IsNull(columnName) ? dataRow[columnName] : null;

            // Sqlite type does not exist, so a conversion is needed if no DateTime property or field is used
            if (value != null)
            {
                var mustConvert = false;
                switch (member?.DataMap?.DbType)
                {
                    case DbType.Date:
                    case DbType.DateTime:
                    case DbType.Time:
                    case DbType.DateTime2:
                    case DbType.DateTimeOffset:
                        mustConvert = true;
                        break;
                    // SQLite has only Int64, so a DateTime member can be stored as Int64 too.
                    case DbType.Int64:
                        // This also covers members typed DateTimeOffset or Nullable of DateTime,
                        // since their type names contain System.DateTime. TimeSpan members mapped
                        // as Int64 are not converted.
                        if (member?.MemberInfo is FieldInfo)
                            mustConvert = ((FieldInfo)member?.MemberInfo!).FieldType.ToString()
                                .Contains("System.DateTime");
                        else if (member?.MemberInfo is PropertyInfo)
                            mustConvert = ((PropertyInfo)member?.MemberInfo!).PropertyType.ToString()
                                .Contains("System.DateTime");
                        break;
                }

                if (mustConvert)
                {
                    // Ticks are read as UTC and turned into local time, except for TimeSpan, where
                    // 36000000000 ticks give one hour.
                    var ticks = Convert.ToInt64(value);
                    var memberType = member?.MemberInfo is FieldInfo fieldInfo
                        ? fieldInfo.FieldType
                        : (member?.MemberInfo as PropertyInfo)?.PropertyType;
                    if (memberType != null)
                        memberType = Nullable.GetUnderlyingType(memberType) ?? memberType;
                    if (memberType == typeof(DateTimeOffset))
                        value = new DateTimeOffset(new DateTime(ticks, DateTimeKind.Utc).ToLocalTime());
                    else if (memberType == typeof(TimeSpan))
                        value = new TimeSpan(ticks);
                    else
                        value = new DateTime(ticks, DateTimeKind.Utc).ToLocalTime();
                }
            }

            member?.Set(result, value);
        }

        return result;
    }
}
