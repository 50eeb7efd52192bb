/*
 * Runs a task as an ordered chain of processes that share one Session. StartExecution calls
 * PreTask, then Start, then PostTask; Start walks ProcessList, hands each process the session,
 * runs its PreProcess, Start and PostProcess, and feeds a copy of its response back as the next
 * request. The last process's response becomes the task's Response. Cancel stops the chain before
 * the next process and forwards to the running one, while Progress merges the running process's
 * position with its own event progress into one percentage.
 */
using System;
using System.Collections;
using Rendavan.Sdk;
using Rendavan.Sdk.Event;
using Rendavan.Util.Log;
using Rendavan.Engine.Process;

namespace Rendavan.Engine.Task
{
	public abstract class Task
	{
		#region Attributes

		private readonly RendavanLogger rendavanLogger = RendavanLogger.Instance;
		private IProcess currentProcess;

		/*
		 * Response from task to GUI (a list of execution Process Ins)
		 * */
		private IList request;
		private IList response;

		private bool running;
		private IList processList;
		private Session session;
		/// <summary>
		/// One-based number of the running process, reset to 0 by Start; Progress treats the
		/// processes before it as finished.
		/// </summary>
		private int processRunning;
		private IList deferred;
		/// <summary>
		/// Set by Cancel and checked only between processes; the running process is reached only
		/// through its own Cancel call.
		/// </summary>
		private bool cancel = false;
		#endregion

		#region Constructors

		public Task()
		{
            cancel = false;
			Session = new Session();
		}

		#endregion

		#region Progress Information

		public TaskEvent Progress
		{
			get
			{
				TaskEvent te = new TaskEvent();
				// Finished processes count as whole shares: with 3 processes and the second
				// running, the base is (2-1)*100/3 = 33 by integer division.
				te.Progress = (processRunning - 1) * 100 / ProcessList.Count;

				// Get the progress of the current task
				IEvent evt = CurrentProcess.progress;

				te.Event = new ProcessEvent();
				// Only the matching event type is kept and the other two are nulled; the running
				// process adds its own progress divided by the process count, so 60 in the second
				// of 3 adds 20 for a total of 53.
				if (evt is DownloadProcessEvent)
				{
					te.Event.DownloadEvent = (DownloadProcessEvent) evt;
					te.Event.GroupProcessName = te.Event.DownloadEvent.GroupProcessName;
					te.Event.ProcessName = te.Event.DownloadEvent.ProcessName;
					te.Event.Progress = te.Event.DownloadEvent.Progress;
					te.Progress += te.Event.DownloadEvent.Progress / ProcessList.Count;

					te.Event.CommonEvent = null;
					te.Event.InstallEvent = null;
				}
				else if (evt is InstallProcessEvent)
				{
					te.Event.InstallEvent = (InstallProcessEvent) evt;
					te.Event.GroupProcessName = te.Event.InstallEvent.GroupProcessName;
					te.Event.ProcessName = te.Event.InstallEvent.ProcessName;
					te.Event.Progress = te.Event.InstallEvent.Progress;
					te.Progress += te.Event.InstallEvent.Progress / ProcessList.Count;

					te.Event.CommonEvent = null;
					te.Event.DownloadEvent = null;
				}
				else if (evt is CommonProcessEvent)
				{
					te.Event.CommonEvent = (CommonProcessEvent) evt;
					te.Event.GroupProcessName = te.Event.CommonEvent.GroupProcessName;
					te.Event.ProcessName = te.Event.CommonEvent.ProcessName;
					te.Event.Progress = te.Event.CommonEvent.Progress;
					te.Progress += te.Event.CommonEvent.Progress / ProcessList.Count;

					te.Event.DownloadEvent = null;
					te.Event.InstallEvent = null;
				}

				// If the event matches none of the three types, the result carries only the base
				// progress and an empty ProcessEvent.
				return te;
			}
		}

		#endregion

		#region Properties
		public IProcess CurrentProcess
		{
			get { return currentProcess; }
			set { currentProcess = value; }
		}

		public IList Request
		{
			get { return request; }
			set { request = value; }
		}

		public IList Response
		{
			get { return response; }
			set { response = value; }
		}

		public IList ProcessList
		{
			get { return processList; }
			set { processList = value; }
		}

		public bool Running
		{
			get { return running; }
			set { running = value; }
		}

		public Session Session
		{
			get { return session; }
			set { session = value; }
		}

		public IList Deferred
		{
			get { return deferred; }
			set { deferred = value; }
		}
		#endregion

		#region Methods

		public abstract string Name { get; }

		public void Cancel()
		{
            cancel = true;
            // Cancellation takes effect at the next check in Start; the running process is told
            // through its own Cancel.
            if (CurrentProcess != null) CurrentProcess.Cancel();
		}


		public void StartExecution()
		{
            try
            {
                rendavanLogger.Info("PreTask");
                PreTask();
                rendavanLogger.Info("Start");
                Start();

                // Start sets running true for each process; it is cleared here before PostTask
                // runs.
                running = false;

                rendavanLogger.Info("PostTask");
                PostTask();
            }
            catch (Exception e)
            {
                running = false;
                // The process name is logged only when a process had been started; the exception
                // is then rethrown to the caller.
                if (this.CurrentProcess == null)
                    rendavanLogger.Logger.Log (
                        Telrevex.Util.Log.Level.FATAL,
                        "An error occurred while the task: "+this.Name+" was executed the message from exception is"+e.Message,
                        e);
                else
                    rendavanLogger.Logger.Log (
                        Telrevex.Util.Log.Level.FATAL,
                        "An error occurred while the task: "+this.Name+" executed the process: "+this.CurrentProcess.processName+"the message from exception is"+e.Message,
                        e);
                throw e;
            }
		}

		public abstract void PreTask();
		public abstract void PostTask();

		/// <summary>
		/// Starts the execution of a given Task
		/// </summary>
		private void Start()
		{
			rendavanLogger.Info("Starting the task");

			// Reset so Progress and the last-process check count from the first process again.
			this.processRunning = 0;
			Session session = this.Session;

			// Move the request to the session
			this.Session.UpdateRequest = this.Request;
			// Copying Request and Deferred here means they reach the processes even when PreTask
			// does not copy them.
			this.Session.DeferredUpdates = this.Deferred;

			// A null request becomes an empty list, and the response starts empty for the first
			// process.
			if (this.Session.UpdateRequest == null) this.Session.UpdateRequest = new ArrayList();
			this.Session.UpdateResponse = new ArrayList();

			foreach (IProcess process in this.ProcessList)
			{
                if (this.cancel)
                {
                    break;
                }
				this.CurrentProcess = process;
				rendavanLogger.Info("The current process is:" + this.CurrentProcess.processName);
				this.processRunning ++;

				// Every process receives the same Session, so state set by one is visible to the
				// next.
				this.CurrentProcess.session = session;

				// Execute the process and set event in process
				rendavanLogger.Info("Executing the PreProcess " + this.CurrentProcess.processName);
				this.running = true;
				this.CurrentProcess.PreProcess();
				rendavanLogger.Info("Executing the StartProcess " + this.CurrentProcess.processName);
				this.CurrentProcess.Start();
				rendavanLogger.Info("Executing the PostProcess " + this.CurrentProcess.processName);
				this.CurrentProcess.PostProcess();
				
				// A copy of this process's response becomes the next process's request, so later
				// processes work only on what earlier ones returned.
				this.Session.UpdateRequest = new ArrayList(this.CurrentProcess.session.UpdateResponse);

				// The response is cleared between processes but kept after the last one, so the
				// task Response holds only the final process's output.
				if(this.processRunning < this.ProcessList.Count)
				{
					rendavanLogger.Info("The size for the UpdateResponse is "+this.Session.UpdateResponse.Count);
					this.Session.UpdateResponse.Clear();
				}


				rendavanLogger.Info("The process " + this.CurrentProcess.processName + "has been finished.");
			}
			// Set the result for the task
			this.Response = new ArrayList(session.UpdateResponse);
			


		}

		#endregion
	}
}
