using System;
using System.Threading;
using System.Windows.Forms;

using Rendavan.Beans;
using Rendavan.Engine.Process;
using Rendavan.Gui.CustomComponents;
using Rendavan.Sdk.Event;

using Rendavan.Util.Log;

using Telrevex.Helpcenter.Quest;

namespace Rendavan.Gui.Util
{
	/// <summary>
	/// This class uses parallel threads in order to display the process progress.
	/// </summary>
	public class ProgressThread
	{
		public enum ProgressType
		{
			SEARCH,
			INSTALL,
			INSTALLDEFERRED
		}

		/// <summary>
		/// Progress reached at the end of the first phase of the search.
		/// </summary>
		private const int HELLOMAX = 15;
		/// <summary>
		/// Max percentage of progress.
		/// </summary>
		private const int TASKMAX = 100;

		/// <summary>
		/// Thread where the requested process is started.
		/// </summary>
		private Thread startThread = null;
		/// <summary>
		/// Thread in charge of constantly refresh the progress interval.
		/// </summary>
		private Thread helloprogressthread = null;
		/// <summary>
		/// Thread in charge of reporting the progress of the search of updates.
		/// </summary>
		private Thread listprogressthread = null;
		/// <summary>
		/// Thread in charge of reporting the progress of the installation of updates.
		/// </summary>
		private Thread installthread = null;

		/// <summary>
		/// Reference to the GUI controller object.
		/// </summary>
		private GUIController controller = null;
		/// <summary>
		/// The type of progress this thread should report.
		/// </summary>
		private ProgressType progresstype = ProgressType.SEARCH;
		/// <summary>
		/// Reference of the progress screen transferred to this thread.
		/// </summary>
		private ProgressScreen progressscreen = null;

		/// <summary>
		/// The SystemProperties returned by the SDK and which should be used by GUI.
		/// </summary>
		private SystemProperties properties = null;
		/// <summary>
		/// The array of updates result of the search or the install process.
		/// </summary>
		private Update[] updatedetails = null;

		/// <summary>
		/// If true, it means that the progress thread already finished (otherwise, the process continues).
		/// </summary>
		private bool processfinished = true;
		/// <summary>
		/// The number of the current step of the Multiple Step Bar.
		/// </summary>
		private int currentstep = 0;
		/// <summary>
		/// Lock object used to synchronize the changes of the thread status.
		/// </summary>
		private string safeclose = "";

		/// <summary>
		/// There are 4 possible status for the critical process:
		/// - SafeClose: critical process hasn't started.
		/// - CriticalProcessRunning: critical process started, cancelling is not possible at this point.
		/// - CancelingCriticalProcess: when CriticalProcessRunning, user requested cancelling (it cannot be done till the critical process is finished, then the GUI will show next page safety).
		/// - CancelSuccessful: when SafeClose, user requested cancelling (so cancelling became successful).
		/// </summary>
		private ThreadStatus threadstatus = ThreadStatus.SafeClose;
		/// <summary>
		/// Possible values for threadstatus:
		/// </summary>
		public enum ThreadStatus
		{
			/// <summary>
			/// Critical process hasn't started.
			/// </summary>
			SafeClose,
			/// <summary>
			/// Critical process started, cancelling is not possible at this point.
			/// </summary>
			CriticalProcessRunning,
			/// <summary>
			/// When CriticalProcessRunning, user requested cancelling 
			/// (it cannot be done till the critical process is finished, 
			/// then the GUI will show next page safety).
			/// </summary>
			CancelingCriticalProcess,
			/// <summary>
			/// When SafeClose, user requested cancelling (so cancelling became successful).
			/// </summary>
			CancelSuccessful,
			/// <summary>
			/// It means process finished already.
			/// </summary>
			ProcessFinishedAlready
		}
		/// <summary>
		/// Stores the next screen to show in case the user requests cancellation.
		/// </summary>
		private string nextscreen = string.Empty;

		/// <summary>
		/// Log.
		/// </summary>
		private RendavanLogger logger = RendavanLogger.Instance;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="c">GUI controller object.</param>
		/// <param name="progtype">Progress type (INSTALL OR SEARCH).</param>
		public ProgressThread( GUIController c, ProgressType progtype )
		{
			controller = c;
			progresstype = progtype;

			ThreadStart ts = null;
			switch( progresstype ) 
			{
				case ProgressType.SEARCH:
					// Search and deferred install begin uncancellable; a normal install only
					// becomes critical once its install step starts.
					threadstatus = ThreadStatus.CriticalProcessRunning;
					ts = new ThreadStart(InitSearch);
					break;
				case ProgressType.INSTALL:
					ts = new ThreadStart(InitInstall);
					break;
				case ProgressType.INSTALLDEFERRED:
					threadstatus = ThreadStatus.CriticalProcessRunning;
					ts = new ThreadStart(InitInstallDeferred);
					break;
			}

			this.startThread = new Thread(ts);
			this.startThread.Name = "GUIProgress";
		}

		/// <summary>
		/// This thread is in charge of progress search.
		/// </summary>
		private void InitSearch()
		{
			logger.Info("GUI -- Reporting progress for the Search");

			//creates and starts a thread in charge of the progress interval
			helloprogressthread = new Thread(new ThreadStart(ReportHelloProgress));
			helloprogressthread.Name = "GUIHelloThread";

			bool connectionOk = false;
			try 
			{
				helloprogressthread.Start();
				properties = controller.Sdk.GetSystemProperties();
				// The hello progress thread is stopped before the status changes, so it no longer
				// writes to the screen.
				TerminateCurrentThread();
				// SafeClose is refused while a cancel is pending, so the CancelingCriticalProcess
				// check below still sees the user's request.
				SetThreadStatus(ThreadStatus.SafeClose);

				// A cancel asked during the critical phase is carried out here, once
				// GetSystemProperties has returned.
				if ( ((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelingCriticalProcess) )
				{
					if ( nextscreen.Equals("EXIT") )
						controller.ShutdownApplication();
					else
						progressscreen.InvokeMethod(new MethodInvoker(this.controller.BackToMain));
				}
				else
				{
					controller.Model.SystemProperties = properties;

					if(this.controller.Model.SessionDisplayUserInformation) //Connection page is required to be displayed
					{
						if(this.controller.DisplayUserInformation()) //click on connect
							connectionOk = true;
						else //click on cancel
							progressscreen.InvokeMethod(new MethodInvoker(this.controller.BackToMain));
					}
					else //If it is not required to be displayed
						connectionOk = true;
				}
			}
			catch (Exception e) 
			{
				TerminateCurrentThread();
				if (!(e is RestartNeededException)) 
				{
					progressscreen.SetStepImage(currentstep, Step.StepImage.FAILED);
					controller.ShowErrorMessage(e);
					progressscreen.InvokeMethod(new MethodInvoker(this.controller.BackToMain));
				} 
				else 
					controller.ShowErrorMessage(e);
			}

			if(connectionOk)
			{
				bool error = false;

				//creates and starts a thread in charge of the progress interval
				listprogressthread = new Thread(new ThreadStart(ReportSearchProgress));
				listprogressthread.Name = "GUISearchThread";

				this.processfinished = false;
				// From here a Stop call can cancel at once, since the status is SafeClose.
				if(!((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelSuccessful)) 
				{
					try
					{
						listprogressthread.Start();
						this.updatedetails = controller.Sdk.GetApplicableUpdates();
						SetThreadStatus(ThreadStatus.ProcessFinishedAlready);
						SetStepsToDone();
					}
					catch(Exception ee)
					{
						TerminateCurrentThread();
						progressscreen.SetStepImage(this.currentstep,Step.StepImage.FAILED);								
						if(!((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelSuccessful))
							controller.ShowErrorMessage(ee);

						// No results still shows its message but falls through to the up-to-date
						// screen rather than back to main.
						if(!(ee is NoResultsFoundException))
							error = true;
					}

					if (!error && !((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelSuccessful)) 
					{
						MethodInvoker nextaction;
						// A null or empty result shows the up-to-date screen; otherwise the
						// licence notice must be accepted before the pick list opens.
						if (this.updatedetails == null || this.updatedetails.Length == 0)
							nextaction = new MethodInvoker(this.controller.ShowUpToDate);
						else
						{
							if (this.controller.DisplayLicenseNotice(true))
							{
								this.controller.Model.PickListUpdates = this.updatedetails;
								nextaction = new MethodInvoker(this.controller.SetPickList);
							}
							else nextaction = new MethodInvoker(this.controller.BackToMain);
						}
						//In order to control the change of screen we delegate this task to the gui's main thread
						progressscreen.InvokeMethod(nextaction);
					}
					else
					{					
						if (!nextscreen.Equals("EXIT"))
							progressscreen.InvokeMethod(new MethodInvoker(this.controller.BackToMain));
					}
				}
			}
		}

		/// <summary>
		/// All steps should be set to DONE status.
		/// </summary>
		private void SetStepsToDone()
		{
			TerminateCurrentThread();
			// Steps from the current one up to index 4 are all marked done, so the bar ends
			// complete even if groups were skipped.
			for (int i = this.currentstep; i < 5; i++) 
			{
				progressscreen.SetBoldStep(i, false);
				progressscreen.SetStepImage(i, Step.StepImage.DONE);
			}
			progressscreen.OverallProgress = TASKMAX;
		}

		/// <summary>
		/// Method which takes care of updating the progress screen
		/// </summary>
		private void ReportHelloProgress()
		{
			// The first phase fills 0 to 15 percent: 100 task percent times 0.15 gives 15, which
			// is HELLOMAX.
			ReportProgress(0, 0.15f);
		}

		private void ReportSearchProgress()
		{
			// The second phase starts at 15 and scales by 0.85, so a full task reaches 15 + 85 =
			// 100.
			ReportProgress(HELLOMAX, 0.85f);
		}
		
		//Method which takes care of updating the progress screen
		/// <summary>
		/// This method updates the progress of HELLO and LIST screen in GUI
		/// It receives a factor and an initial, these values are used to
		/// calculate the progress of this screen according to it
		/// </summary>
		/// <param name="initial"> Number where the progress starts in this screen</param>
		/// <param name="factor">Factor where the progress must be limited</param>
		private void ReportProgress(int initial, float factor)
		{
			int myprogress = initial;
			int previousprogress = 0;
			int currentprogress = 0;
			int myfactor = TASKMAX;
			int difference = 0;

			this.processfinished = false;
			string currentgroup = "x";
		
			TaskEvent ev = null;

			//Update the Progress Bar
			progressscreen.OverallProgress = initial;
		
			//Loop until the file list is downloaded and the progress is completed
			do
			{
			}while (!controller.Sdk.IsTaskRunning());
				
			while (!processfinished)
			{
				/*
				 * A task that ended before its progress was read once still gives its last
				 * progress, so the progress shown is never missing.
				 */
				if ( controller.Sdk.IsTaskRunning() || ev == null )
				{
					ev = controller.Sdk.getCurrentTaskProgress();
					//Check to see if MultipleStepBar needs to be updated
					if(!currentgroup.Equals(ev.Event.GroupProcessName))
					{
						currentgroup = ev.Event.GroupProcessName;
						//sets to done previous step
						if(this.currentstep!=0)
						{
							progressscreen.SetBoldStep(currentstep,false);
							progressscreen.SetStepImage(currentstep, Step.StepImage.DONE);				
						}
						//sets to proccessing current step
						this.currentstep++;
						// When the third group is the recognizer, that step is marked done and the
						// bar jumps to step 4.
						if(this.currentstep==3 && currentgroup.Equals("RecognizerGroup") )
						{
							progressscreen.SetStepImage(currentstep, Step.StepImage.DONE);				
							this.currentstep++;
						}
						switch(this.currentstep)
						{
							case 2:
								progressscreen.ProgressImage=ResourceManager.Sending;								
								break;
							case 3:
								progressscreen.ProgressImage=ResourceManager.Downloading;
								break;
							case 4:
								progressscreen.ProgressImage=ResourceManager.Installing;
								break;
						}
						
						progressscreen.SetBoldStep(currentstep,true);
						progressscreen.SetStepImage(currentstep,Step.StepImage.PROCESSING);
					}
					myprogress= (int)(initial + (ev.Progress * factor)); 
					currentprogress = ev.Progress;
				}
				/*
				 * If the task is not initialized, GUI must assume 0% of progress
				 */
				else
				{
					// A task that is no longer running counts as 100 percent, which ends the loop
					// below.
					myprogress = (int)(initial + (myfactor * factor));
					currentprogress = myfactor;
				}

				logger.Info("GUI reporting progress " +
					"\n\t*****MyProgress=" + previousprogress +
					"\n\t*****Current=" + currentprogress);

				//Calculate the diference between the current task progress and the GUI progress
				difference = currentprogress - previousprogress;		
				// The loop ends only when the task reports exactly TASKMAX; the eased value is not
				// checked.
				if(currentprogress == myfactor)
					this.processfinished = true;
				else
				{
					// The bar eases toward the real value: a gap of 25 moves 5 steps every 10 ms,
					// a gap of 5 moves one step every 600 ms.
					if (difference>20) {previousprogress += 5; Thread.Sleep(10);}
					else if (difference>12) {previousprogress += 3; Thread.Sleep(50);}
					else if (difference>6) { previousprogress += 2; Thread.Sleep(200);}
					else if (difference >=0) {previousprogress++; Thread.Sleep(600);}
					//If the task is going too fast for the GUI
					else if (difference<0)
					{
						//we need if the difference is small, that the gui progress never gets stuck in the same aumount
						if (Math.Abs(difference)<10) previousprogress++;
						
						//for a difference in 100 we will have to wait until current progress reach the 100, so we use Math.Abs(difference)
						Thread.Sleep(1500 * Math.Abs(difference));
					}
				}
				// Easing never lets the shown value pass 99 before the task reports completion.
				if (previousprogress > myfactor) previousprogress = myfactor - 1;

				// The shown percent is initial plus the eased value scaled, rounded up: 15 +
				// ceil(40 * 0.85) = 15 + 34 = 49.
				if (ev.Event.DownloadEvent != null) 
					progressscreen.SetPercentaje(initial + (int)Math.Ceiling((double)(previousprogress * factor)),
						Tools.GetByteSize(ev.Event.DownloadEvent.BytesDownloaded),
						Tools.GetByteSize(ev.Event.DownloadEvent.TotalBytesToDownload),
						Tools.GetByteSize(ev.Event.DownloadEvent.BytesRemaining));
				else 
					progressscreen.OverallProgress = initial + (int)Math.Ceiling((double)(previousprogress * factor));	
			}			
		}

		/// <summary>
		/// This thread is in charge of install process.
		/// </summary>
		private void InitInstall()
		{
			logger.Info("GUI -- Reporting progress for the Install");
			currentstep++;
			progressscreen.SetBoldStep(currentstep, true);
			progressscreen.SetStepImage(currentstep, Step.StepImage.PROCESSING);
			int i;
			// The loop runs with no delay, so only its final values 98 and 9 stay on screen.
			for (i = 0; i < TASKMAX; i += 2) 
			{
				progressscreen.Percentaje = i;
				progressscreen.OverallProgress = i / 10;
			}

			//Creates and starts a thread in charge of the progress interval
			installthread = new Thread(new ThreadStart(ReportInstallProgress));
			installthread.Name = "GUIInstallThread";

			try
			{
				installthread.Start();
				this.updatedetails = controller.Sdk.InstallUpdates(controller.Model.UpdatesToInstall, controller.Model.UpdatesToDefer);
				// TerminateCurrentThread must run before the status is set so the progress thread
				// stops writing first.
				TerminateCurrentThread();
				SetThreadStatus(ThreadStatus.ProcessFinishedAlready);

				// ProcessFinishedAlready is not set over a pending cancel, so a cancel asked
				// during install is seen here; with EXIT the application shuts down instead of
				// showing results.
				if ( ((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelingCriticalProcess) )
				{
					if ( nextscreen.Equals("EXIT") )
						controller.ShutdownApplication();
					else
					{
						controller.Model.InstallationSummary = Tools.ParseResults(this.updatedetails, controller.Model.HiddenUpdatesCount);
						this.progressscreen.InvokeMethod(new MethodInvoker(this.controller.ShowResults));
					}
				}
				else
				{
					controller.Model.InstallationSummary = Tools.ParseResults(this.updatedetails, controller.Model.HiddenUpdatesCount);
					this.progressscreen.InvokeMethod(new MethodInvoker(this.controller.ShowResults));
				}
			}
			catch (Exception e)
			{
				TerminateCurrentThread();
				progressscreen.SetStepImage(currentstep, Step.StepImage.FAILED);
				controller.ShowErrorMessage(e);
				progressscreen.InvokeMethod(new MethodInvoker(this.controller.BackToMain));
			}
		}

		/// <summary>
		/// Method which takes care of updating the progress installation screen
		/// </summary>
		private void ReportInstallProgress()
		{
			ReportInstallationProgress(10, 0.9f);
		}

		/// <summary>
		/// This method updates the progress of installation screen in GUI
		/// It receives a factor and an initial, these values are used to
		/// calculate the progress of this screen according to it
		/// </summary>
		/// <param name="initial"> Number where the progress starts in this screen</param>
		/// <param name="factor">Factor where the progress must be limited</param>
		private void ReportInstallationProgress(int initial, float factor)
		{          
			int myprogress = initial;
			int previousprogress = 0;
			int currentprogress = 0;
			int myfactor = TASKMAX;
			// Half the scaled range per step: 100 * 0.9 / 2 = 45.
			int subprogress = (int)(myfactor * factor / 2);
			int difference = 0;

			this.processfinished = false;
			string currentgroup = "x";
		
			TaskEvent ev = null;

			//Update the Progress Bar
			progressscreen.OverallProgress = initial;
		
			//Loop until the file list is downloaded and the progress is completed
			do
			{
			}while (!controller.Sdk.IsTaskRunning());
				
			while (this.processfinished!=true)
			{
				/*
				 * A task that ended before its progress was read once still gives its last
				 * progress, so the progress shown is never missing.
				 */
				if ( controller.Sdk.IsTaskRunning() || ev == null )
				{
					ev = controller.Sdk.getCurrentTaskProgress();
					//Check to see if MultipleStepBar needs to be updated
					if(!currentgroup.Equals(ev.Event.GroupProcessName))
					{
						// Each new group restarts the step's percent at zero and resets the eased
						// value.
						this.progressscreen.Percentaje = 0;
						currentgroup = ev.Event.GroupProcessName;
						this.progressscreen.SetBoldStep(this.currentstep,false);
						this.progressscreen.SetStepImage(this.currentstep, Step.StepImage.DONE);
						this.currentstep++;

						switch(this.currentstep)
						{
							case 2:
								this.progressscreen.ProgressImage=ResourceManager.Downloading;						
								break;
							case 3:
								//Critical process started, cancelling is not possible at this point
								this.SetThreadStatus(ThreadStatus.CriticalProcessRunning);
								this.progressscreen.ProgressImage=ResourceManager.Installing;
								break;
						}
						
						previousprogress = 0;
						this.progressscreen.SetBoldStep(this.currentstep,true);
						this.progressscreen.SetStepImage(this.currentstep, Step.StepImage.PROCESSING);
					}
					currentprogress = ev.Event.Progress;
				} 
				/*
				 * If the task is not initialized, GUI must assume 0% of progress
				 */
				else 
				{
					myprogress = (int)(initial + myfactor * factor);
					currentprogress = myfactor;
				}

				logger.Info("GUI reporting progress " +
					"\n\t*****MyProgress=" + previousprogress +
					"\n\t*****Current=" + currentprogress);

				//Calculate the diference between the current task progress and the GUI progress
				difference = currentprogress-previousprogress;
				// Finishing is judged by the task's overall Progress, while easing follows the
				// event's own Progress.
				if (ev.Progress==myfactor)
					this.processfinished = true;
				else
				{
					if (difference>20) {previousprogress += 3; Thread.Sleep(10);}
					else if (difference>12) {previousprogress += 2; Thread.Sleep(50);}
					else if (difference >=0) {previousprogress++; Thread.Sleep(1000);}
					//If the task is going too fast for the GUI
					else if (difference<0) {previousprogress++; Thread.Sleep(1000*Math.Abs(difference));}

				}
				if (previousprogress > myfactor) previousprogress = myfactor - 1;
				
				// Overall progress adds 45 per step past step 2 plus half the event percent
				// scaled: at step 3 with 60 percent, 10 + 45 + 30 * 0.9 = 82.
				myprogress = (int)(initial + (currentstep - 2)* subprogress + currentprogress/2 * factor);
				
				if (ev.Event.DownloadEvent != null)
					progressscreen.SetPercentaje(initial + (int)Math.Ceiling((double)(previousprogress*factor)),
						Tools.GetByteSize(ev.Event.DownloadEvent.BytesDownloaded),
						Tools.GetByteSize(ev.Event.DownloadEvent.TotalBytesToDownload),
						Tools.GetByteSize(ev.Event.DownloadEvent.BytesRemaining));
				else if (ev.Event.InstallEvent != null) 
				{
					progressscreen.InstallingUpdate = ev.Event.InstallEvent.CurrentDescriptionInstalling;
					progressscreen.SetInstallNumber(ev.Event.InstallEvent.CurrentUpdateInstalled, ev.Event.InstallEvent.TotalUpdatesToInstall, previousprogress);
				}
				else progressscreen.Percentaje = previousprogress;
				progressscreen.OverallProgress = myprogress;
			}
		}

		/// <summary>
		/// This thread is in charge of install deferred process.
		/// </summary>
		private void InitInstallDeferred()
		{
			logger.Info("GUI -- Reporting progress for the Install Deferred");
			// The deferred run starts at step 2, so its first group marks step 2 done and moves to
			// step 3.
			currentstep = 2;

			//Creates and starts a thread in charge of the progress interval
			installthread = new Thread(new ThreadStart(ReportDeferredInstallProgress));
			installthread.Name = "GUIInstallDeferredThread";

			try 
			{
				installthread.Start();
				this.updatedetails = controller.Sdk.InstallDeferredUpdates(controller.Model.UpdatesToInstall);
				TerminateCurrentThread();
				SetThreadStatus(ThreadStatus.ProcessFinishedAlready);

				if ( ((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelingCriticalProcess) )
				{
					if ( nextscreen.Equals("EXIT") )
						controller.ShutdownApplication();
					else
					{
						controller.Model.InstallationSummary = Tools.ParseResults(this.updatedetails, controller.Model.HiddenUpdatesCount);
						this.progressscreen.InvokeMethod(new MethodInvoker(this.controller.ShowResults));
					}
				}
				else
				{
					controller.Model.InstallationSummary = Tools.ParseResults(this.updatedetails, controller.Model.HiddenUpdatesCount);
					this.progressscreen.InvokeMethod(new MethodInvoker(this.controller.ShowResults));
				}
			}
			catch (Exception e) 
			{
				TerminateCurrentThread();
				progressscreen.SetStepImage(currentstep, Step.StepImage.FAILED);
				controller.ShowErrorMessage(e);
				progressscreen.InvokeMethod(new MethodInvoker(this.controller.BackToMain));
			}
		}

		/// <summary>
		/// Method in charge of reporting the progress of the install deferred process.
		/// </summary>
		private void ReportDeferredInstallProgress()
		{
			int myprogress = 0;
			int previousprogress = 0;
			int currentprogress = 0;
			int myfactor = TASKMAX;
			int difference = 0;

			this.processfinished = false;
			string currentgroup = "x";
		
			TaskEvent ev = null;

			//Loop until the file list is downloaded and the progress is completed
			do
			{
			}while (!controller.Sdk.IsTaskRunning());

			while (!processfinished)
			{
				/*
				 * A task that ended before its progress was read once still gives its last
				 * progress, so the progress shown is never missing.
				 */
				if ( controller.Sdk.IsTaskRunning() || ev == null )
				{
					ev = controller.Sdk.getCurrentTaskProgress();
					//Check to see if MultipleStepBar needs to be updated
					if(!currentgroup.Equals(ev.Event.GroupProcessName))
					{
						currentgroup = ev.Event.GroupProcessName;
						this.progressscreen.SetBoldStep(this.currentstep,false);
						this.progressscreen.SetStepImage(this.currentstep, Step.StepImage.DONE);
						this.currentstep++;
						switch(this.currentstep)
						{
							case 3:
								this.progressscreen.ProgressImage=ResourceManager.Installing;
								break;
						}
						this.progressscreen.SetBoldStep(this.currentstep,true);
						this.progressscreen.SetStepImage(this.currentstep, Step.StepImage.PROCESSING);
					}
					currentprogress = ev.Progress;
					myprogress = currentprogress;
				} 
				/*
				 * If the task is not initialized, GUI must assume 0% of progress
				 */
				else 
				{
					myprogress = myfactor;
					currentprogress = myfactor;
				}

				this.logger.Info("GUI reporting progress " +
					"\n\t*****MyProgress=" + previousprogress +
					"\n\t*****Current=" + currentprogress);

				//Calculate the diference between the current task progress and the GUI progress
				difference = currentprogress-previousprogress;
				if (currentprogress==myfactor)
					this.processfinished = true;
				else
				{
					if (difference>20) {previousprogress += 3; Thread.Sleep(10);}
					else if (difference>12) {previousprogress += 2; Thread.Sleep(50);}
					else if (difference >=0) {previousprogress++; Thread.Sleep(1000);}
					//If the task is going too fast for the GUI
					else if (difference<0) {previousprogress++; Thread.Sleep(1000*Math.Abs(difference));}
				}
				if (previousprogress > myfactor) previousprogress = myfactor - 1;
				
				if (ev.Event.InstallEvent != null) 
				{
					progressscreen.InstallingUpdate = ev.Event.InstallEvent.CurrentDescriptionInstalling;
					progressscreen.SetInstallNumber(
						ev.Event.InstallEvent.CurrentUpdateInstalled, 
						ev.Event.InstallEvent.TotalUpdatesToInstall, 
						previousprogress);
				}
				else progressscreen.Percentaje = previousprogress;
				// Here the overall bar shows the eased value directly, with no start offset or
				// scale.
				progressscreen.OverallProgress = previousprogress;
			}			
		}

		/// <summary>
		/// Starts the thread initiated with the constructor of this class.
		/// </summary>
		public void Start()
		{
			startThread.Start();
		}

		/// <summary>
		/// If the thread status is SafeClose, it becomes CancelSuccessful, and then GUI cancel the task.
		/// </summary>
		/// <param name="next">Next screen to be displayed (if BACK button is cancel, destinatio page should be TERMS AND CONDITIONS).</param>
		/// <returns>Thread Status ( CancelSuccessful if could cancel, or CancelingCriticalProcess otherwise).</returns>
		public ThreadStatus Stop(string next)
		{
			logger.Info("Stopping screen progress...");
			this.nextscreen = next;
			// SafeClose becomes CancelSuccessful and can stop at once; CriticalProcessRunning
			// becomes CancelingCriticalProcess and is finished by the worker thread.
			SetThreadStatus( ThreadStatus.CancelSuccessful );

			if( ((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelSuccessful) )
			{
				logger.Info("Progress stopped successfully! Terminating threads and canceling task (SDK)...");
				TerminateCurrentThread();
				controller.Sdk.CancelCurrentTask();
			}
			else if ( ((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelingCriticalProcess) )
			{
				logger.Info("Critical process is running... waiting until this process finishes...");
				progressscreen.Cancel();

				// During a critical search the SDK task is not cancelled; the worker handles the
				// pending cancel once the call returns.
				if( !((ProgressType)progresstype).Equals(ProgressType.SEARCH) )
				{
					logger.Info("Canceling task (SDK)");
					controller.Sdk.CancelCurrentTask();
				}

				if ( next.Equals("EXIT") )
					progressscreen.SetStepImage(this.currentstep, Step.StepImage.CLOSING);
				else
					progressscreen.SetStepImage(this.currentstep, Step.StepImage.CANCELING);
			}

			return threadstatus;
		}

		/// <summary>
		/// Attempts to terminate threads.
		/// </summary>
		private void TerminateCurrentThread()
		{
			switch( progresstype ) 
			{
				case ProgressType.SEARCH:
					if( helloprogressthread != null && helloprogressthread.IsAlive )	
					{
						try
						{
							helloprogressthread.Abort();
						}
						catch(ThreadAbortException)
						{}
					}
					if( listprogressthread != null && listprogressthread.IsAlive )	
					{
						try
						{
							listprogressthread.Abort();
						}
						catch(ThreadAbortException)
						{}
					}
					break;
				case ProgressType.INSTALL:
					if( installthread != null && installthread.IsAlive )	
					{
						try
						{
							installthread.Abort();
						}
						catch(ThreadAbortException)
						{}
					}
					break;
				// The deferred install's reporter is stopped as the install's is.
				case ProgressType.INSTALLDEFERRED:
					goto case ProgressType.INSTALL;
			}
		}

		/// <summary>
		/// Sets thread status.
		/// </summary>
		/// <param name="status"></param>
		/// <returns>ThreadStatus</returns>
		private ThreadStatus SetThreadStatus( ThreadStatus status)
		{
			// All status changes go through this lock so Stop on the UI thread and the worker
			// thread cannot interleave.
			lock(safeclose)
			{
				if ( ((ThreadStatus)status).Equals(ThreadStatus.ProcessFinishedAlready) )
				{
					// A finished process does not overwrite a cancel request, so the worker can
					// still react to it.
					if ( !((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelSuccessful) && 
						!((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelingCriticalProcess) )
						threadstatus = ThreadStatus.ProcessFinishedAlready;
				}
				else if ( ((ThreadStatus)status).Equals(ThreadStatus.CancelSuccessful) )
				{
					if( ((ThreadStatus)threadstatus).Equals(ThreadStatus.SafeClose) )
						threadstatus = ThreadStatus.CancelSuccessful;
					else if ( ((ThreadStatus)threadstatus).Equals(ThreadStatus.CriticalProcessRunning) )
						threadstatus = ThreadStatus.CancelingCriticalProcess;
				}
				else if ( ((ThreadStatus)status).Equals(ThreadStatus.SafeClose) )
				{
					if ( !((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelingCriticalProcess) )
						threadstatus = ThreadStatus.SafeClose;
				}
				else if ( ((ThreadStatus)status).Equals(ThreadStatus.CriticalProcessRunning) )
				{
					if ( !((ThreadStatus)threadstatus).Equals(ThreadStatus.CancelSuccessful) )
						threadstatus = ThreadStatus.CriticalProcessRunning;
				}
			}

			return threadstatus;
		}

		public ProgressScreen ProgressScreen
		{
			set 
			{
				this.progressscreen = value;
			}
		}
	}
}
