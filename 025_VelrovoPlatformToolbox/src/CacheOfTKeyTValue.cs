using System;
using System.Collections.Generic;


namespace Velrovo.Platform.Toolbox
{
	/// <summary>
	/// Thread-safe key/value cache whose entries may expire after a number of seconds.
	/// </summary>
	public class Cache<TKey, TValue> : IDisposable
	{
		private class Entry
		{
			public TValue Value;
			public int Seconds;
			public bool Sliding;
			public DateTime Expires;
		}

		private readonly Dictionary<TKey, Entry> items = new Dictionary<TKey, Entry>();

		/// <summary>
		/// Adds or replaces the value of a key. With seconds &gt; 0 the entry expires after that time;
		/// with sliding set, each read starts that time anew.
		/// </summary>
		public void AddOrUpdate(TKey key, TValue value, int seconds = -1, bool sliding = false)
		{
			lock (items)
			{
				items[key] = new Entry
				{
					Value = value,
					Seconds = seconds,
					Sliding = sliding,
					Expires = seconds > 0 ? DateTime.UtcNow.AddSeconds(seconds) : DateTime.MaxValue
				};
			}
		}

		/// <summary>
		/// Gets the value of a key, or the default value when it is missing or expired.
		/// </summary>
		public TValue Get(TKey key)
		{
			TryGet(key, out TValue value);
			return value;
		}

		public bool TryGet(TKey key, out TValue value)
		{
			lock (items)
			{
				if (key != null && items.TryGetValue(key, out Entry entry))
				{
					if (entry.Expires > DateTime.UtcNow)
					{
						if (entry.Sliding && entry.Seconds > 0)
							entry.Expires = DateTime.UtcNow.AddSeconds(entry.Seconds);
						value = entry.Value;
						return true;
					}
					items.Remove(key);
				}
			}
			value = default(TValue);
			return false;
		}

		public bool Exists(TKey key)
		{
			return TryGet(key, out _);
		}

		public void Dispose()
		{
			lock (items)
			{
				items.Clear();
			}
		}
	}
}
