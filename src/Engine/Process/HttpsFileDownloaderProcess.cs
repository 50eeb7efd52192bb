using System.IO;
using Rendavan.Environment;
using Telrevex.FileDownloader;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Fetches the files from the update server, with the HTTPSPackage block and retry settings.
	/// </summary>
	public class HttpsFileDownloaderProcess : FileDownloaderProcess
	{
		public HttpsFileDownloaderProcess() : base("HttpsFileDownloaderProcess")
		{
		}

		protected override void Copy(FileToDownloadBean file)
		{
			EnvironmentManager em= EnvironmentManager.Instance;
			File.WriteAllBytes(file.LocalPath, Fetch(file.ServerPath, em.HTTPSPackageBlockSize, em.HTTPSPackageRetryLimit, em.HTTPSPackageRetryWaitTime, Fetched));
		}
	}
}
