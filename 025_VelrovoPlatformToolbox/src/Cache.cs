/*
 * Derives string-keyed variants of Cache<string, T> and exposes one lazily created shared instance
 * as Global.
 */
using System;


namespace Velrovo.Platform.Toolbox
{
	public class Cache<T> : Cache<string, T>
	{
	}

	public class Cache :  Cache<string, object>
	{
		private static Lazy<Cache> global = new Lazy<Cache>();

		public static Cache Global
		{
			get { return global.Value; }
		}
	}
}
