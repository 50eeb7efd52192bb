namespace Rendavan.Sdk.Event
{
	/// <summary>
	/// The event of the process a task runs: one of its download, install or common events, and
	/// the names and progress taken from it.
	/// </summary>
	public class ProcessEvent
	{
		private DownloadProcessEvent downloadEvent;
		private InstallProcessEvent installEvent;
		private CommonProcessEvent commonEvent;
		private string groupProcessName;
		private string processName;
		private int progress;

		public ProcessEvent()
		{
		}

		public DownloadProcessEvent DownloadEvent
		{
			get{ return this.downloadEvent; }
			set{ this.downloadEvent = value; }
		}

		public InstallProcessEvent InstallEvent
		{
			get{ return this.installEvent; }
			set{ this.installEvent = value; }
		}

		public CommonProcessEvent CommonEvent
		{
			get{ return this.commonEvent; }
			set{ this.commonEvent = value; }
		}

		public string GroupProcessName
		{
			get{ return this.groupProcessName; }
			set{ this.groupProcessName = value; }
		}

		public string ProcessName
		{
			get{ return this.processName; }
			set{ this.processName = value; }
		}

		public int Progress
		{
			get{ return this.progress; }
			set{ this.progress = value; }
		}
	}
}
