/*
 * Runs help center lookup, download, descriptor loading, package discrimination, a second download
 * and package recognition in that order, each process's response becoming the next one's request.
 */
using Rendavan.Engine.Process;

namespace Rendavan.Engine.Task
{
	/// <summary>
	/// Summary description for ApplicableUpdatesTask.
	/// </summary>
	public class ApplicableUpdatesTask : Task
	{
		#region Attributes
		private const string NAME = "ApplicableUpdatesTask";

		#endregion

		#region Constructors
		
		public ApplicableUpdatesTask()
		{
			// Each downloader slot is a separate instance from the factory, and both are picked by
			// the repository mode when the task is constructed.
			base.ProcessList = new System.Collections.ArrayList();
			base.ProcessList.Add(new FactoryHelpCenter().GetHelpCenter());
			base.ProcessList.Add(new FactoryFileDownloader().GetFileDownloader());			
			base.ProcessList.Add(new DescriptorLoaderProcess());
			base.ProcessList.Add(new PackageDescriminatorProcess());
			base.ProcessList.Add(new FactoryFileDownloader().GetFileDownloader());	
			base.ProcessList.Add(new PackageRecognizerProcess());
		}
		#endregion

		#region Properties

		public override string Name
		{
			get {return NAME;}
        }
        #endregion
        #region Methods
        public override void PreTask(){}
        public override void PostTask(){}

        #endregion
    }
}
