using System;
using System.Collections;
using System.Threading;
using Rendavan.Beans;
using Rendavan.Commonscheduler;
using Rendavan.Egather;
using Rendavan.Engine;
using Rendavan.Engine.Task;
using Rendavan.Environment;
using Rendavan.Sdk.Event;
using Rendavan.Sdk.Exceptions;
using Rendavan.Util.Log;
using Telrevex.Commonscheduler;

namespace Rendavan.Sdk
{
	/// <summary>
	/// The engine's entry point. One instance runs at a time on this machine; it runs one task at
	/// a time, on the caller's thread, and returns copies of the updates it finds.
	/// </summary>
	public class SuSdk
	{
		private const string LOCK_NAME= "Rendavan.SuSdk";
		private const string EXECUTABLE= "Rendavan.exe";

		private static SuSdk instance= null;
		private static object instanceLock= new object();
		private static RendavanLogger logger= RendavanLogger.Instance;

		private Semaphore machineLock;
		private object taskLock= new object();
		private Task currentTask;
		private Task lastTask;
		private bool cancelled;
		private bool shutDown;
		private string applicationId;

		private SuSdk()
		{
			machineLock= new Semaphore(1, 1, LOCK_NAME);
			if(!machineLock.WaitOne(0))
				throw new AnotherInstanceRunningException("Another instance of " + EnvironmentManager.ProductName + " is running");
		}

		/// <summary>
		/// The instance; after ShutDownApplication a new one.
		/// </summary>
		public static SuSdk Instance
		{
			get
			{
				lock(instanceLock)
				{
					if(instance == null)
						instance= new SuSdk();
					return instance;
				}
			}
		}

		/// <summary>
		/// The application whose updates are searched for (the packages' TargetApps); null for all.
		/// </summary>
		public string ApplicationId
		{
			internal get { return applicationId; }
			set { applicationId= value; }
		}

		/// <summary>
		/// Starts the application again with the arguments of its last start.
		/// </summary>
		public static void RestartApplication()
		{
			System.Diagnostics.Process.Start(EnvironmentManager.InstallDirectory + EXECUTABLE, EnvironmentManager.Instance.LastLaunchedArgs);
		}

		private void Run(Task task)
		{
			lock(taskLock)
			{
				cancelled= false;
				currentTask= task;
				lastTask= task;
				try
				{
					task.StartExecution();
				}
				finally
				{
					currentTask= null;
				}
			}
		}

		private static Update[] Copies(IList updates)
		{
			Update[] copies= new Update[updates.Count];
			for(int i= 0; i < copies.Length; i++)
				copies[i]= ((Update)updates[i]).CloneUpdate();
			return copies;
		}

		public SystemProperties GetSystemProperties()
		{
			HelloTask task= new HelloTask();
			Run(task);
			return (SystemProperties)task.Response[0];
		}

		/// <summary>
		/// The updates that apply to this machine: the new ones as PICK_LIST, and those deferred
		/// or declined before; none after a cancel.
		/// </summary>
		public Update[] GetApplicableUpdates()
		{
			ApplicableUpdatesTask task= new ApplicableUpdatesTask();
			Run(task);
			return cancelled ? new Update[0] : Copies(task.Response);
		}

		/// <summary>
		/// Downloads the installers of both lists, installs toInstall in its order and defers
		/// toDefer; returns both, with their new statuses.
		/// </summary>
		public Update[] InstallUpdates(Update[] toInstall, Update[] toDefer)
		{
			InstallUpdatesTask task= new InstallUpdatesTask();
			task.Request= new ArrayList(toInstall == null ? new Update[0] : toInstall);
			task.Deferred= new ArrayList(toDefer == null ? new Update[0] : toDefer);
			Run(task);
			return Copies(task.Response);
		}

		/// <summary>
		/// Installs updates whose installers were downloaded before, without downloading.
		/// </summary>
		public Update[] InstallDeferredUpdates(Update[] updates)
		{
			InstallUpdatesTask task= new InstallUpdatesTask();
			task.InstallDeferred= true;
			task.Request= new ArrayList(updates);
			Run(task);
			return Copies(task.Response);
		}

		/// <summary>
		/// Downloads the readmes, or the licenses, of the updates into their package folders.
		/// </summary>
		public void DownloadDocuments(Update[] updates, bool readme)
		{
			DocsDownloadTask task= new DocsDownloadTask();
			task.Readme= readme;
			task.Request= new ArrayList(updates);
			Run(task);
		}

		public Update[] GetUpdatesByStatus(UpdateStatus status)
		{
			return Copies(DataBase.Instance.GetUpdateWithStatus(status));
		}

		public bool IsTaskRunning()
		{
			Task task= currentTask;
			return task != null && task.Running;
		}

		/// <summary>
		/// The progress of the running task, or of the last one when it has just ended.
		/// </summary>
		public TaskEvent getCurrentTaskProgress()
		{
			return lastTask.Progress;
		}

		public void CancelCurrentTask()
		{
			Task task= currentTask;
			if(task != null)
			{
				cancelled= true;
				task.Cancel();
			}
		}

		/// <summary>
		/// Cancels the running task, saves the database, the scheduled task and the settings, forgets the gathered
		/// facts and lets another instance start. It may be called again.
		/// </summary>
		public void ShutDownApplication()
		{
			CancelCurrentTask();
			lock(taskLock)
			{
				if(shutDown)
					return;
				shutDown= true;
				DataBase.Instance.ShutDownDataBase();
				try
				{
					SchedulerManager.Instance.SaveFirst();
				}
				catch(SchedulerException e)
				{
					logger.Severe("The scheduler settings are invalid; the scheduled task was not registered", e);
				}
				EnvironmentManager.Instance.closeEM();
				EgatherManager.InvalidateEgather();
				lock(instanceLock)
				{
					machineLock.Release();
					instance= null;
				}
			}
			logger.Info("The SDK was shut down");
		}
	}
}
