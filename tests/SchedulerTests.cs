/*
 * Checks that the weekly scheduler settings kept by EnvironmentManager reach the registry when the
 * SDK shuts down. Registered drops SchedulerManager's cached static instance and sets the
 * settings. It then ends the SDK and reads five values under the product's key in
 * HKEY_LOCAL_MACHINE, joining them with "|" into one comparable string. An hour of 25 is used to
 * check that the task comes out blank and the scheduler is switched off, after which the test puts
 * valid settings back.
 */
using System.Reflection;
using Microsoft.Win32;
using Rendavan.Commonscheduler;
using Rendavan.Environment;
using Rendavan.Sdk;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class SchedulerTests
	{
		/// <summary>
		/// Ends an SDK with the scheduler settings given, and reads the Common Scheduler's area
		/// for the product: its task, parameters, mode, day of week and hour.
		/// </summary>
		static string Registered(string notifyOptions, string runAt)
		{
			SuSdk sdk = SuSdk.Instance;
			// Nulls SchedulerManager's private static instance field by reflection, so each call
			// of this helper starts without the instance an earlier call left.
			typeof(SchedulerManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			EnvironmentManager em = EnvironmentManager.Instance;
			em.SchedulerAbility = "YES";
			em.SchedulerFrecuency = "WEEKLY";
			em.SchedulerRunOn = "MONDAY";
			em.SchedulerRunAt = runAt;
			em.SchedulerSearchMode = "RECOMMENDED";
			em.SchedulerNotifyOptions = notifyOptions;
			// Ending the SDK is the step expected to write the settings into the registry read
			// below.
			sdk.ShutDownApplication();
			// A value that is absent comes back from GetValue as null and joins as an empty
			// string, so a missing Task still gives a string of four separators and the other
			// values.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Evritra\Scheduler\System Update"))
				return key.GetValue("Task") + "|" + key.GetValue("TaskParameters") + "|" + key.GetValue("Mode") + "|" + key.GetValue("DayOfTheWeek") + "|" + key.GetValue("Hour");
		}

		[Fact]
		public void TheSavedScheduleIsRegisteredWhenTheSdkEnds()
		{
			// NOTIFY gives the LIST action: the parameters, Mode 4, day 1 for MONDAY and hour 12
			// are what WEEKLY, MONDAY, "12" and RECOMMENDED give.
			Assert.Equal(Install.Folder + "rendavan.exe|/CM -search R -action LIST -scheduler|4|1|12", Registered("NOTIFY", "12"));
			// Only the action changes with the notify option, here to INSTALL.
			Assert.Equal(Install.Folder + "rendavan.exe|/CM -search R -action INSTALL -scheduler|4|1|12", Registered("DOWNLOADANDINSTALL", "12"));
		}

		[Fact]
		public void AnInvalidScheduleDisablesTheSchedulerAndBlanksTheTask()
		{
			// With hour 25 the Task value is empty or absent, so the string starts with the
			// separator.
			Assert.StartsWith("|", Registered("NOTIFY", "25"));
			Assert.Equal("NO", EnvironmentManager.Instance.SchedulerAbility);
			// Valid settings are saved again through one more shutdown, so later tests in the
			// collection find the scheduler enabled at hour 12.
			EnvironmentManager.Instance.SchedulerAbility = "YES";
			EnvironmentManager.Instance.SchedulerRunAt = "12";
			SuSdk.Instance.ShutDownApplication();
		}
	}
}
