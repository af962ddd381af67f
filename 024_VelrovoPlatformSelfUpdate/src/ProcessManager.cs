using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Velrovo.Platform.Logging;
using Log = Velrovo.Platform.Logging.Log;
using System.Windows.Forms;

namespace Velrovo.Platform.SelfUpdate
{
	/// <summary>
	/// Provides functions to manage user running the targeted application.
	/// </summary>
	internal class ProcessManager : IProcessManager
	{
		readonly object runningAppProcessesLock = new object();

		string exeName;
		string fullExePathLowerCase;
		/// <summary>
		/// Filled by CountAppProcesses and replaced as a whole under the lock; readers take a copy.
		/// </summary>
		List<Process> runningAppProcesses = new List<Process>();
		/// <summary>
		/// Wakes the wait loop early when waiting is aborted or the object is disposed.
		/// </summary>
		AutoResetEvent? sleeper = new AutoResetEvent(false);

		bool quitWaiting = false;

		/// <summary>
		/// Get the running processes.
		/// </summary>
		/// <returns></returns>
		private List<Process> GetRunningProcessClone()
		{
			lock (runningAppProcessesLock)
			{
				return new List<Process>(runningAppProcesses);
			}
		}

		#region IDisposable Support
		readonly object thisLock = new object();
		bool disposedValue;
		#endregion

		public event EventHandler? EnterWaitLoop;
		protected virtual void OnEnterWaitLoop(EventArgs e)
		{
			EnterWaitLoop?.Invoke(this, e);              
		}
		public event EventHandler? Aborted;
		protected virtual void OnAborted(EventArgs e)
		{
			Aborted?.Invoke(this, e);
		}

		/// <summary>
		/// Call first to check if there are any running instances.
		/// </summary>
		/// <param name="appBinFolder"></param>
		/// <param name="exeName"></param>
		public void Connect(string appBinFolder, string exeName)
		{
			Log.Info(GetType().Name + " starting" + ((exeName == "") ? "" : " for " + exeName) + ".");

			this.exeName = exeName;
			fullExePathLowerCase = Path.Combine(appBinFolder, exeName).ToLower();
		}

		/// <summary>
		/// Wait until process is closed by user.
		/// Important: Trigger the waiting first, then wait.
		/// </summary>
		/// <param name="silent">Do not wait, just try to kill the process.</param>
		/// <returns>True, if process has been quit. False, if user aborted.</returns>
		public bool WaitForProcessQuit(bool silent)
        {
			// Counting first fills runningAppProcesses, which TryToKillAppProcesses works from.
			int runningCount = CountAppProcesses();

			if (silent)
			{
				int numTries = 0;
				bool couldBeKilled = TryToKillAppProcesses();
                // Up to 5 rechecks one second apart, so silent mode gives up after about 5
                // seconds.
                while ((numTries++ < 5) && !couldBeKilled)
                {
                    Thread.Sleep(1000);
					couldBeKilled = (CountAppProcesses() == 0);
                }
				return couldBeKilled;
			}

			if (runningCount > 0)
			{
				OnEnterWaitLoop(EventArgs.Empty);
			}

			// Windows eat messages of other processes: So we have to loop
			while(!quitWaiting && (runningCount > 0))
			{
                // Polls once a second; Set from AbortWaitingForProcessQuit or Dispose ends the
                // wait early.
                sleeper.WaitOne(1000);
                runningCount = CountAppProcesses();
			}
			// False when the wait was aborted while instances were still running.
			return (runningCount == 0);
		}

		/// <summary>
		/// Counts the running instances.
		/// </summary>
		private int CountAppProcesses()
		{
			// With no exe name, nothing is counted and the wait returns right away.
			if (exeName.Trim() == "")
			{
				return 0;
			}
			// ProcessName has no extension. The full path compared below excludes same-named
			// programs in other folders.
			string name = exeName.Trim().Replace(".exe", "").ToLower();
			Process[] processes = Process.GetProcesses();
			List<Process> newList = new List<Process>();
			foreach (Process p in processes)
			{
				try
				{
					// MainModule can throw for processes without access; these are skipped by the
					// catch.
					if ((p.ProcessName.ToLower() == name) && (p.MainModule.FileName.ToLower() == fullExePathLowerCase))
					{
						newList.Add(p);
					}
				}
				catch
				{
					//if we don't have the necessary rigths to find the modulename, it's probably not the right process
				}
			}

			int num;
			lock (runningAppProcessesLock)
			{
				runningAppProcesses = newList;
				num = runningAppProcesses.Count;
			}
			return num;
		}

		public bool TryToKillAppProcesses()
		{
            // Works from the list of the last count; processes started since then are not killed.
            foreach (Process p in GetRunningProcessClone())
			{
				try
				{
					p.Kill();
				}
				catch
				{
					// The first failed kill ends the attempt; remaining processes are left alone.
					return false;
				}
			}
			return (CountAppProcesses() == 0);
		}


		/// <summary>
		/// Stop looping in WaitForProcessQuit method.
		/// </summary>
		public void AbortWaitingForProcessQuit()
		{
			// The flag is set before waking the sleeper so the loop sees it on its next check.
			quitWaiting = true;
            sleeper.Set();
            OnAborted(EventArgs.Empty);
		}

		#region IDisposable Support

		protected virtual void Dispose(bool disposing)
		{
			lock (thisLock)
			{
				if (!disposedValue)
				{
					if (disposing)
					{
						Log.Debug(GetType().Name + " disposing.");

						quitWaiting = true;
						if (sleeper != null)
						{
							sleeper.Set();
							// Gives a thread woken from WaitOne a moment before the handle is
							// disposed.
							Thread.Sleep(1);
							sleeper.Dispose();
							sleeper = null;
						}

						Log.Info(GetType().Name + " exiting.");
					}
					disposedValue = true;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion
	}
}
