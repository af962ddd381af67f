/*
 * Runs a single background thread that takes items from a locked queue one at a time and raises
 * ProcessItem for each on that thread. Any thread can add items, which signals a manual-reset
 * event to wake the worker. The worker raises QueueEmpty when it takes the last item, and Clear
 * raises it on the caller's thread. After Close, new items are ignored and the worker drains what
 * is left before its loop ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Velrovo.Platform.Toolbox;

/// <summary>
/// This class creates a background thread that monitors a queue of
/// data items. When data items are added from other threads, the
/// ProcessItem event is fired with the data item from another thread.
/// </summary>
public class WorkerQueue<T> : IDisposable where T : class
{
	/// <summary>
	/// The worker starts immediately, so a handler passed here is attached before any item can be
	/// processed; the thread name joins the runtime type name and the calling member's name.
	/// </summary>
	public WorkerQueue(ItemEventHandler<T>? itemProcessor = null, [CallerMemberName] string caller = "")
	{
		if (itemProcessor != null) ProcessItem += itemProcessor;

		worker = new Thread(Run)
					 {
						 Name = this.GetType().Name + "_" + caller
					 };
		worker.Start();
	}

	private bool disposed;
	private Thread? worker;
	private bool quitNow;
	private readonly Queue<T> itemQueue = new();
	private readonly ReaderWriterLockSlim locker = new();
	/// <summary>
	/// Manual-reset, so it stays signaled until the worker or Clear resets it; after Close it is
	/// never reset, so the worker no longer blocks.
	/// </summary>
	private readonly ManualResetEvent queueWaiter = new(false);

	public event ItemEventHandler<T>? ProcessItem;
	protected virtual void OnProcessItem(ItemEventArgs<T> e) => ProcessItem?.Invoke(this, e);

	public event EventHandler? QueueEmpty;
	protected virtual void OnQueueEmpty(EventArgs e) => QueueEmpty?.Invoke(this, e);

	#region IDisposable Members

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Close runs at most once, and only on the explicit Dispose path, not during finalization.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (!disposed)
		{
			if (disposing)
				Close();
		}
		disposed = true;
	}

	#endregion IDisposable Members

	/// <summary>
	/// The thread is not joined, so Close returns while the worker may still be draining queued
	/// items.
	/// </summary>
	public void Close()
	{
		// tell the thread to quit
		locker.EnterWriteLock();
		try
		{
			quitNow = true;
		}
		finally
		{
			locker.ExitWriteLock();
		}

		// let it pump through any existing calls
		queueWaiter.Set();

		// throw away the worker object
		worker = null;
	}

	public void Enqueue(T item)
	{
		Validate.IsNotNull(nameof(item), item, nameof(Enqueue));

		// Once Close has set quitNow, items are silently dropped rather than queued.
		if (!quitNow)
		{
			// add the item
			locker.EnterWriteLock();
			try
			{
				this.itemQueue.Enqueue(item);
				queueWaiter.Set();
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}
	}

	public void EnqueueUnique(T item)
	{
		Validate.IsNotNull(nameof(item), item, nameof(EnqueueUnique));

		if (!quitNow)
		{
			// add the item
			locker.EnterWriteLock();
			try
			{
				// Contains only sees items still waiting, so an item the worker has already
				// dequeued can be queued again.
				if (!this.itemQueue.Contains(item))
				{
					this.itemQueue.Enqueue(item);
					queueWaiter.Set();
				}
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}
	}

	public void Enqueue(IEnumerable<T> items)
	{
		Validate.IsNotNull(nameof(items), items, nameof(Enqueue));
		// The sequence must hold at least one item.
		Validate.IsTrue(nameof(items), items.Any(), nameof(Enqueue));

		if (!quitNow)
		{
			// add the items
			locker.EnterWriteLock();
			try
			{
				items.ForEach(i => this.itemQueue.Enqueue(i));
				queueWaiter.Set();
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}
	}

	public void EnqueueUnique(IEnumerable<T> items)
	{
		Validate.IsNotNull(nameof(items), items, nameof(EnqueueUnique));
		Validate.IsTrue(nameof(items), items.Any(), nameof(EnqueueUnique));

		if (!quitNow)
		{
			// add the items
			locker.EnterWriteLock();
			try
			{
				items.Where(i => !itemQueue.Contains(i))
					 .ForEach(i => this.itemQueue.Enqueue(i));
				queueWaiter.Set();
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}
	}

	public int Length
	{
		get
		{
			int n;
			locker.EnterReadLock();
			try
			{
				n = itemQueue.Count;
			}
			finally
			{
				locker.ExitReadLock();
			}
			return n;
		}
	}

	public bool IsEmpty => Length == 0;

	public void Clear()
	{
		locker.EnterWriteLock();
		try
		{
			this.itemQueue.Clear();
			// While quitting, the event is left signaled so the worker can still leave its wait
			// and exit.
			if (!quitNow) queueWaiter.Reset();
		}
		finally
		{
			locker.ExitWriteLock();
		}

		OnQueueEmpty(EventArgs.Empty);
	}

	private void Run()
	{
		// monitor the queue
		T? item = null;
		// After Close the loop continues until the queue is empty, so items queued earlier still
		// get processed.
		while (!quitNow || (Length > 0))
		{
			bool empty = false;

			// is there anything queued?
			locker.EnterUpgradeableReadLock();
			try
			{
				if (itemQueue.Count > 0)
				{
					locker.EnterWriteLock();
					try
					{
						// Checked again under the write lock so the dequeue still finds an item
						// after the upgrade.
						if (itemQueue.Count > 0)
						{
							item = itemQueue.Dequeue();
							// Resetting while quitting would leave the worker blocked on WaitOne
							// with nothing left to signal it.
							if (!quitNow && (itemQueue.Count == 0))
							{
								queueWaiter.Reset();
								empty = true;
							}
						}
					}
					finally
					{
						locker.ExitWriteLock();
					}
				}
			}
			finally
			{
				locker.ExitUpgradeableReadLock();
			}

			// The handler runs outside the lock, so it can enqueue more items without deadlocking.
			if (item != null)
			{
				// do it
				OnProcessItem(item);
			}
			item = null;

			if (empty) OnQueueEmpty(EventArgs.Empty);

			// wait for more to be queued
			queueWaiter.WaitOne();
		}
	}
}
