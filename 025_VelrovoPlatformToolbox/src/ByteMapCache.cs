/*
 * Builds and caches, per type, the member list that ByteStream.PutMappedObject and GetMappedObject
 * serialize. GetTypeMapping reflects over a type marked with ByteMappedClassAttribute and collects
 * the public properties and fields that either carry ByteMapAttribute or whose type is itself a
 * mapped class. For plain members, BuildStreamMethodNames derives a ByteStream method name from
 * the member type, and FindStreamMethod resolves it to a Get and a Put MethodInfo. Resolved
 * methods and whole class mappings are held in static caches shared by every ByteStream, so
 * reflection runs once per method name or type key.
 */
using System.Reflection;

namespace Velrovo.Platform.Toolbox;

internal static class ByteMapCache
{
    /// <summary>
    /// Keyed by ".ByteStreamMethod=" plus the ByteStream method name; filled only by
    /// FindStreamMethod.
    /// </summary>
    internal static readonly Cache<MethodInfo> methodCache = new();
    /// <summary>
    /// Keyed by the type's full name, with "@" and the parent type's full name appended when a
    /// parent is given; only mappings built for attributed types are stored.
    /// </summary>
    internal static readonly Cache<ClassByteMapSettings> classCache = new();
    /// <summary>
    /// Maps CLR type names to the fragment used in ByteStream method names, so Int32 becomes Int
    /// and an int member resolves to GetInt/PutInt; names not listed, such as Byte, Char, Double,
    /// String or DateTime, are used unchanged.
    /// </summary>
    private static Dictionary<string, string> typeTranslator = new Dictionary<string, string>()
        { { "Boolean", "Bool" }, { "Int16", "Short" }, { "UInt16", "UShort" },
          { "Int32", "Int" }, { "UInt32", "UInt" }, { "Int64", "Long" }, { "UInt64", "ULong" },
          { "Single", "Float" } };

/*------------------------------------------------------------------------------------------------*/
    private static MethodInfo FindStreamMethod(string methodName, MemberByteMapSettings settings)
    {
        string cacheKey = ".ByteStreamMethod=" + methodName;
        MethodInfo rv = methodCache.Get(cacheKey);

        // On a cache miss the method is looked up by name; an overloaded name such as PutString or
        // GetArrayOfStrings makes GetMethod throw AmbiguousMatchException, handled below.
        if (rv == null)
        {
            try
            {
                rv = typeof(ByteStream).GetMethod(methodName);
            }
            catch (AmbiguousMatchException)
            {
                // Picks the overload by parameter count: one for the value when the name starts
                // with Put, one for the array count width when the member is a collection, one for
                // the string length width when it is a string. PutArrayOfStrings needs 3,
                // selecting (array, int, int) over the Encoding overload; GetString needs 1,
                // selecting GetString(int). This relies on IsCollection and IsString already being
                // set on settings.
                rv = typeof(ByteStream).GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(mi => (mi.Name == methodName) && (mi.GetParameters().Length ==
                        ((methodName.StartsWith("Put") ? 1 : 0) + (settings.IsCollection ? 1 : 0) +
                         (settings.IsString ? 1 : 0))));
            }

            Validate.IsNotNull("ByteStream[MethodInfo:" + methodName + "]", rv,
                "FindStreamMethod");
            methodCache.AddOrUpdate(cacheKey, rv);
        }

        return rv;
    }

/*------------------------------------------------------------------------------------------------*/
    private static void BuildStreamMethodNames(MemberByteMapSettings settings, Type type)
    {
        string method = "";
        // Nullable<T> is unwrapped first, so an int? member maps to the same GetInt/PutInt pair as
        // int.
        string name = (Nullable.GetUnderlyingType(type) ?? type).Name;
        // A "[" in the name marks an array and a backtick marks a generic type; either makes the
        // member a collection.
        settings.IsCollection = name.Contains("[") || name.Contains("`");

        if (settings.IsCollection)
        {
            method += "ArrayOf";

            if (name.Contains("[]"))
            {
                // For arrays the element name is the part before "[]", so Int32[] gives Int32.
                name = name.Substring(0, name.IndexOf("[]"));
            }
            else
            {
                // For generic collections the first type argument supplies the element name, so
                // List<string> gives String.
                name = type.GenericTypeArguments[0].Name;
            }
        }

        if (typeTranslator.ContainsKey(name))
        {
            name = typeTranslator[name];
        }

        method += name;
        // Tested after translation; String is not in the table, so a string or string[] member
        // keeps "String" and is flagged as a string.
        settings.IsString = name == "String";

        if (settings.IsCollection)
        {
            // Collection names are pluralized: int[] becomes ArrayOfInts, giving GetArrayOfInts
            // and PutArrayOfInts; string[] becomes ArrayOfStrings.
            method += "s";
        }

        // Resolved only after IsCollection and IsString are set, because FindStreamMethod uses
        // both flags to choose between overloads.
        settings.StreamGetMethod = FindStreamMethod("Get" + method, settings);
        settings.StreamPutMethod = FindStreamMethod("Put" + method, settings);
    }

/*------------------------------------------------------------------------------------------------*/
    private static bool IsCollectionType(Type type)
    {
        // Same array/generic name test as BuildStreamMethodNames, applied to nested mapped class
        // members.
        string name = type.Name;
        return name.Contains("[") || name.Contains("`");
    }

/*------------------------------------------------------------------------------------------------*/
    private static ClassByteMapSettings? ExamineType(MemberInfo info, Type type, Type parent)
    {
        ClassByteMapSettings? rv = null;
        var cbType = typeof(ByteMappedClassAttribute);
        var et = type.GetElementType() ?? type; // actual type of array and type if not array

        // A member counts as a nested mapped class when its type, or its array element type,
        // carries ByteMappedClassAttribute; a member whose type equals the containing type is
        // excluded, so a type is not treated as nested in itself. Otherwise null is returned.
        if (Attribute.IsDefined(et, cbType) && (type != parent))
        {
            rv = new ClassByteMapSettings();
            rv.IsCollection = IsCollectionType(type);
            rv.ClassAttribute = (ByteMappedClassAttribute)Attribute.GetCustomAttribute(et, cbType);
            rv.MemberInfo = info;
        }

        return rv;
    }

/*------------------------------------------------------------------------------------------------*/
    internal static ClassByteMapSettings? GetTypeMapping(Type type, Type? parent = null)
    {
        string name = type.FullName;
        string fname = parent?.FullName ?? "";
        string cacheKey = ".ClassByteMapSetting." + name + (fname == "" ? "" : "@" + fname);
        ClassByteMapSettings? rv = classCache.Get(cacheKey);

        if (rv != null)
        {
            // A cached entry is only handed out when it carries a class attribute.
            return rv.ClassAttribute == null ? null : rv;
        }

        // Inherited ByteMappedClassAttribute instances count (inherit is true); the first one
        // returned is used.
        object[] attrs = type.GetCustomAttributes(typeof(ByteMappedClassAttribute), true);

        if ((attrs?.Length ?? 0) > 0)
        {
            rv = new ClassByteMapSettings();
            rv.ClassAttribute = (ByteMappedClassAttribute)attrs[0];
            rv.Mappings = new List<MemberByteMapSettings>();
            var byteMap = typeof(ByteMapAttribute);

            // Only public properties are scanned; one is kept when it has ByteMapAttribute or is a
            // nested mapped class.
            foreach (PropertyInfo info in type.GetProperties())
            {
                MemberByteMapSettings? mapping = ExamineType(info, info.PropertyType, type);

                if (Attribute.IsDefined(info, byteMap))
                {
                    if (mapping == null)
                    {
                        mapping = new MemberByteMapSettings();
                    }

                    mapping.ByteMap =
                        (ByteMapAttribute)Attribute.GetCustomAttribute(info, byteMap);

                    // Nested mapped classes get no stream methods; ByteStream handles them
                    // recursively through the generic mapped-object methods.
                    if (mapping is not ClassByteMapSettings)
                    {
                        BuildStreamMethodNames(mapping, info.PropertyType);
                    }

                    // A property without a getter cannot supply a value and one without a setter
                    // cannot receive one, so the matching method is cleared; PutMappedObject
                    // writes nothing for a null StreamPutMethod and GetMappedObject reads nothing
                    // for a null StreamGetMethod.
                    if (!info.CanRead)
                    {
                        mapping.StreamPutMethod = null;
                    }

                    if (!info.CanWrite)
                    {
                        mapping.StreamGetMethod = null;
                    }
                }

                if (mapping != null)
                {
                    mapping.MemberInfo = info;
                    rv.Mappings.Add(mapping);
                }
            }

            // Public fields are scanned the same way, without the getter/setter checks.
            foreach (FieldInfo info in type.GetFields())
            {
                MemberByteMapSettings? mapping = ExamineType(info, info.FieldType, type);

                if (Attribute.IsDefined(info, byteMap))
                {
                    if (mapping == null)
                    {
                        mapping = new MemberByteMapSettings();
                    }

                    mapping.ByteMap =
                        (ByteMapAttribute)Attribute.GetCustomAttribute(info, byteMap);

                    if (mapping is not ClassByteMapSettings)
                    {
                        BuildStreamMethodNames(mapping, info.FieldType);
                    }
                }

                if (mapping != null)
                {
                    mapping.MemberInfo = info;
                    rv.Mappings.Add(mapping);
                }
            }
        }

        if (rv != null)
        {
            // Types without ByteMappedClassAttribute leave rv null and are not cached, so each
            // call for them reflects again.
            classCache.AddOrUpdate(cacheKey, rv);
        }

        return rv?.ClassAttribute == null ? null : rv;
    }
}
