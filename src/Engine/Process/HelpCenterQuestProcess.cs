using System;
using System.Text;
using Rendavan.Environment;
using Telrevex.Helpcenter.Quest;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// The candidates the update server offers for this machine: its selection server answers
	/// the model, system and language with an index of packages under HTTPSPackageServerName.
	/// </summary>
	public class HelpCenterQuestProcess : HelpCenterProcess
	{
		public HelpCenterQuestProcess() : base("HelpCenterQuestProcess")
		{
		}

		public override void Start()
		{
			EnvironmentManager em= EnvironmentManager.Instance;
			string query= em.SelectionServer + "?mtm=" + Uri.EscapeDataString(em.MTM ?? "") + "&os=" + Uri.EscapeDataString(em.QOS ?? "")
				+ "&lang=" + Uri.EscapeDataString(em.QOSLang ?? "");
			AddCandidates(Encoding.UTF8.GetString(Fetch(query, em.HTTPSPackageBlockSize, em.HTTPSPackageRetryLimit, em.HTTPSPackageRetryWaitTime, null)), em.HTTPSPackageServerName, "/");
			if(session.UpdateResponse.Count == 0)
				throw new NoResultsFoundException("The update server offers no packages for this machine");
		}

		protected override long Size(string descriptor)
		{
			return 0;
		}
	}
}
