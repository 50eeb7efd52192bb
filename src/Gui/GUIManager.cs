using System.Windows.Forms;
using Rendavan.Beans;
using Rendavan.Gui.Util;

namespace Rendavan.Gui
{
	/// <summary>
	/// Opens the window on the calling thread, which it runs until the program ends: on the pick
	/// list, the downloaded updates or the results of an install.
	/// </summary>
	public class GUIManager
	{
		public static void InitializeGUI()
		{
			Application.EnableVisualStyles();
		}

		public static void StartPickListGUI(Update[] updates)
		{
			GUIController controller= new GUIController();
			controller.Model.PickListUpdates= updates;
			controller.SetPickList();
			Application.Run(ResourceManager.MainFrame);
		}

		public static void StartDeferredGUI()
		{
			GUIController controller= new GUIController();
			controller.Model.PickListUpdates= controller.Sdk.GetUpdatesByStatus(UpdateStatus.DEFERRED);
			controller.SetDeferredList();
			Application.Run(ResourceManager.MainFrame);
		}

		public static void StartResultsGUI(Update[] updates)
		{
			GUIController controller= new GUIController();
			controller.Model.InstallationSummary= Tools.ParseResults(updates, 0);
			controller.ShowResults();
			Application.Run(ResourceManager.MainFrame);
		}
	}
}
