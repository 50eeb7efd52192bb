using System;
using System.IO;

namespace Telrevex.FileDownloader
{
	/// <summary>
	/// A file to fetch from ServerPath to LocalPath.
	/// </summary>
	[Serializable]
	public class FileToDownloadBean
	{
		private string localPath;
		private string serverPath;
		private long size;
		private string crc;

		public string LocalPath
		{
			get{return localPath;}
			set{localPath= value;}
		}

		public string ServerPath
		{
			get{return serverPath;}
			set{serverPath= value;}
		}

		/// <summary>Bytes.</summary>
		public long Size
		{
			get{return size;}
			set{size= value;}
		}

		public string CRC
		{
			get{return crc;}
			set{crc= value;}
		}

		/// <summary>
		/// DOWNLOADED once the local file exists, PENDING before.
		/// </summary>
		public string Status
		{
			get{return File.Exists(localPath) ? "DOWNLOADED" : "PENDING";}
		}
	}
}
