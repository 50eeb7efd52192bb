using Rendavan.Beans;
using Rendavan.Environment;
using Telrevex.Util;

namespace Rendavan.Gui
{
	/// <summary>
	/// What the windows show and the user chose: the machine, the updates of the pick list, those
	/// to install and to download only, and the summary of the install.
	/// </summary>
	public class GUIModel
	{
		private SystemProperties systemProperties;
		private Update[] pickListUpdates= new Update[0];
		private Update[] updatesToInstall= new Update[0];
		private Update[] updatesToDefer= new Update[0];
		private object installationSummary;
		private int hiddenUpdatesCount;

		public SystemProperties SystemProperties
		{
			get{return systemProperties;}
			set{systemProperties= value;}
		}

		/// <summary>
		/// Whether the machine's information is shown before the update server is asked.
		/// </summary>
		public bool SessionDisplayUserInformation
		{
			get{return StringUtilities.Compare(EnvironmentManager.Instance.DisplayInformationScreen, "YES", true);}
		}

		public Update[] PickListUpdates
		{
			get{return pickListUpdates;}
			set{pickListUpdates= value;}
		}

		public Update[] UpdatesToInstall
		{
			get{return updatesToInstall;}
			set{updatesToInstall= value;}
		}

		public Update[] UpdatesToDefer
		{
			get{return updatesToDefer;}
			set{updatesToDefer= value;}
		}

		public object InstallationSummary
		{
			get{return installationSummary;}
			set{installationSummary= value;}
		}

		/// <summary>
		/// The updates of the pick list the user hid.
		/// </summary>
		public int HiddenUpdatesCount
		{
			get{return hiddenUpdatesCount;}
			set{hiddenUpdatesCount= value;}
		}
	}
}
