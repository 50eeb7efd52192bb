/*
 * Copies each file from its repository path to its local path block by block, counting every block
 * into the download progress.
 */
using System.IO;
using Rendavan.Environment;
using Telrevex.FileDownloader;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Copies the files from the local repository, in blocks of LocalRepositoryBlockSize bytes.
	/// </summary>
	public class IndexRepositoryDownloaderProcess : FileDownloaderProcess
	{
		public IndexRepositoryDownloaderProcess() : base("IndexRepositoryDownloaderProcess")
		{
		}

		protected override void Copy(FileToDownloadBean file)
		{
			// A missing or unparsable setting falls back to 32768-byte blocks.
			byte[] block= new byte[ToInt(EnvironmentManager.Instance.LocalRepositoryBlockSize, 32768)];
			using(FileStream from= File.OpenRead(file.ServerPath))
			using(FileStream to= File.Create(file.LocalPath))
			{
				int read;
				while((read= from.Read(block, 0, block.Length)) > 0)
				{
					to.Write(block, 0, read);
					// Only the bytes actually read are counted, so the last short block adds its
					// true size.
					Fetched(read);
				}
			}
		}
	}
}
