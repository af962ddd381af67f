using System;
using System.Collections.Generic;


namespace Velrovo.Platform.Toolbox
{
	/// <summary>
	/// Provides extensions of <see cref="IEnumerable{T}"/>.
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Runs the action for each element of the sequence.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (T item in source)
				action(item);
		}

		/// <summary>
		/// Joins the elements' strings with the separator.
		/// </summary>
		public static string ToFlatString<T>(this IEnumerable<T> source, string separator)
		{
			return string.Join(separator, source);
		}
	}
}
