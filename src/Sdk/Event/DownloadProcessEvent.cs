/*
 * Holds the byte counts of one download; the remaining count is computed from both on each read
 * rather than stored.
 */
namespace Rendavan.Sdk.Event
{
	/// <summary>
	/// The progress of a download in bytes.
	/// </summary>
	public class DownloadProcessEvent : AbstractEvent
	{
		private long bytesDownloaded;
		private long totalBytesToDownload;

		public DownloadProcessEvent()
		{
		}

		public long BytesDownloaded
		{
			get{ return this.bytesDownloaded; }
			set{ this.bytesDownloaded = value; }
		}

		public long TotalBytesToDownload
		{
			get{ return this.totalBytesToDownload; }
			set{ this.totalBytesToDownload = value; }
		}

		/// <summary>
		/// For 300 of 1000 bytes this gives 700.
		/// </summary>
		public long BytesRemaining
		{
			get{ return this.totalBytesToDownload - this.bytesDownloaded; }
		}
	}
}
