/*
 * Task that downloads and then installs the requested updates; setting InstallDeferred before
 * execution skips the download step.
 */
using Rendavan.Engine.Process;

namespace Rendavan.Engine.Task
{
	/// <summary>
	/// Summary description for InstallUpdatesTask.
	/// </summary>
	public class InstallUpdatesTask : Task
	{
		#region Attributes
		private bool installDeferred = false;
		private readonly string NAME = "InstallUpdatesTask";
		#endregion

		#region Constructors
		public InstallUpdatesTask()
		{
			base.ProcessList = new System.Collections.ArrayList();
			// The base constructor has already created the Session, so its state can be set here.
			this.Session.SessionState = Rendavan.Engine.Session.State.INSTALLATION;
			base.ProcessList.Add(new FactoryFileDownloader().GetFileDownloader());
			base.ProcessList.Add(new PackageInstallerProcess());
		}
		#endregion

		#region Properties

		public bool InstallDeferred
		{
			get { return installDeferred; }
			set { installDeferred = value; }
		}
		public override string Name
		{
			get {return NAME;}
		}
		#endregion

		#region Methods
		public override void PreTask()
		{
			// Copies the request and deferred lists into the session before any process runs.
			this.Session.UpdateRequest = this.Request;
			this.Session.DeferredUpdates = this.Deferred;


			// Index 0 is the downloader added first in the constructor, so removing it leaves only
			// the installer.
			if (InstallDeferred)
				ProcessList.RemoveAt(0);

        }
        public override void PostTask(){}

        #endregion
	}
}
