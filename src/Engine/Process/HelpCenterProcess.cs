using System;
using System.IO;
using Rendavan.Beans;
using Rendavan.Environment;
using Rendavan.Sdk.Event;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Finds the candidate updates in a repository index: one line for each package, the path of
	/// its descriptor in its folder ("viewer\viewer.xml").
	/// </summary>
	public abstract class HelpCenterProcess : AbstractProcess
	{
		protected const string INDEX= "index.txt";

		protected HelpCenterProcess(string processName) : base(new CommonProcessEvent(), processName, "HelpCenterGroup")
		{
		}

		/// <summary>
		/// Adds a candidate for each index entry: its descriptor is at packagesUrl, then the
		/// entry's folder and separator; it is fetched into session\ and the folder.
		/// </summary>
		protected void AddCandidates(string index, string packagesUrl, string separator)
		{
			string[] entries= index.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			for(int i= 0; i < entries.Length && !cancel; i++)
			{
				string entry= entries[i].Trim().Replace('/', '\\');
				int slash= entry.LastIndexOf('\\');
				if(slash <= 0)
					continue;
				string folder= entry.Substring(0, slash);
				Update candidate= new Update();
				candidate.FileName= entry.Substring(slash + 1);
				candidate.ServerURL= packagesUrl + folder.Replace("\\", separator) + separator;
				candidate.LocalPath= EnvironmentManager.InstallDirectory + "session\\" + folder;
				candidate.XMLFileSize= Size(candidate.ServerURL + candidate.FileName);
				session.UpdateResponse.Add(candidate);
				processEvent.Progress= (i + 1) * 100 / entries.Length;
			}
			processEvent.Progress= 100;
		}

		/// <summary>
		/// The size of a descriptor, 0 when unknown.
		/// </summary>
		protected abstract long Size(string descriptor);
	}
}
