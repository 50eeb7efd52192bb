/*
 * Chooses the download process from the environment's repository mode, building a new instance on
 * each call.
 */
using Rendavan.Engine.Process;
using Rendavan.Environment;

namespace Rendavan.Engine
{
	/// <summary>
	/// Summary description for FactoryFileDownloader.
	/// </summary>
	public class FactoryFileDownloader
	{
		private const string LOCAL = "LOCAL";
		private const string SUPPORTCENTER = "SUPPORTCENTER";
		private EnvironmentManager env = EnvironmentManager.Instance;

		public FactoryFileDownloader()
		{
			
		}

		public IProcess GetFileDownloader()
		{
			// Only the exact string LOCAL selects the index-repository downloader; any other mode,
			// SUPPORTCENTER included, gets the HTTPS downloader.
			switch(env.RepositoryMode)
			{
				case LOCAL:
					return new IndexRepositoryDownloaderProcess();
				default:
					return new HttpsFileDownloaderProcess();
			}
		}
	}
}
