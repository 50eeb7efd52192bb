/*
 * Runs installs end to end through SuSdk against a local repository of test packages in the data
 * folder's installs directory. Search shuts the SDK down and deletes the session file and the
 * downloaded packages, so each test starts empty. Pick selects the found updates by id in the
 * order given. Status asks the SDK for each status list to find the one holding an id. Tests shut
 * the SDK down before checking what a new instance rebuilds: pending reboots, expired deferrals
 * and the Run entry. Flag files in the session packages folder show which package commands ran.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Rendavan.Beans;
using Rendavan.Engine;
using Rendavan.Environment;
using Rendavan.GenericPackageInstaller;
using Rendavan.Sdk;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class InstallUpdatesTests
	{
		/// <summary>
		/// Folder the downloaded packages land in; Search deletes it so that no earlier download is
		/// reused.
		/// </summary>
		static readonly string Session = Install.Folder + "session/packages/";
		/// <summary>
		/// Machine key whose values.xml in the on-disk store holds the program's continue-install
		/// entry.
		/// </summary>
		static readonly string Run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

		/// <summary>
		/// Searches the tests' install packages with an empty database and session folder, in the
		/// local repository or as the given repository mode sets.
		/// </summary>
		internal static Update[] Search(out SuSdk sdk, Action<EnvironmentManager> mode = null)
		{
			// Shutting down first means the Instance read below gets a new SDK that finds no
			// session file.
			SuSdk.Instance.ShutDownApplication();
			File.Delete(Install.Folder + "session/updates.ser");
			if (Directory.Exists(Session))
				Directory.Delete(Session, true);
			EnvironmentManager.Instance.RepositoryMode = "LOCAL";
			EnvironmentManager.Instance.LocalRepositoryLocation = Path.Combine(Install.Data, "installs");
			// mode runs after the local defaults are set, so a caller can change the repository
			// mode or location before the SDK is taken.
			mode?.Invoke(EnvironmentManager.Instance);
			sdk = SuSdk.Instance;
			return sdk.GetApplicableUpdates();
		}

		internal static Update[] Pick(Update[] updates, params string[] ids)
		{
			// Single throws when an id is missing or appears twice; the result follows the order
			// of ids, so good then bad gives the updates in that order.
			return ids.Select(id => updates.Single(u => u.Id == id)).ToArray();
		}

		static string Status(SuSdk sdk, string id)
		{
			// Statuses are tried in enum order and the first list holding the id is returned; null
			// means that no list holds it.
			foreach (UpdateStatus status in Enum.GetValues(typeof(UpdateStatus)))
				if (sdk.GetUpdatesByStatus(status).Any(u => u.Id == id))
					return status.ToString();
			return null;
		}

		[Fact]
		public void AnInstallRunsEachPackagesCommandAndJudgesItByItsReturnCode()
		{
			Update[] updates = Search(out SuSdk sdk);
			// A null second argument defers nothing; the result keeps the order of the updates
			// passed in.
			Update[] result = sdk.InstallUpdates(Pick(updates, "good", "bad"), null);

			Assert.Equal(new[] { "good INSTALL_SUCCESSFUL", "bad INSTALL_FAILED" }, result.Select(u => u.Id + " " + u.Status));
			Assert.Equal("INSTALL_SUCCESSFUL", Status(sdk, "good"));
			Assert.Equal("INSTALL_FAILED", Status(sdk, "bad"));
			Assert.NotEqual(0, result[0].InstallDate);
			// Its DetectInstall now holds: the next search leaves it out.
			Assert.DoesNotContain(sdk.GetApplicableUpdates(), u => u.Id == "good");
			sdk.ShutDownApplication();
		}

		[Fact]
		public void ADeferredUpdateIsDownloadedOnlyAndInstalledLaterWithoutDownloading()
		{
			Update[] updates = Search(out SuSdk sdk);
			// A null first argument installs nothing, so later is only downloaded.
			Update[] deferred = sdk.InstallUpdates(null, Pick(updates, "later"));
			Assert.Equal("DEFERRED", deferred.Single().Status.ToString());
			// install.sh in the session folder shows that the download happened, and the missing
			// later.flag shows that its command did not run.
			Assert.True(File.Exists(Session + "install.sh"));
			Assert.False(File.Exists(Session + "later.flag"));
			sdk.ShutDownApplication();

			sdk = SuSdk.Instance;
			// A repository folder that does not exist shows that the deferred install uses only
			// the downloaded copy.
			EnvironmentManager.Instance.LocalRepositoryLocation = Path.Combine(Install.Data, "absent");
			Update[] installed = sdk.InstallDeferredUpdates(sdk.GetUpdatesByStatus(UpdateStatus.DEFERRED));
			Assert.Equal("later INSTALL_SUCCESSFUL", installed.Single().Id + " " + installed.Single().Status);
			Assert.True(File.Exists(Session + "later.flag"));
			sdk.ShutDownApplication();
		}

		/// <summary>
		/// Installs, as the installer its type chooses, a CMD_LINE package written from its extract
		/// command and command lines.
		/// </summary>
		static bool InstallPackage(string extract, string cmdline)
		{
			string folder = Path.Combine(Path.GetTempPath(), "rendavan-package");
			Directory.CreateDirectory(folder);
			// The descriptor sets CMD_LINE with expected return code 0 and default language EN, so
			// only a Cmdline with id EN can run; DetectInstall and Dependencies are empty.
			File.WriteAllText(Path.Combine(folder, "x.xml"), "<?xml version=\"1.0\"?><Package id=\"x\" name=\"X\" version=\"1.0\" PCDDescriptorVersion=\"230\">"
				+ "<Title default=\"EN\"><Desc id=\"EN\">X</Desc></Title><Severity type=\"RECOMMENDED\"/>" + extract
				+ "<Install type=\"CMD_LINE\" rc=\"0\" default=\"EN\">" + cmdline + "</Install><Files/><DetectInstall/><Dependencies/></Package>");
			// Each call rewrites x.xml in the same folder, so the cases in the next test each
			// install only their own descriptor.
			return GenericPackageInstallerFactory.GetInstaller(new Update(folder + "\\x.xml")).InstallUpdate();
		}

		[Fact]
		public void AFailedExtractionOrNoCommandForTheLanguageFailsTheInstall()
		{
			const string command = "<Cmdline id=\"EN\">/bin/true</Cmdline>";
			// /bin/true exits 0 and /bin/false exits nonzero; an extract program that cannot be
			// found also fails, and a command given only for DE leaves nothing to run for EN.
			Assert.True(InstallPackage("", command));
			Assert.False(InstallPackage("<ExtractCommand>/bin/false</ExtractCommand>", command));
			Assert.False(InstallPackage("<ExtractCommand>missing.exe -x</ExtractCommand>", command));
			Assert.False(InstallPackage("", "<Cmdline id=\"DE\">/bin/true</Cmdline>"));
		}

		[Fact]
		public void DeferredUpdatesExpireAfterTheirTimeSpan()
		{
			Update[] updates = Search(out SuSdk sdk);
			Update later = Pick(updates, "later")[0];
			// 31 days back is one day past the 30-day Valid_TimeSpan that the defaults set.
			later.DeferredDate = DateTime.Now.AddDays(-31).Ticks;
			// Writing DEFERRED straight into the database skips the download; only the stored date
			// matters for expiry.
			DataBase.Instance.ChangeStatus(later, UpdateStatus.DEFERRED);
			sdk.ShutDownApplication();

			// The new SDK, started by this Instance read after the shutdown, is the one that
			// reports it as EXPIRED.
			Assert.Equal("EXPIRED", Status(SuSdk.Instance, "later"));
			SuSdk.Instance.ShutDownApplication();
		}

		[Fact]
		public void AnUpdateThatNeedsARebootIsSettledByItsDetectInstallAtTheNextStart()
		{
			Update[] updates = Search(out SuSdk sdk);
			Update[] result = sdk.InstallUpdates(Pick(updates, "reboot", "bad"), null);
			// reboot is left pending while bad fails at once; the pending one is settled only when
			// a new SDK starts.
			Assert.Equal(new[] { "INSTALL_PENDING", "INSTALL_FAILED" }, result.Select(u => u.Status.ToString()));
			sdk.ShutDownApplication();

			Assert.Equal("INSTALL_SUCCESSFUL", Status(SuSdk.Instance, "reboot"));
			SuSdk.Instance.ShutDownApplication();
		}

		[Fact]
		public void AfterAnImmediateRebootTheRestIsInstalledByTheRunEntry()
		{
			Update[] updates = Search(out SuSdk sdk);
			Update[] result = sdk.InstallUpdates(Pick(updates, "restart", "good"), null);
			// The immediate reboot stops the run, so good is left waiting and its flag is not yet
			// written.
			Assert.Equal(new[] { "INSTALL_PENDING", "INSTALL_AFTER_REBOOT" }, result.Select(u => u.Status.ToString()));
			Assert.False(File.Exists(Session + "good.flag"));
			sdk.ShutDownApplication();
			// Waits for the registry write-out, as the environment tests do, before reading the
			// Run key from the store.
			Thread.Sleep(3500);
			Assert.Contains("Rendavan.exe CONTINUEINSTALL", File.ReadAllText(Install.Key(Run) + "/values.xml"));

			// The Run entry starts the program so.
			Process.Start(new ProcessStartInfo(Install.Folder + "Rendavan.exe", "CONTINUEINSTALL") { UseShellExecute = false }).WaitForExit();
			Assert.True(File.Exists(Session + "good.flag"));
			Assert.Equal("INSTALL_SUCCESSFUL", Status(SuSdk.Instance, "good"));
			SuSdk.Instance.ShutDownApplication();
			Thread.Sleep(3500);
			// Once the rest is installed the entry is removed, so the program does not continue
			// again on the next start.
			Assert.DoesNotContain("CONTINUEINSTALL", File.ReadAllText(Install.Key(Run) + "/values.xml"));
		}

		[Fact]
		public void AnInfPackageInstallsOnlyForADeviceOfThisMachine()
		{
			Update[] updates = Search(out SuSdk sdk);
			// Saved so that the finally block can restore the machine's device list.
			string devices = File.ReadAllText(Install.Folder + "devices.txt");
			try
			{
				// With only PID_0002 listed the driver fails; with PID_0001 listed after a '#'
				// comment line it installs.
				File.WriteAllText(Install.Folder + "devices.txt", "USB\\VID_7E57&PID_0002\n");
				Assert.Equal(UpdateStatus.INSTALL_FAILED, sdk.InstallUpdates(Pick(updates, "driver"), null)[0].Status);
				File.WriteAllText(Install.Folder + "devices.txt", "# scanner\nUSB\\VID_7E57&PID_0001\n");
				Assert.Equal(UpdateStatus.INSTALL_SUCCESSFUL, sdk.InstallUpdates(Pick(updates, "driver"), null)[0].Status);
			}
			finally
			{
				File.WriteAllText(Install.Folder + "devices.txt", devices);
			}
			sdk.ShutDownApplication();
		}

		[Fact]
		public void TheInfParserGivesTheHardwareIdsOfTheNamedDevicesOfTheManufacturer()
		{
			string inf = Path.Combine(Install.Data, "installs", "packages", "driver.inf");
			// The ids of the named devices are joined with commas, and names may be given either
			// as a %...% token or as plain text; an unknown manufacturer gives an empty string,
			// not null.
			Assert.Equal(@"USB\VID_7E57&PID_0001,USB\VID_7E57&PID_0002", new INFParser(inf, "Evritra", new[] { "%Scanner%", "Evritra Camera" }).HardwareID);
			Assert.Equal("", new INFParser(inf, "Other", new[] { "Evritra Scanner" }).HardwareID);
		}
	}
}
