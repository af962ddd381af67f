/*
 * Keeps the most recent items up to a fixed capacity, overwriting the oldest once full, with every
 * public member guarded by one lock. next is the write slot, and after it first wraps,
 * haveOverflow makes logical index 0 map to next, the oldest item.
 */
using System;
using System.Collections.Generic;


namespace Velrovo.Platform.Toolbox
{
	public class RingBuffer<T>
	{
		private T[] buffer;
		private int next;
		private int usedSize;
		private bool haveOverflow;
		private readonly object thisLock = new object();

		public RingBuffer(int bufferSize)
		{
			buffer = new T[bufferSize];
		}

		public int Length
		{
			get
			{
				lock (thisLock)
					return haveOverflow ? buffer.Length : next;
			}
		}

		/// <summary>
		/// With capacity 4 after six adds, next is 2, so logical 0 reads slot 2 (the third item)
		/// and logical 3 reads slot 1 (the sixth item).
		/// </summary>
		private int ArrayIndexOf(int i)
		{
			lock (thisLock)
				return haveOverflow ? (next + i) % buffer.Length : i;
		}

		public T this[int index]
		{
			get
			{
				lock (thisLock)
				{
					if (usedSize == 0)
						throw new ArgumentOutOfRangeException($"this[{index}] not available. Ringbuffer is empty.");
					// The check compares the logical index with usedSize, before any wrap mapping.
					if (index < 0 || index >= usedSize)
						throw new ArgumentOutOfRangeException($"Index {index} out of range [0-{usedSize}].");
					return buffer[ArrayIndexOf(index)];
				}
			}
		}

		public void Add(T item)
		{
			lock (thisLock)
			{
				buffer[next++] = item;
				if (usedSize < buffer.Length)
					++usedSize;
				if (next == buffer.Length)
				{
					next = 0;
					haveOverflow = true;
				}
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			lock (thisLock)
				foreach (var item in items)
					this.Add(item);
		}

		public T[] Snapshot()
		{
			lock (thisLock)
			{
				T[] results = new T[haveOverflow ? buffer.Length : next];
				for (int i = 0; i < results.Length; ++i)
					results[i] = buffer[ArrayIndexOf(i)];
				return results;
			}
		}

		public bool Contains(T item)
		{
			lock (thisLock)
			{
				// Order does not matter here, so raw slots 0 to usedSize-1 are scanned; before
				// wrapping these are exactly the filled slots.
				for (int i = 0; i < usedSize; ++i)
					if ((item == null && buffer[i] == null) || (buffer[i] != null && buffer[i].Equals(item)))
						return true;
				return false;
			}
		}

		public void Clear()
		{
			lock (thisLock)
			{
				buffer = new T[buffer.Length];
				next = 0;
				usedSize = 0;
				haveOverflow = false;
			}
		}
	}
}
