/*
 * Narrows a set of offered updates to those that can be installed, orders them, and then adjusts
 * their severities. ProcessUpdatesImplementation runs five stages in sequence. It drops updates
 * that are already installed, then drops those whose dependencies fail without co-requisites, then
 * builds the pick list in the order updates become installable. Finally it applies severity
 * overrides and cascades severity, both in place. Each dependency check is a GUR2 evaluation run
 * in the update's folder, and Cancel and Progress share the cancel flag and currentStep with the
 * running stages.
 */
using System;
using System.Management;
using System.Collections;
using Telrevex.XmlPackageProcessor;
using Telrevex.Util.Log;
using Rendavan.Beans;
using Rendavan.Util.Log;
using Rendavan.Sdk.Event;
using Rendavan.Engine;
using Rendavan.Gur;

namespace Rendavan.Coreq
{
	/// <summary>
	/// This class is in charge of computing the coreq order.
	/// It evaluates canInstall() and getParents() actions for each offered update.
	///
	/// All these evaluations will be executed in the system of its corresponding update (xml supplier).
	/// </summary>
	public class CoreqProcessor : AbstractUpdateProcessor
	{
		private static RendavanLogger rendavanLog = RendavanLogger.Instance;
		/// <summary>
		/// Matches the five stages of ProcessUpdatesImplementation; Progress divides currentStep by
		/// it.
		/// </summary>
		private const int numberOfSteps = 5;
		private string applicationID = null;
		public CoreqProcessor(string applicationID)
		{
			this.applicationID = applicationID;
		}


		/// <summary>
		/// Keeps, in input order, each update whose dependencies evaluate true when no
		/// co-requisites are offered; an update whose evaluation throws is dropped.
		/// </summary>
		private Update[] FilterByDependenciesIgnoringCoreqs(Update[] updates)
		{
			ArrayList allowedUpdates = new ArrayList();
			for (int i = 0; i < updates.Length; i++)
			{
				if (ProcessUpdateDependenciesIgnoringCoreqs(updates[i]))
				{
					allowedUpdates.Add(updates[i]);
				}
			}

			return (allowedUpdates.ToArray(typeof(Update)) as Update[]);
		}
		/// <summary>
		/// Repeats passes over the pending updates until a whole pass accepts none, so each update
		/// ends up after the picked updates it relies on. Example: A needs B and B needs nothing.
		/// Pass one rejects A and picks B, pass two picks A, and pass three picks nothing and
		/// stops, giving B, A.
		/// </summary>
		private Update[] FilterByDependenciesUsingCoreqs(Update[] updates)
		{
			ArrayList pendingUpdates = new ArrayList(updates);
			ArrayList inPickList = new ArrayList();

			bool somethingFound = false;

			do
			{
				somethingFound = false;
				for (int i = 0; i < pendingUpdates.Count; i++)
				{
					Update currUpdate = pendingUpdates[i] as Update;
					// Rebuilt for every update so that updates picked earlier in the same pass
					// already count as available co-requisites.
					CoreqID[] coreqs = GetAvailableCoreqs(inPickList);
					if (ProcessUpdateDependenciesUsingCoreqs(currUpdate, coreqs))
					{
						somethingFound = true;
						// Stepping i back keeps the loop on the element that slid into the removed
						// slot.
						pendingUpdates.RemoveAt(i--);
						inPickList.Add(currUpdate);
					}
				}
			} while (somethingFound);

			UpdateDatabaseStatus(inPickList);

			return (inPickList.ToArray(typeof(Update)) as Update[]);
		}

		/// <summary>
		/// Turns each picked update into a CoreqID of its package name and version, the form in
		/// which GUR2.CreateGur receives the offered co-requisites.
		/// </summary>
		private CoreqID[] GetAvailableCoreqs(ArrayList updatesInPickList)
		{
			ArrayList coreqsResult = new ArrayList();

			foreach (Update update in updatesInPickList)
			{
				CoreqID coreqId = new CoreqID();
				coreqId.PackageId = update.Package.Name;
				coreqId.PackageVersion = update.Package.Version;
				coreqsResult.Add(coreqId);
			}

			return (coreqsResult.ToArray(typeof(CoreqID)) as CoreqID[]);
		}

		private bool ProcessUpdateDependenciesIgnoringCoreqs(Update update)
		{
			// The working directory is process-wide, so it is restored in finally even when the
			// evaluation throws.
			string oldDir = System.Environment.CurrentDirectory;
			bool possible = false;

			try
			{
				System.Environment.CurrentDirectory = update.LocalPath;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);

				GUR2 gur = GUR2.CreateGur( update, applicationID, null);
				possible = gur.EvaluateDependencies(false);
			}
			catch(Exception e)
			{
				rendavanLog.Logger.Log(Level.SEVERE, "Problem processing update. Update removed. " + update.Id, e);
				possible = false;
			}
			finally
			{
				System.Environment.CurrentDirectory = oldDir;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);
			}
			return possible;
		}


		private bool ProcessUpdateDependenciesUsingCoreqs(Update update, CoreqID[] coreqs)
		{
			string oldDir = System.Environment.CurrentDirectory;
			bool possible = false;

			try
			{
				System.Environment.CurrentDirectory = update.LocalPath;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);

				GUR2 gur = GUR2.CreateGur( update, applicationID, coreqs);
				possible = gur.EvaluateDependencies(true);
				// The parent co-requisites stored here are what SeverityCascadeProcessor later
				// follows to spread severity.
				update.CoreqId = gur.GetParentUpdates();

				CoreqID[] parentCoreqs= gur.GetParentUpdates();
				System.Text.StringBuilder strParents= new System.Text.StringBuilder();
				foreach(CoreqID parentCoreq in parentCoreqs)
				{
					strParents.Append(parentCoreq.PackageId + ", ");
				}
				rendavanLog.Logger.Log(Level.DEBUG, "Update processed name: " + update.FileName + ", id: " + update.Id + " is applicable: " + possible + " parent coreqs: "+ strParents.ToString());
			}
			catch(Exception e)
			{
				// An exception counts as not applicable, so the update stays out of the pick list.
				rendavanLog.Logger.Log(Level.SEVERE, "Problem processing update. Update removed. " + update.Id, e);
				possible = false;
			}
			finally
			{
				System.Environment.CurrentDirectory = oldDir;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);
			}
			return possible;
		}

		/// <summary>
		/// Moves only updates still in NEW to PICK_LIST. The in-memory status is set before the
		/// database call, so it stays PICK_LIST if that call throws, and the remaining updates are
		/// still processed.
		/// </summary>
		private void UpdateDatabaseStatus(ArrayList updatesInPickList)
		{
			foreach(Update update in updatesInPickList)
			{
				if (update.Status == UpdateStatus.NEW)
				{
					try
					{
						update.Status = UpdateStatus.PICK_LIST;
						DataBase.Instance.ChangeStatus(update, UpdateStatus.PICK_LIST);
					}
					catch(Exception e)
					{
						rendavanLog.Logger.Log(Level.SEVERE, "Error changing update status: " + update.Id, e);
					}
				}
			}
		}

		public void Cancel()
		{
			cancel = true;
		}

		public CommonProcessEvent Progress
		{
			get
			{
				CommonProcessEvent e = new CommonProcessEvent();
				// Percentage of finished stages, e.g. currentStep 3 gives 300 / 5.0 = 60.
				e.Progress = ((int) ((currentStep * 100)/(double)numberOfSteps));
				return e;
			}
		}
		private int currentStep = 0;
		private bool cancel = false;
		/// <summary>
		/// A cancel request is honoured only between stages and yields null, while an exception in
		/// any stage yields an empty array.
		/// </summary>
		protected override Update[] ProcessUpdatesImplementation(Update[] updates)
		{
			rendavanLog.Logger.Log(Level.DEBUG, "Beginning Coreq process");
			Update[] result = null;
			try
			{
				// Stage 1 - filter by prereqs.
				if (cancel) return null;
				Update[] prereqApplicableUpdates = new PrereqProcessor(applicationID).ProcessUpdates(updates);
				currentStep = 1;

				// Stage 2 - filter by Coreqs ignoring Coreqs
				if (cancel) return null;
				Update[] canInstallApplicableIgnoringCoreqs = FilterByDependenciesIgnoringCoreqs(prereqApplicableUpdates);
				currentStep = 2;

				// Stage 3 - filter by Coreqs using Coreqs
				if (cancel) return null;
				Update[] canInstallApplicableUsingCoreqs = FilterByDependenciesUsingCoreqs(canInstallApplicableIgnoringCoreqs);
				currentStep = 3;

				// Stage 4 - Severity override
				if (cancel) return null;
				// The returned arrays of both severity stages are ignored because they change
				// Package.Severity on the same Update objects; the override runs first so the
				// cascade spreads overridden values.
				new SeverityOverrideProcessor().ProcessUpdates(canInstallApplicableUsingCoreqs);
				currentStep = 4;

				// Stage 5 - Severity cascade
				if (cancel) return null;
				new SeverityCascadeProcessor().ProcessUpdates(canInstallApplicableUsingCoreqs);
				currentStep = 5;

				result = canInstallApplicableUsingCoreqs;
			}
			catch(Exception e)
			{
				rendavanLog.Logger.Log(Level.SEVERE, "Error processing updates", e);
				result = new Update[0];
			}
			rendavanLog.Logger.Log(Level.DEBUG, "Ending Coreq process");
			return result;
		}

		/// <summary>
		/// Loads each .xml file in every subfolder of a fixed session folder as an update whose
		/// LocalPath is that subfolder, runs the full process and prints each result's name, title
		/// and id.
		/// </summary>
		public static void Main()
		{
			string[] directories = System.IO.Directory.GetDirectories("C:\\Archivos de programa\\ThinkVantage\\SystemUpdate\\session");
			ArrayList updateList = new ArrayList();

			for (int i = 0; i < directories.Length; i++)
			{
				System.IO.DirectoryInfo dirInfo= new System.IO.DirectoryInfo(directories[i]);
				ArrayList files= new ArrayList(dirInfo.GetFiles());
				foreach(System.IO.FileInfo file in files)
				{
					if (file.Extension == ".xml")
					{
						Update currUpdate = new Update(directories[i] + "\\" + file);
						currUpdate.LocalPath = directories[i];
						currUpdate.FileName = file.Name;
						updateList.Add(currUpdate);
					}
				}
			}

			CoreqProcessor proc = new CoreqProcessor(null);
			Update[] r = proc.ProcessUpdates(updateList.ToArray(typeof(Update)) as Update[]);

			System.Console.WriteLine(r);
			foreach(Update update in r)
			{
				System.Console.WriteLine(update.Package.Name + ", " + update.Title + ", " + update.Id);
			}
			System.Console.ReadLine();
		}

	}
}
