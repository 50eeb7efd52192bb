/*
 * Runs the inherited coreq pipeline with no application ID and logs both the received updates and
 * the resulting list. The order of that list is the pick-list order produced by the co-requisite
 * stage, so the ordering itself comes from CoreqProcessor.
 */
using System;
using System.Collections;
using System.Text;
using Telrevex.XmlPackageProcessor;
using Telrevex.Util.Log;
using Rendavan.Beans;
using Rendavan.Util.Log;

namespace Rendavan.Coreq
{
	public class OrderOfInstallProcessor : CoreqProcessor
	{
		private static RendavanLogger rendavanLog = RendavanLogger.Instance;
		/// <summary>
		/// The null application ID is handed to every GUR2 evaluation made by the inherited stages.
		/// </summary>
		public OrderOfInstallProcessor() : base(null)
		{
		}
		protected override Update[] ProcessUpdatesImplementation(Update[] updates)
		{
			rendavanLog.Logger.Log(Level.DEBUG, "Processing order of install");
			// The whole five-stage process, including prerequisite filtering and severity changes,
			// runs here; this override only adds logging around it.
			Update[] orderedList = base.ProcessUpdatesImplementation(updates);
			rendavanLog.Logger.Log(Level.DEBUG, "Order of install process ended");
			// Logged after processing so input and output appear together; the input array still
			// holds every update received, since the stages filter copies of it.
			rendavanLog.Logger.Log(Level.DEBUG, "Updates received: " + updates.Length + "  " + GetUpdateListAsString(updates));
			rendavanLog.Logger.Log(Level.DEBUG, "Resulted order of install list: " + orderedList.Length + " " + GetUpdateListAsString(orderedList));
			return orderedList;
		}

		/// <summary>
		/// Formats each update as its package name and version, one per line inside braces. For
		/// example, packages A 1.0 and B 2.0 give an opening brace, the lines " [A - 1.0], " and "
		/// [B - 2.0], " with tabs around the dash, and then a closing brace.
		/// </summary>
		private string GetUpdateListAsString(Update[] updates)
		{
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.Append("{\n");
			for (int i = 0; i < updates.Length; i++)
			{
				strBuilder.Append(" [");
				strBuilder.Append(updates[i].Package.Name);
				strBuilder.Append("\t-\t");
				strBuilder.Append(updates[i].Package.Version);
				strBuilder.Append("], \n");
			}
			strBuilder.Append("}");
			return strBuilder.ToString();
		}

		private Update[] OrderListByReboot(Update[] updates)
		{
			ArrayList noRebootList = new ArrayList();
			ArrayList rebootRequiredList = new ArrayList();
			ArrayList rebootImmediatelyList = new ArrayList();
			ArrayList cannotQuiesceList = new ArrayList();
			Update[] orderedList = null;
			for (int i = 0; i < updates.Length; i++)
			{
				if (updates[i].Package.Reboot == null)
					noRebootList.Add(updates[i]);
				else
				switch (updates[i].Package.Reboot.Type)
				{
					case RebootType.NoReboot:
					case RebootType.Reserved:
						noRebootList.Add(updates[i]);
						break;
					case RebootType.RebootImmediately:
						rebootImmediatelyList.Add(updates[i]);
						break;
					case RebootType.RebootRequired:
						rebootRequiredList.Add(updates[i]);
						break;
					case RebootType.CannotQuiesce:
						cannotQuiesceList.Add(updates[i]);
						break;
				}
			}
			orderedList = new Update[noRebootList.Count + rebootRequiredList.Count + rebootImmediatelyList.Count + cannotQuiesceList.Count];

			rendavanLog.Logger.Log(Level.DEBUG, "Ordered list by reboot type : ");
			InsertArrayList(orderedList, noRebootList, 0);
			InsertArrayList(orderedList, rebootImmediatelyList, noRebootList.Count);
			InsertArrayList(orderedList, rebootRequiredList, noRebootList.Count + rebootImmediatelyList.Count);
			InsertArrayList(orderedList, cannotQuiesceList, noRebootList.Count + rebootImmediatelyList.Count + rebootRequiredList.Count);

			return orderedList;
		}

		private void InsertArrayList(Update[] updates, ArrayList list, int pos)
		{
			string debugMsg = "";
			foreach(Update update in list)
			{
				debugMsg += "\nList position " + pos + " Update( id: " + update.Package.Id
					+ " reboot type: " + ((update.Package.Reboot != null) ? update.Package.Reboot.Type : RebootType.NoReboot) + ")";
				updates[pos++] = update;
			}
			rendavanLog.Logger.Log(Level.DEBUG, debugMsg);
		}
	}
}
