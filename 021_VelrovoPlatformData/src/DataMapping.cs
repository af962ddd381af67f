/*
 * Attributes mark a class with a table name and its public properties or fields with a column
 * type, a primary key and a foreign key. DataMapCache reads these once per type by reflection into
 * a ClassDataMapSettings that holds one MemberDataMapSettings per mapped member. The cached
 * settings are then used to build empty parameter lists, to find the key's sequence behaviour, and
 * to read and write member values on instances. Types without the class attribute are cached as
 * well.
 */
using System.Data;
using System.Reflection;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data;

/// <summary>
/// Inherited is true and GetTypeMapping asks for inherited attributes, so a subclass of a marked
/// class is mapped with the base class's table name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class DataMappedClassAttribute : Attribute
{
    public DataMappedClassAttribute(string tableName)
    {
        TableName = tableName;
    }

    public string TableName { get; set; }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class DataMapAttribute : Attribute
{
    public DataMapAttribute(DbType dbType)
    {
        DbType = dbType;
    }

    public string FieldName { get; set; } = "";
    public string ParameterName { get; set; } = "";
    public DbType DbType { get; set; }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class DataMapPKAttribute : Attribute
{
    /// <summary>
    /// Unless set otherwise, a key member is treated as database-generated: CreateParameterList
    /// gives it no parameter, and DbQuery.Execute writes the inserted id back into it.
    /// </summary>
    public SequenceType SequenceType { get; set; } = SequenceType.ReturnInsertedId;
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class DataMapFKAttribute : Attribute
{
    public DataMapFKAttribute(string referencedTable, string referencedField)
    {
        ReferencedTable = referencedTable;
        ReferencedField = referencedField;
    }

    public string ReferencedTable { get; set; }
    public string ReferencedField { get; set; }
}

internal class ClassDataMapSettings
{
    public DataMappedClassAttribute? ClassAttribute { get; set; }
    public List<MemberDataMapSettings> Mappings { get; set; } = null!;

    /// <summary>
    /// Takes the first mapped member carrying a primary key attribute, and gives NotASequence when
    /// there is none. A key attribute on a member without DataMapAttribute is not in Mappings, so
    /// it is never seen here.
    /// </summary>
    public SequenceType PkSequenceType =>
        Mappings.FirstOrDefault(m => m.PrimaryKey != null)?.PrimaryKey?.SequenceType ?? SequenceType.NotASequence;

    /// <summary>
    /// Builds one parameter per mapped member, each valued DBNull so that callers fill it in
    /// afterwards. Members whose key has any sequence type other than NotASequence get no
    /// parameter.
    /// </summary>
    public IEnumerable<IDataParameter> CreateParameterList(IDatabase database)
    {
        var parameters = new List<IDataParameter>();
        Mappings.Where(m => m.DataMap!.ParameterName != "")
            .ForEach(m =>
            {
                if (m.PrimaryKey == null || m.PrimaryKey.SequenceType == SequenceType.NotASequence)
                {
                    var p = database.CreateParameter();
                    p.ParameterName = m.DataMap!.ParameterName!;

                    switch (m.DataMap.DbType)
                    {
                        // Fix sqlite problem with date time parameter.
                        case DbType.Date:
                        case DbType.DateTime:
                        case DbType.Time:
                        case DbType.DateTime2:
                        case DbType.DateTimeOffset:
                            // Date and time members travel as Int64, matching ToDataHolder, which
                            // reads Int64 ticks back into DateTime, DateTimeOffset or TimeSpan.
                            p.DbType = DbType.Int64;
                            break;
                        default:
                            p.DbType = m.DataMap.DbType;
                            break;
                    }

                    p.Value = DBNull.Value;
                    parameters.Add(p);
                }
            });
        return parameters;
    }
}

internal class MemberDataMapSettings
{
    public MemberInfo? MemberInfo { get; set; }
    public DataMapAttribute? DataMap { get; set; }
    public DataMapFKAttribute? ForeignKey { get; set; }
    public DataMapPKAttribute? PrimaryKey { get; set; }
    public MethodInfo? SetMethod { get; set; }
    public MethodInfo? GetMethod { get; set; }

    /// <summary>
    /// Unwraps Nullable first because Convert.ChangeType cannot target a Nullable type. For
    /// example, a long 5 written to an int? property becomes int 5. Null passes through unchanged,
    /// and a property without a setter is left as it is.
    /// </summary>
    public void Set<TInstance, TValue>(TInstance instance, TValue value)
    {
        if (MemberInfo is PropertyInfo prop && SetMethod != null)
        {
            var propertyType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
            var convertedValue = value == null ? null : Convert.ChangeType(value, propertyType);
            SetMethod.Invoke(instance, [convertedValue]);
        }
        else if (MemberInfo is FieldInfo field)
        {
            var fieldType = Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
            var convertedValue = value == null ? null : Convert.ChangeType(value, fieldType);
            field.SetValue(instance, convertedValue);
        }
    }

    public object? Get<T>(T instance)
    {
        if (MemberInfo is PropertyInfo prop && GetMethod != null)
        {
            return GetMethod.Invoke(instance, null);
        }

        if (MemberInfo is FieldInfo field)
        {
            return field.GetValue(instance);
        }

        return null;
    }
}

internal static class DataMapCache
{
    internal static readonly Cache<ClassDataMapSettings> cache = new();

    /// <summary>
    /// On a cache hit the cached settings are returned. Otherwise the class attribute and the
    /// public properties and fields are read, and the result is cached under a key built from the
    /// type's full name. A type without DataMappedClassAttribute is cached too, with a null
    /// ClassAttribute, and every lookup for it returns null.
    /// </summary>
    internal static ClassDataMapSettings? GetTypeMapping(Type type)
    {
        var typeName = type.FullName!;
        var key = $".ClassDataMapSetting.{typeName}";
        var classDataMap = cache.Get(key);
        if (classDataMap != null)
        {
            return classDataMap.ClassAttribute == null ? null : classDataMap;
        }

        classDataMap = new ClassDataMapSettings();
        var attributes = type.GetCustomAttributes(typeof(DataMappedClassAttribute), true);

        if (attributes?.Length > 0)
        {
            classDataMap.ClassAttribute = (DataMappedClassAttribute)attributes[0];
            classDataMap.Mappings = new List<MemberDataMapSettings>();
            var dataMapType = typeof(DataMapAttribute);
            var dataMapFKType = typeof(DataMapFKAttribute);
            var dataMapPKType = typeof(DataMapPKAttribute);

            // Define a function to handle common logic
            Func<MemberDataMapSettings, MemberInfo, bool> processMember =
                (MemberDataMapSettings settings, MemberInfo member) =>
                {
                    // Only DataMapAttribute makes a member mapped. Key attributes found on an
                    // unmapped member go into settings that are then discarded.
                    var isMapped = false;
                    if (Attribute.IsDefined(member, dataMapType))
                    {
                        settings.MemberInfo = member;
                        settings.DataMap = (DataMapAttribute)Attribute.GetCustomAttribute(member, dataMapType)!;
                        // The defaults are written into the attribute instance kept in the cached
                        // settings, so later readers see the filled names.
                        if (string.IsNullOrEmpty(settings.DataMap.FieldName)) settings.DataMap.FieldName = member.Name;
                        if (string.IsNullOrEmpty(settings.DataMap.ParameterName))
                            settings.DataMap.ParameterName = "@" + member.Name;
                        isMapped = true;
                    }

                    if (Attribute.IsDefined(member, dataMapFKType))
                    {
                        settings.ForeignKey = (DataMapFKAttribute)Attribute.GetCustomAttribute(member, dataMapFKType)!;
                    }

                    if (Attribute.IsDefined(member, dataMapPKType))
                    {
                        settings.PrimaryKey = (DataMapPKAttribute)Attribute.GetCustomAttribute(member, dataMapPKType)!;
                    }

                    return isMapped;
                };

            // Process properties
            foreach (var member in type.GetProperties())
            {
                var settings = new MemberDataMapSettings();
                if (processMember(settings!, member))
                {
                    // Read-only and write-only properties are still mapped. The missing accessor
                    // stays null, and Set or Get then does nothing or returns null.
                    settings!.SetMethod = member is { CanWrite: true } ? member.SetMethod : null;
                    settings.GetMethod = member is { CanRead: true } ? member.GetMethod : null;
                    classDataMap.Mappings.Add(settings);
                }
            }

            // Process fields
            foreach (var member in type.GetFields())
            {
                var settings = new MemberDataMapSettings();
                if (processMember(settings!, member)) classDataMap.Mappings.Add(settings);
            }
        }

        cache.AddOrUpdate(key, classDataMap, -1);
        return classDataMap.ClassAttribute == null ? null : classDataMap;
    }
}
