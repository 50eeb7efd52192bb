using System;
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
	/// This class is in charge of comparing updates severities between parents and childs
	/// And update the severity according to the update with the highest severity in the coreq chain.
	/// </summary>
	public class SeverityCascadeProcessor : AbstractUpdateProcessor
	{
		private static RendavanLogger rendavanLog = RendavanLogger.Instance;
		public SeverityCascadeProcessor()
		{
		}

		/// <summary>
		/// Mutates the updates in place and returns the same array.
		/// </summary>
		protected override Update[] ProcessUpdatesImplementation(Update[] updates)
		{
			for(int i = 0 ; i < updates.Length; i++)
			{
				OverrideCoreqsSeverity(updates[i], updates);
			}
			return updates;
		}

		/// <summary>
		/// Gives any co-requisite in the list whose numeric type is higher the severity of update,
		/// then recurses into that co-requisite. A lower number is treated as more severe.
		/// </summary>
		private void OverrideCoreqsSeverity(Update update, Update[] updates)
		{
			CoreqID[] coreqs = update.CoreqId;
			Update referenceUpdate = null;
			if (coreqs != null)
			{
				for(int i = 0; i < coreqs.Length; i++)
				{
					referenceUpdate = FindUpdateByCoreqID(updates, coreqs[i]);
					if ((referenceUpdate != null) && (Convert.ToInt32(update.Package.Severity.Type) < Convert.ToInt32(referenceUpdate.Package.Severity.Type)))
					{
						// Coreq severity lower than update severity, change this lower severity for a higher one.
						referenceUpdate.Package.Severity = update.Package.Severity;
						// Check for more coreqs in the override severity update.
						OverrideCoreqsSeverity(referenceUpdate, updates);
					}
				}
			}
		}

		/// <summary>
		/// Matches on package name and version. Returns the first match, or null when the
		/// co-requisite is not in the list.
		/// </summary>
		private Update FindUpdateByCoreqID(Update[] updates, CoreqID coreqId)
		{
			Update result = null;
			CoreqID tempCoreq = null;
			for(int i = 0; i < updates.Length; i++)
			{
				result = updates[i];
				tempCoreq = new CoreqID();
				tempCoreq.PackageId = result.Package.Name;
				tempCoreq.PackageVersion = result.Package.Version;
				if (tempCoreq.Equals(coreqId))
					return result;
			}
			return null;
		}
	}
}
