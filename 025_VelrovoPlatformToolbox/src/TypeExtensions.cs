using System;


namespace Velrovo.Platform.Toolbox
{
	/// <summary>
	/// Provides conversions based on <see cref="Type"/> type extensions.
	/// </summary>
	public static class TypeExtensions
	{
		public static bool IsNullable(this Type type)
		{
			// Reference types count as nullable even without nullable annotations.
			if (!type.IsValueType)
				return true; // ref-type
			if (Nullable.GetUnderlyingType(type) != null)
				return true; // Nullable<T>
			return false; // value-type
		}
	}
}
