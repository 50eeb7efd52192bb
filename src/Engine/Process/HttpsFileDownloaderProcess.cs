using System.IO;
using Rendavan.Environment;
using Telrevex.FileDownloader;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Fetches the files from the update server, with the HTTPSPackage retry settings.
	/// </summary>
	public class HttpsFileDownloaderProcess : FileDownloaderProcess
	{
		public HttpsFileDownloaderProcess() : base("HttpsFileDownloaderProcess")
		{
		}

		protected override void Copy(FileToDownloadBean file)
		{
			EnvironmentManager em= EnvironmentManager.Instance;
			byte[] content= Fetch(file.ServerPath, em.HTTPSPackageRetryLimit, em.HTTPSPackageRetryWaitTime);
			File.WriteAllBytes(file.LocalPath, content);
			Fetched(content.Length);
		}
	}
}
