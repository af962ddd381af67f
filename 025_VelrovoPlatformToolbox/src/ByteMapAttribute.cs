using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace Velrovo.Platform.Toolbox
{
    /// <summary>
    /// Attribute to mark classes and interfaces as mappable to byte streams
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public class ByteMappedClassAttribute : Attribute
    {
    }

    /// <summary>
    /// Attribute to mark members to map to byte streams explicitly
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple =false, Inherited = true)]
    public class ByteMapAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the number of bytes an array may encode it's length in
        /// </summary>
        /// <remarks>
        /// Defaults to 2 to encode a total of 65535 items max
        /// </remarks>
        public int ArrayEncodingLength { get; set; } = 2;

        /// <summary>
        /// Gets or sets the number of bytes a string may encode it's length in
        /// </summary>
        /// <remarks>
        /// Defaults to 2 to encode a total of 65535 items max
        /// </remarks>
        public int StringEncodingLength { get; set; } = 2;

        /// <summary>
        /// Initializes an instance of the ByteMap attribute
        /// </summary>
        /// <param name="index">The index of this member in the mapped type</param>
        public ByteMapAttribute(int index)
        {
            // Index sets the order in which members are mapped; nothing here checks that indexes
            // are unique.
            Index = index;
        }

        /// <summary>
        /// Gets or sets the index (the order) of mapped members in the mapped type
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// Helper class to cache member settings
    /// </summary>
    internal class ClassByteMapSettings : MemberByteMapSettings
    {
        /// <summary>
        /// The member information from reflection
        /// </summary>
        public ByteMappedClassAttribute ClassAttribute { get; set; } = null;

        /// <summary>
        /// List of property or field infos to use
        /// </summary>
        public List<MemberByteMapSettings> Mappings { get; set; }
    }

    /// <summary>
    /// Helper class to cache member settings
    /// </summary>
    internal class MemberByteMapSettings
    {
        /// <summary>
        /// The member information from reflection
        /// </summary>
        public MemberInfo MemberInfo { get; set; }

        /// <summary>
        /// The ByteMap attribute for a member
        /// </summary>
        public ByteMapAttribute ByteMap {get; set; }

        /// <summary>
        /// The method for writing a members value to a stream
        /// </summary>
        public MethodInfo StreamPutMethod { get; set; }

        /// <summary>
        /// The method for reading a members value from a stream
        /// </summary>
        public MethodInfo StreamGetMethod { get; set; }

        /// <summary>
        /// Indicates whether a member is a string type
        /// </summary>
        public bool IsString { get; set; }

        /// <summary>
        /// Indicates whether a member is a collection type
        /// </summary>
        public bool IsCollection { get; set; }
    }
}
