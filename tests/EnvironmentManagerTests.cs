/*
 * Tests the EnvironmentManager singleton against the registry store. Install.Restart clears the
 * cached instance, so the next Instance read builds a new manager from what is stored. closeEM
 * followed by a wait for the registry flush writes changes back before that restart. All tests
 * share one store in the Installed collection, so each one begins with a restart. Policy values
 * are imported through Install.Regedit and deleted again, so later tests see only the preferences.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Rendavan.Environment;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class EnvironmentManagerTests
	{
		/// <summary>
		/// Relative to HKEY_LOCAL_MACHINE; Install.Key turns it into a folder of the on-disk store,
		/// and the tests append UserSettings subkeys to it.
		/// </summary>
		const string PREFERENCES = @"Software\Evritra\System Update\Preferences";
		/// <summary>
		/// A full .reg path including the hive, because Install.Regedit writes it as a bracketed
		/// section header; putting a minus after the bracket deletes the key.
		/// </summary>
		const string POLICY = @"HKEY_LOCAL_MACHINE\Software\Policies\Evritra\System Update\Preferences\UserSettings\General";

		/// <summary>
		/// Mono writes registry changes out about three seconds after they are made.
		/// </summary>
		static void AwaitRegistryFlush()
		{
			// 3500 ms leaves half a second of margin over the three-second write-out.
			Thread.Sleep(3500);
		}

		[Fact]
		public void FirstStartImportsTheDefaultsAndCloseWritesChangesBack()
		{
			// Changes other tests made are written out before the preferences go.
			AwaitRegistryFlush();
			// Deletes the key's folder in the store, found through Install.Key, rather than using
			// the registry API; true removes its subkeys with it.
			if (Directory.Exists(Install.Key(PREFERENCES)))
				Directory.Delete(Install.Key(PREFERENCES), true);
			// The Common Scheduler's area, which ending an SDK writes, goes too.
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\Evritra\Scheduler", false);
			// With no preferences left, the next Instance read has to import the defaults.
			Install.Restart();

			EnvironmentManager em = EnvironmentManager.Instance;
			// Each value asserted here comes from the imported defaults.
			Assert.Equal("SUPPORTCENTER", em.RepositoryMode);
			Assert.Equal("NOTIFY", em.SchedulerNotifyOptions);
			Assert.Equal(new[] { "localhost" }, em.Domains);
			Assert.Equal("30", em.Valid_TimeSpan);
			Assert.Equal("1", em.HelloClientLevel);
			// No Common Scheduler is installed, so the interface disables the scheduler.
			Assert.Equal("DISABLE", em.SchedulerLock);
			Assert.Equal("FALSE", em.Installed);
			// Multiline lets ^ match at any line of the log, and the line must start with a
			// timestamp that has three fractional digits.
			Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} INFO Starting Environment Manager", RegexOptions.Multiline),
				File.ReadAllText(Install.Folder + "logs/Rendavan.log"));

			em.RepositoryMode = "LOCAL";
			em.Password = "s3cret";
			// closeEM stores the changed values; the flush wait lets them reach the store before
			// the restart reads them back.
			em.closeEM();
			AwaitRegistryFlush();
			Install.Restart();

			em = EnvironmentManager.Instance;
			Assert.Equal("LOCAL", em.RepositoryMode);
			Assert.Equal("s3cret", em.Password);
			// The registry holds the password in a form other than the typed text, while the
			// property above gives back the plain text.
			Assert.Equal("czNjcmV0", Registry.LocalMachine.OpenSubKey(PREFERENCES + @"\UserSettings\Connection").GetValue("Password"));
		}

		[Fact]
		public void PreferencesThatTheDefaultsCannotRepairEndTheStart()
		{
			Install.Restart();
			EnvironmentManager.Instance.closeEM();
			// The fresh start and close leave full preferences, so AskBeforeClosing exists to be
			// deleted; only the defaults file could restore it.
			Registry.LocalMachine.OpenSubKey(PREFERENCES + @"\UserSettings\General", true).DeleteValue("AskBeforeClosing");
			AwaitRegistryFlush();
			string defaults = Install.Folder + "default/default.reg";
			// Hiding the defaults file removes the source of repair; the finally block puts it
			// back so the other tests still find it.
			File.Move(defaults, defaults + ".hidden");
			try
			{
				Install.Restart();
				// Instance is read on a task, so Wait throws an AggregateException whose
				// InnerException is the expected one; if the 30000 ms run out, Wait returns false
				// with no exception and the assert fails on null.
				System.Threading.Tasks.Task<EnvironmentManager> start = System.Threading.Tasks.Task.Run(() => EnvironmentManager.Instance);
				Assert.IsType<EnvManRebootException>(Record.Exception(() => start.Wait(30000))?.InnerException);
			}
			finally
			{
				File.Move(defaults + ".hidden", defaults);
			}

			// The next start imports the defaults again.
			Install.Restart();
			Assert.Equal("YES", EnvironmentManager.Instance.AskBeforeClosing);
		}

		[Fact]
		public void EachSettingsObjectReadsItsOwnKeyAndTheVendorLeavesTheSchedulerPath()
		{
			Install.Restart();
			EnvironmentManager em = EnvironmentManager.Instance;
			const string product = @"Software\Evritra\System Update";
			RUserSettings user = new RUserSettings(@"\Preferences", product, "HKEY_LOCAL_MACHINE");
			RUCSettings uc = new RUCSettings(@"\Preferences", product, "HKEY_LOCAL_MACHINE");
			new RUserSettings(@"\Elsewhere", product, "HKEY_LOCAL_MACHINE");
			new RUCSettings(@"\Elsewhere", product, "HKEY_LOCAL_MACHINE");
			Assert.Equal("3", user.UNCMaxAttempts);
			Assert.Equal("32768", uc.LocalRepositoryBlockSize);

			// A vendor that is not stored is looked up again.
			string path = em.Path;
			// false keeps DeleteValue from throwing when Vendor is already gone; registry paths
			// ignore case, so SOFTWARE names the same key as product.
			Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\System Update", true).DeleteValue("Vendor", false);
			// Path is read before the deletion and must stay the same after the vendor lookup runs
			// again.
			Assert.Equal("UNDEFINED", em.Vendor);
			Assert.Equal(path, em.Path);
		}

		[Fact]
		public void APolicyWinsOverThePreferenceAndIsNotWrittenBack()
		{
			Install.Restart();
			EnvironmentManager em = EnvironmentManager.Instance;
			// The preference is set to YES first, so a NO read later can only come from the
			// policy.
			em.DisplayLicenseNotice = "YES";
			em.closeEM();
			AwaitRegistryFlush();
			// The values are read in order up to the first one missing, so the policy holds those before it.
			Install.Regedit("[" + POLICY + "]", "\"AskBeforeClosing\"=\"NO\"", "\"DisplayInformationScreen\"=\"NO\"", "\"DisplayLicenseNotice\"=\"NO\"");
			Install.Restart();

			em = EnvironmentManager.Instance;
			Assert.Equal("NO", em.DisplayLicenseNotice);
			// This close must not store the policy's NO as a preference; the read after the policy
			// is deleted shows that YES remained.
			em.closeEM();
			AwaitRegistryFlush();
			Install.Regedit("[-" + POLICY + "]");
			Install.Restart();

			Assert.Equal("YES", EnvironmentManager.Instance.DisplayLicenseNotice);
		}
	}
}
