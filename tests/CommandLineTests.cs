/*
 * Run drives CommandLineParameters' private steps through reflection, in the order the command
 * line runs them. It then reads the private static updates field and returns "id status" strings,
 * sorted so the assertions do not depend on the order found. Each run starts with the SDK shut
 * down, no saved database, no downloaded packages and the local licence ignored. Afterwards it
 * resets those shared settings. The "Installed" collection keeps these tests from running in
 * parallel with the others that touch the same install folder.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Rendavan.Beans;
using Rendavan.CommandLine;
using Rendavan.Environment;
using Rendavan.Sdk;
using Xunit;

namespace Rendavan.Tests
{
	/// <summary>
	/// The command line's search, filtering and action, as StartCommandLineParameters runs them
	/// before it shows its balloon, on the tests' install packages: good, bad, later (optional),
	/// reboot, restart and driver, none with a licence.
	/// </summary>
	[Collection("Installed")]
	public class CommandLineTests
	{
		static string[] Run(string arguments, string repository = null)
		{
			SuSdk.Instance.ShutDownApplication();
			// The saved database keeps statuses across restarts, so it is removed to keep an
			// earlier test's statuses from being reloaded.
			File.Delete(Install.Folder + "session/updates.ser");
			if (Directory.Exists(Install.Folder + "session/packages"))
				Directory.Delete(Install.Folder + "session/packages", true);
			EnvironmentManager.Instance.IgnoreLocalLicense = "YES";
			CommandLineParameters cmd = new CommandLineParameters();
			MethodInfo[] steps = typeof(CommandLineParameters).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic);
			// The text is split on single spaces, so a repository path must not contain spaces.
			// For "-search R -action LIST", args[3] is "LIST".
			string[] args = (arguments + " -repository " + (repository ?? Path.Combine(Install.Data, "installs"))).Split(' ');
			Assert.True((bool)steps.Single(m => m.Name == "ValidateArguments").Invoke(cmd, new object[] { args }));
			// The match is case-sensitive: "list" or "LIST" runs no action step, only the search
			// and the filter.
			string action = args[3] == "DOWNLOAD" ? "DownloadUpdates" : args[3] == "INSTALL" ? "DownloadAndInstallUpdates" : null;
			foreach (string step in new[] { "SearchForUpdates", "FilterUpdates", action }.Where(s => s != null))
				steps.Single(m => m.Name == step).Invoke(cmd, null);
			// The field is static, so it is read only after all the steps have run.
			Update[] updates = (Update[])typeof(CommandLineParameters).GetField("updates", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			SuSdk.Instance.ShutDownApplication();
			// These settings are shared by every test in the collection, so they are restored
			// before returning.
			EnvironmentManager.Instance.IgnoreLocalLicense = "NO";
			EnvironmentManager.Instance.RepositorySwitch = false;
			return updates.Select(u => u.Id + " " + u.Status).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void AListKeepsTheUpdatesOfTheSearchModeAndTheSchedulerSkipsTheOptionalOnes()
		{
			// The same search in lowercase with -scheduler drops only "later", the optional
			// update; search mode C finds nothing.
			Assert.Equal(new[] { "bad PICK_LIST", "driver PICK_LIST", "good PICK_LIST", "later PICK_LIST", "reboot PICK_LIST", "restart PICK_LIST" }, Run("-search R -action LIST"));
			Assert.Equal(new[] { "bad PICK_LIST", "driver PICK_LIST", "good PICK_LIST", "reboot PICK_LIST", "restart PICK_LIST" }, Run("-search r -action list -scheduler"));
			Assert.Empty(Run("-search C -action LIST"));
		}

		[Fact]
		public void ADownloadDefersTheUpdates()
		{
			// The updates are marked DEFERRED, and good.flag must not appear in the session's
			// packages folder.
			Assert.Equal(new[] { "bad DEFERRED", "driver DEFERRED", "good DEFERRED", "reboot DEFERRED", "restart DEFERRED" }, Run("-search R -action DOWNLOAD -scheduler"));
			Assert.False(File.Exists(Install.Folder + "session/packages/good.flag"));
		}

		[Fact]
		public void AnInstallTakesOnlyTheUpdatesThatNeedNoReboot()
		{
			// The reboot and restart updates are left out, and of the three taken only good
			// installs successfully.
			Assert.Equal(new[] { "bad INSTALL_FAILED", "driver INSTALL_FAILED", "good INSTALL_SUCCESSFUL" }, Run("-search R -action INSTALL -scheduler"));
		}

		[Fact]
		public void ADownloadOrInstallThatFailsLeavesNoUpdatesToReport()
		{
			// The repository lacks the installer the packages name.
			string source = Path.Combine(Install.Data, "installs"), broken = Path.Combine(Path.GetTempPath(), "rendavan-broken");
			// Every file except install.sh is copied, keeping its relative path. For example,
			// source/good/x.xml becomes rendavan-broken/good/x.xml.
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith("install.sh")))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(broken + file.Substring(source.Length)));
				File.Copy(file, broken + file.Substring(source.Length), true);
			}
			// A download and an install from this tree must each leave the updates field empty.
			Assert.Empty(Run("-search R -action DOWNLOAD -scheduler", broken));
			Assert.Empty(Run("-search R -action INSTALL -scheduler", broken));
		}
	}
}
