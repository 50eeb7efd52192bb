/*
 * Chooses the help center process from the environment's repository mode, building a new instance
 * on each call.
 */
using Rendavan.Engine.Process;
using Rendavan.Environment;

namespace Rendavan.Engine
{
	/// <summary>
	/// Summary description for FactoryHelpCenter.
	/// </summary>
	public class FactoryHelpCenter
	{
		private const string LOCAL = "LOCAL";
		private const string SUPPORTCENTER = "SUPPORTCENTER";
		private EnvironmentManager env = EnvironmentManager.Instance;

		public FactoryHelpCenter()
		{
		}

		public IProcess GetHelpCenter()
		{
			IProcess i = null;
			
			// Only the exact string LOCAL selects the index-repository help center; any other
			// mode, SUPPORTCENTER included, falls to the quest process.
			switch(env.RepositoryMode)
			{
				case LOCAL:
					i = new HelpCenterIndexRepositoryProcess();
					break;
				default:
					i = new HelpCenterQuestProcess(); 	
					break;
			}
			return i;
		}
	}
}
