/*
 * Replaces each update's severity type with the type from its severity override when the
 * override's condition holds, evaluated through GUR2 in the update's own folder. Updates are
 * changed in place, so the returned array holds the same objects the caller passed and callers may
 * ignore it.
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
	/// This class is in charge of applying the severity overrides
	/// declared by the updates.
	/// </summary>
	public class SeverityOverrideProcessor : AbstractUpdateProcessor
	{
		private static RendavanLogger rendavanLog = RendavanLogger.Instance;

		protected override Update[] ProcessUpdatesImplementation(Update[] updates)
		{
			rendavanLog.Logger.Log(Level.DEBUG, "Beginning severity override evaluation process");
			ArrayList result = new ArrayList(updates);
			CalculateSeverityOverride(result);

			rendavanLog.Logger.Log(Level.DEBUG, "Ending severity override evaluation process");

			return (result.ToArray(typeof(Update)) as Update[]);
		}

		private void CalculateSeverityOverride(ArrayList updatesInPickList)
		{
			foreach(Update currUpdate in updatesInPickList)
			{
				// Writes the result back even when it is unchanged, so the original type is kept
				// whenever no override applies.
				currUpdate.Package.Severity.Type = CalculateUpdateSeverityOverride(currUpdate);
			}
		}

		/// <summary>
		/// Falls back to the original severity when the evaluation is false or throws. The override
		/// element is read only after a true evaluation, and a change is logged with both the old
		/// and new types.
		/// </summary>
		private SeverityType CalculateUpdateSeverityOverride(Update update)
		{
			string oldDir = System.Environment.CurrentDirectory;
			SeverityType origSeverity= update.Package.Severity.Type;
			SeverityType calculatedSeverity = origSeverity;
			bool isOverriden= false;

			try
			{
				System.Environment.CurrentDirectory = update.LocalPath;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);

				// Unlike the dependency checks, this evaluation gets no application ID or
				// co-requisites.
				GUR2 gur = GUR2.CreateGur(update, null, null);
				isOverriden = gur.EvaluateSeverityOverride();
				if (isOverriden)
				{
					SeverityOverrideElement overrideElement= update.Package.SeverityOverride;
					calculatedSeverity = overrideElement.Type;
				}
			}
			catch (Exception e)
			{
				rendavanLog.Logger.Log(Level.SEVERE, "Problem processing update. " + update.Id, e);
			}
			finally
			{
				System.Environment.CurrentDirectory = oldDir;
				rendavanLog.Logger.Log(Level.DEBUG, "Current directory set to: " + System.Environment.CurrentDirectory);
			}

			if (isOverriden)
			{
				rendavanLog.Logger.Log(Level.DEBUG, "Severity override changed severity. Update: " + update.Package.Name +
					" id: " + update.Id +
					" original severity: " + origSeverity +
					" new severity: " + calculatedSeverity);
			}
			return calculatedSeverity;
		}
	}
}
