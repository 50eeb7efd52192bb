/*
 * Drops from the offered updates each one whose detect-install evaluation reports it as already
 * installed, keeping the others in their original order. Each evaluation runs through GUR2 with
 * the working directory switched to the update's own folder and restored afterwards.
 */
using System;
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
	/// This class is in charge of removing the updates
	/// that are already installed.
	/// </summary>
	public class PrereqProcessor : AbstractUpdateProcessor
	{
		private static RendavanLogger rendavanLog = RendavanLogger.Instance;
		private string applicationID = null;
		public PrereqProcessor(string applicationID)
		{
			this.applicationID = applicationID;
		}

		protected override Update[] ProcessUpdatesImplementation(Update[] updates)
		{
			rendavanLog.Logger.Log(Level.DEBUG, "Beginning Prereq process");
			// A copy, so removals leave the caller's array untouched.
			ArrayList result = new ArrayList(updates);

			// PREREQ VALIDATION
			for (int i = 0; i < result.Count; i++)
			{
				// Verify detect install evaluation
				if (ProcessUpdate(result[i] as Update))
				{
					rendavanLog.Logger.Log(Level.DEBUG, " Update already installed: " + (result[i] as Update).Id);
					result.RemoveAt(i);
					// Stepping back keeps the loop on the update that moved into the removed slot.
					i--;
				}
				else
				{
					rendavanLog.Logger.Log(Level.DEBUG, "Update is not already installed: " + (result[i] as Update).Id);
				}
				
			}

			rendavanLog.Logger.Log(Level.DEBUG, "Ending Coreq process");
			Update[] retVal = new Update[result.Count];
			for (int i = 0; i < result.Count; i++)
				retVal[i] = result[i] as Update;
			return retVal;
		}

		/// <summary>
		/// Returns true when the update counts as installed. An exception is also treated as
		/// installed, so an update that cannot be evaluated is removed rather than offered.
		/// </summary>
		private bool ProcessUpdate(Update update)
		{
			string oldDir = System.Environment.CurrentDirectory;
			bool detectInstall = false;

			try
			{
				System.Environment.CurrentDirectory = update.LocalPath;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);

				GUR2 gur = GUR2.CreateGur( update, applicationID, null);
				detectInstall = gur.EvaluateDetectInstall();
			}
			catch(Exception e)
			{
				rendavanLog.Logger.Log(Level.SEVERE, "Error processing update. Update removed", e);
				detectInstall = true;
			}
			finally
			{
				System.Environment.CurrentDirectory = oldDir;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);
			}
			return detectInstall;
		}
	}
}
