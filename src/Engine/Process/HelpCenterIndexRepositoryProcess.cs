using System;
using System.IO;
using System.Threading;
using Rendavan.Environment;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// The candidates of the local repository (LocalRepositoryLocation, a folder or a UNC path):
	/// its index, read in up to UNCMaxAttempts attempts.
	/// </summary>
	public class HelpCenterIndexRepositoryProcess : HelpCenterProcess
	{
		public HelpCenterIndexRepositoryProcess() : base("HelpCenterIndexRepositoryProcess")
		{
		}

		public override void Start()
		{
			EnvironmentManager em= EnvironmentManager.Instance;
			string repository= em.LocalRepositoryLocation.TrimEnd('\\', '/') + "\\";
			string index= null;
			for(int attempt= 1; index == null; attempt++)
			{
				try
				{
					index= File.ReadAllText(repository + INDEX);
				}
				catch(IOException e)
				{
					logger.Warning("Attempt " + attempt + " to read the repository index " + repository + INDEX + " failed", e);
					if(attempt >= ToInt(em.UNCMaxAttempts, 1))
						throw;
					Thread.Sleep(1000);
				}
			}
			AddCandidates(index, repository, "\\");
		}

		protected override long Size(string descriptor)
		{
			// A missing descriptor has no size; its download then leaves it out.
			return File.Exists(descriptor) ? new FileInfo(descriptor).Length : 0;
		}
	}
}
