using System;
using System.Collections;
using System.IO;
using Rendavan.Beans;
using Rendavan.Sdk.Event;
using Telrevex.FileDownloader;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Fetches the files of the requested updates that the session's state calls for: their
	/// descriptors (CANDIDATE), external detection files (APPLICABILITY), installers, for the
	/// deferred updates too (INSTALLATION), readmes or licenses; and passes the updates on. An
	/// update whose descriptor cannot be fetched is dropped.
	/// </summary>
	public abstract class FileDownloaderProcess : AbstractProcess
	{
		protected FileDownloaderProcess(string processName) : base(new DownloadProcessEvent(), processName, "DownloadGroup")
		{
		}

		private DownloadProcessEvent Download
		{
			get { return (DownloadProcessEvent)processEvent; }
		}

		private IList FilesOf(Update update)
		{
			switch(session.SessionState)
			{
				case Session.State.CANDIDATE:
					return update.GetXmlDescriptorFile();
				case Session.State.APPLICABILITY:
					return update.GetExternalFiles();
				case Session.State.INSTALLATION:
					return update.GetInstallerFiles();
				case Session.State.VIEW_README:
					return update.GetReadmeFiles();
				default:
					return update.GetLicenseFiles();
			}
		}

		public override void Start()
		{
			ArrayList updates= new ArrayList(session.UpdateRequest);
			if(session.SessionState == Session.State.INSTALLATION && session.DeferredUpdates != null)
				updates.AddRange(session.DeferredUpdates);
			foreach(Update update in updates)
				foreach(FileToDownloadBean file in FilesOf(update))
					Download.TotalBytesToDownload += file.Size;

			foreach(Update update in updates)
			{
				if(cancel)
					break;
				try
				{
					foreach(FileToDownloadBean file in FilesOf(update))
					{
						Directory.CreateDirectory(Path.GetDirectoryName(file.LocalPath.Replace('\\', '/')));
						Copy(file);
					}
				}
				catch(Exception e)
				{
					if(session.SessionState != Session.State.CANDIDATE)
						throw;
					logger.Warning("The descriptor of " + update.FileName + " could not be fetched; the update is left out", e);
					continue;
				}
				if(session.UpdateRequest.Contains(update))
					session.UpdateResponse.Add(update);
			}
			Download.Progress= 100;
		}

		/// <summary>
		/// Counts bytes fetched into the progress.
		/// </summary>
		protected void Fetched(long bytes)
		{
			Download.BytesDownloaded += bytes;
			if(Download.TotalBytesToDownload > 0)
				Download.Progress= (int)Math.Min(100, Download.BytesDownloaded * 100 / Download.TotalBytesToDownload);
		}

		/// <summary>
		/// Fetches file.ServerPath into file.LocalPath.
		/// </summary>
		protected abstract void Copy(FileToDownloadBean file);
	}
}
