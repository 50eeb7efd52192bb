namespace Rendavan.Engine.Task
{
	/// <summary>
	/// Summary description for DocsDownloadTask.
	/// </summary>
	public class DocsDownloadTask : Task
	{
		private const string NAME = "DocsDownloadTask";

		public DocsDownloadTask()
		{
			base.ProcessList = new System.Collections.ArrayList();
			base.ProcessList.Add(new FactoryFileDownloader().GetFileDownloader());
		}
		/// <summary>
		/// Returns if is read me or not
		/// </summary>
		public bool Readme
		{
			// Write-only. True selects VIEW_README, false VIEW_LICENSE. Session already exists
			// because the base constructor created it.
			set
			{
				if(value)
					this.Session.SessionState = Engine.Session.State.VIEW_README;
				else
					this.Session.SessionState = Engine.Session.State.VIEW_LICENSE;
			}
		}
		public override string Name 
		{
			get { return NAME; }
		}
        public override void PreTask(){}
        public override void PostTask(){}
    }
}
