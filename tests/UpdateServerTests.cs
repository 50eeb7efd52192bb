/*
 * Runs a local update server process on the tests' install packages and searches through it with
 * the SDK. The Settings callback given to InstallUpdatesTests.Search points the settings at it.
 * The server is given port 0, and Serve reads the port it chose from the first line of its output.
 * xUnit makes a new instance for each test, so every test starts its own server and Dispose kills
 * it. Dispose also turns the static ShowDialog flag back on.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rendavan.Beans;
using Rendavan.Environment;
using Rendavan.Sdk;
using Telrevex;
using Xunit;

namespace Rendavan.Tests
{
	/// <summary>
	/// The update server stand-in serving the tests' install packages, and the SDK pointed at it.
	/// </summary>
	[Collection("Installed")]
	public class UpdateServerTests : IDisposable
	{
		Process server;
		string url;

		void Serve(string options)
		{
			// "--level 2" is the level checked later through HelloClientLevel.
			server = Process.Start(new ProcessStartInfo(Path.Combine(Install.Stubs, "UpdateServer", "UpdateServer"),
				"--port 0 --level 2 " + options + " " + Path.Combine(Install.Data, "installs")) { UseShellExecute = false, RedirectStandardOutput = true });
			url = "http://127.0.0.1:" + server.StandardOutput.ReadLine() + "/";
		}

		public void Dispose()
		{
			server.Kill();
			// The flag is static and one test turns it off, so it is reset for the tests after it.
			Telrevex.ConnectionSettings.ConnectionSettings.ShowDialog = true;
		}

		/// <summary>
		/// The server's settings, and the connection settings as a new start of the program has
		/// them: no host known yet, the saved credentials.
		/// </summary>
		void Settings(EnvironmentManager em)
		{
			em.RepositoryMode = "SUPPORTCENTER";
			em.HTTPSHelloServerName = url + "hello";
			em.SelectionServer = url + "quest";
			em.HTTPSPackageServerName = url;
			// A retry wait of "0" keeps failed package requests from slowing the tests.
			em.HTTPSPackageRetryWaitTime = "0";
			Type settings = typeof(Rendavan.ConnectionSettings.ConnectionSettings);
			// The connection list is emptied and the user and password copied from the settings
			// through the class's private static fields.
			settings.GetField("connectionList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Hashtable());
			settings.GetField("user", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, em.User);
			settings.GetField("password", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, em.Password);
		}

		static string[] Ids(Update[] updates)
		{
			return updates.Select(u => u.Id).OrderBy(id => id).ToArray();
		}

		[Fact]
		public void TheServerGivesTheSameUpdatesAsTheLocalRepositoryAndItsFilesInstall()
		{
			Serve("");
			// The first search uses the local repository; the second, with Settings, uses the
			// server, and sdk is the server's SDK afterwards.
			Update[] local = InstallUpdatesTests.Search(out SuSdk sdk);
			Update[] served = InstallUpdatesTests.Search(out sdk, Settings);
			Assert.Equal(Ids(local), Ids(served));
			Assert.Equal(sdk.GetSystemProperties().Mtm, EnvironmentManager.Instance.MTM);
			Assert.Equal("2", EnvironmentManager.Instance.HelloClientLevel);

			Update good = sdk.InstallUpdates(InstallUpdatesTests.Pick(served, "good"), null).Single();
			Assert.Equal(UpdateStatus.INSTALL_SUCCESSFUL, good.Status);
			// The flag file in the session packages folder is left there by installing the package
			// "good".
			Assert.True(File.Exists(Install.Folder + "session/packages/good.flag"));
			sdk.ShutDownApplication();
		}

		[Fact]
		public void ALoginIsRefusedWithoutTheDialogAndAcceptedWithTheSavedCredentials()
		{
			Serve("--user updater --password s3cret");
			// With the dialog off and no user saved, the login cannot be asked for and the search
			// fails with ConnectException.
			Telrevex.ConnectionSettings.ConnectionSettings.ShowDialog = false;
			EnvironmentManager.Instance.User = "";
			Assert.Throws<ConnectException>(() => InstallUpdatesTests.Search(out SuSdk sdk, Settings));

			EnvironmentManager.Instance.User = "updater";
			EnvironmentManager.Instance.Password = "s3cret";
			Assert.NotEmpty(InstallUpdatesTests.Search(out SuSdk other, Settings));
			// The credentials are cleared so later tests start without a saved login.
			EnvironmentManager.Instance.User = EnvironmentManager.Instance.Password = "";
			other.ShutDownApplication();
		}

		[Fact]
		public void TheCredentialsDialogAsksForTheLogin()
		{
			Serve("--user updater --password typed");
			EnvironmentManager.Instance.User = "";
			Update[] found = null;
			Thread search = new Thread(() => found = InstallUpdatesTests.Search(out SuSdk sdk, Settings));
			search.Start();
			Form dialog = null;
			// Polls every 50 ms for an open form with a "Password" control until it appears or the
			// search thread ends.
			while (dialog == null && search.IsAlive)
			{
				Thread.Sleep(50);
				dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Controls.ContainsKey("Password"));
			}
			Assert.NotNull(dialog);
			// The form is filled and confirmed through Invoke, on the thread that owns it.
			dialog.Invoke(new MethodInvoker(() =>
			{
				dialog.Controls["User"].Text = "updater";
				dialog.Controls["Password"].Text = "typed";
				((Button)dialog.Controls["Ok"]).PerformClick();
			}));
			search.Join();
			Assert.NotEmpty(found);
			// The password typed in the dialog is not stored in the settings.
			Assert.Equal("", EnvironmentManager.Instance.Password);
			SuSdk.Instance.ShutDownApplication();
		}
	}
}
