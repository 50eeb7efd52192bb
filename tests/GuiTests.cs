using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rendavan.Beans;
using Rendavan.Environment;
using Rendavan.Gui;
using Rendavan.Gui.CustomComponents;
using Rendavan.Gui.FlowScreens;
using Rendavan.Gui.Util;
using Rendavan.Sdk;
using Xunit;

namespace Rendavan.Tests
{
	/// <summary>
	/// The rules the windows rest on, on the updates a search of the tests' repository finds:
	/// the runtime, and the viewer, which needs it.
	/// </summary>
	[Collection("Installed")]
	public class GuiTests
	{
		static Update[] Found()
		{
			SuSdk.Instance.ShutDownApplication();
			File.Delete(Install.Folder + "session/updates.ser");
			EnvironmentManager.Instance.RepositoryMode = "LOCAL";
			EnvironmentManager.Instance.LocalRepositoryLocation = Path.Combine(Install.Data, "repository");
			Update[] found = SuSdk.Instance.GetApplicableUpdates();
			SuSdk.Instance.ShutDownApplication();
			return found.OrderBy(u => u.Id).ToArray();
		}

		[Fact]
		public void ATabCountsItsRowsAndTheSizeOfThoseChecked()
		{
			Update[] found = Found();
			Tab tab = new Tab();
			tab.TabName = "CRITICAL_TAB_TEXT";
			foreach (Update update in found)
				tab.AddUpdate(update);
			// Both are critical (the viewer by its override, the runtime it needs with it), so both start checked.
			Assert.Equal(2, tab.UpdatesCheckedCount);
			Assert.Equal(4096 + 2048, tab.UpdatesSize);
			Assert.Equal("Critical Updates (2)", tab.TabName);

			UpdatePanel runtime = tab.UpdatesList.Cast<UpdatePanel>().First();
			runtime.Checked = false;
			Assert.Equal(1, tab.UpdatesCheckedCount);
			Assert.Equal(2048, tab.UpdatesSize);
			tab.RemovePackage(runtime);
			Assert.Equal(UpdateDetails.ReviewType.HIDDEN, runtime.UpdateDetails.Type);
			Assert.Equal(1, tab.UpdateCount);
			Assert.Equal(new[] { "viewer-2" }, tab.UpdateDetails.Select(d => d.Update.Id));

			// A row made again from its details keeps what was chosen.
			Tab again = new Tab();
			again.AddUpdate(tab.UpdateDetails[0]);
			Assert.Equal(1, again.UpdatesCheckedCount);

			// Rows made without details, as a designer makes them, can be built.
			new UpdatePanel().Dispose();
			new ReviewUpdate().Dispose();
		}

		[Fact]
		public void HidingAnUpdateHidesTheValidUpdatesThatNeedIt()
		{
			foreach (UpdateStatus viewerStatus in new[] { UpdateStatus.PICK_LIST, UpdateStatus.EXPIRED })
			{
				Update[] found = Found();
				found[1].Status = viewerStatus;
				PickList list = new PickList(found, new EventHandler[] { delegate { }, delegate { }, delegate { } }, PickList.PickListMode.NORMAL);
				list.SetActions(new EventHandler[] { delegate { }, delegate { }, delegate { } });
				Assert.NotEqual(IntPtr.Zero, list.Handle);
				Tab tab = (Tab)typeof(PickList).GetField("criticalupdates", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
				UpdatePanel[] rows = tab.UpdatesList.Cast<UpdatePanel>().ToArray();
				Control hide = (Control)typeof(UpdatePanel).GetField("hide", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rows[0]);

				typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(hide, new object[] { EventArgs.Empty });
				Assert.Equal(UpdateDetails.ReviewType.HIDDEN, rows[0].UpdateDetails.Type);
				// The viewer needs the runtime; an expired one stays listed.
				Assert.Equal(viewerStatus == UpdateStatus.EXPIRED, tab.UpdatesList.Cast<UpdatePanel>().Contains(rows[1]));
			}
		}

		static Update[][] Licensed(Update[] install, Update[] defer, Update[] all)
		{
			Type type = typeof(GUIController).Assembly.GetType("Rendavan.Gui.Util.LicenseHandling");
			object handling = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { install, defer, all, null }, null);
			type.GetMethod("ProcessUpdates").Invoke(handling, null);
			return new[] { (Update[])type.GetProperty("InstallDetails").GetValue(handling), (Update[])type.GetProperty("DeferDetails").GetValue(handling) };
		}

		[Fact]
		public void LicenseHandlingAddsTheCoRequisitesOfWhatIsInstalledOrDeferred()
		{
			Update[] found = Found();
			Update runtime = found[0], viewer = found[1];
			EnvironmentManager.Instance.IgnoreLocalLicense = "YES";
			try
			{
				// The runtime chosen to download only is installed with the viewer that needs it.
				Update[][] result = Licensed(new[] { viewer }, new[] { runtime }, found);
				Assert.Equal(new[] { viewer, runtime }, result[0]);
				Assert.Empty(result[1]);

				// Downloading the viewer downloads the runtime too.
				result = Licensed(new Update[0], new[] { viewer }, found);
				Assert.Empty(result[0]);
				Assert.Equal(new[] { viewer, runtime }, result[1]);

				// Co-requisites that need each other are each taken once.
				runtime.CoreqId = new[] { new CoreqID { PackageId = "VIEWER", PackageVersion = "2.0" } };
				Assert.Equal(new[] { viewer, runtime }, Licensed(new[] { viewer }, new Update[0], found)[0]);
				Assert.Equal(new[] { runtime, viewer }, Licensed(new Update[0], new[] { runtime }, found)[1]);
			}
			finally
			{
				EnvironmentManager.Instance.IgnoreLocalLicense = "NO";
			}
		}

		[Fact]
		public void TheResultsListEachUpdatesStatusAndTheHiddenCount()
		{
			Update[] found = Found();
			found[0].Status = UpdateStatus.INSTALL_SUCCESSFUL;
			found[1].Status = UpdateStatus.DEFERRED;
			Assert.Equal("Document Runtime 1.2    Status: INSTALL_SUCCESSFUL" + System.Environment.NewLine
				+ "Document Viewer 2.0    Status: Downloaded" + System.Environment.NewLine + "Hidden: 3", Tools.ParseResults(found, 3));
			Assert.Equal("Hidden: 0", Tools.ParseResults(null, 0));
		}
	}
}
