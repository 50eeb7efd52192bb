namespace Rendavan.Sdk.Event
{
	/// <summary>
	/// The progress of an install: the update being installed and its place in the list.
	/// </summary>
	public class InstallProcessEvent : AbstractEvent
	{
		private string currentDescriptionInstalling;
		private int currentUpdateInstalled;
		private int totalUpdatesToInstall;

		public InstallProcessEvent()
		{
		}

		public string CurrentDescriptionInstalling
		{
			get{ return this.currentDescriptionInstalling; }
			set{ this.currentDescriptionInstalling = value; }
		}

		public int CurrentUpdateInstalled
		{
			get{ return this.currentUpdateInstalled; }
			set{ this.currentUpdateInstalled = value; }
		}

		public int TotalUpdatesToInstall
		{
			get{ return this.totalUpdatesToInstall; }
			set{ this.totalUpdatesToInstall = value; }
		}
	}
}
