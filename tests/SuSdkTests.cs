/*
 * Tests SuSdk against the tests' local repository. They cover the applicable-update search,
 * statuses that outlive a restart, progress and cancel of a running search, and the one-instance
 * rule. Each test gets a fresh SDK from LocalSdk, which ends the current one, deletes the saved
 * session database and points the settings at the local repository. Ids turns updates into sorted
 * "id status" strings, so results compare without regard to order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Rendavan.Beans;
using Rendavan.Egather;
using Rendavan.Engine;
using Rendavan.Environment;
using Rendavan.Sdk;
using Rendavan.Sdk.Event;
using Rendavan.Sdk.Exceptions;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class SuSdkTests
	{
		/// <summary>
		/// An SDK on the tests' local repository, with an empty database.
		/// </summary>
		static SuSdk LocalSdk()
		{
			// The running SDK is ended before its database file is deleted, so the next Instance
			// starts with none.
			SuSdk.Instance.ShutDownApplication();
			File.Delete(Install.Folder + "session/updates.ser");
			EnvironmentManager.Instance.RepositoryMode = "LOCAL";
			EnvironmentManager.Instance.LocalRepositoryLocation = Path.Combine(Install.Data, "repository");
			return SuSdk.Instance;
		}

		static string[] Ids(IEnumerable<Update> updates)
		{
			// Sorting makes, for example, "runtime-1 PICK_LIST" come before "viewer-2 PICK_LIST"
			// whatever order the search returned.
			return updates.Select(u => u.Id + " " + u.Status).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void ASearchOfTheLocalRepositoryFindsTheApplicableUpdates()
		{
			SuSdk sdk = LocalSdk();
			SystemProperties properties = sdk.GetSystemProperties();
			Assert.False(string.IsNullOrEmpty(properties.Os));
			Assert.Equal(EnvironmentManager.Instance.NLSOSLang, properties.OsLanguage);
			Assert.Equal(EnvironmentManager.Instance.MTM, properties.Mtm);

			Update[] updates = sdk.GetApplicableUpdates();

			Assert.Equal(new[] { "runtime-1 PICK_LIST", "viewer-2 PICK_LIST" }, Ids(updates));
			Assert.Equal(Ids(updates), Ids(sdk.GetUpdatesByStatus(UpdateStatus.PICK_LIST)));
			// The search leaves a copy of the viewer descriptor in the session folder.
			Assert.True(File.Exists(Install.Folder + "session/viewer/viewer.xml"));
			sdk.ShutDownApplication();
		}

		[Fact]
		public void DeclinedAndDeferredUpdatesKeepTheirStatusInLaterSearches()
		{
			SuSdk sdk = LocalSdk();
			Update[] updates = sdk.GetApplicableUpdates();
			Update viewer = updates.Single(u => u.Id == "viewer-2"), runtime = updates.Single(u => u.Id == "runtime-1");
			DataBase.Instance.ChangeStatus(viewer, UpdateStatus.DECLINED);
			// The deferred date is set on the update before its status changes to DEFERRED.
			runtime.DeferredDate = DateTime.Now.Ticks;
			DataBase.Instance.ChangeStatus(runtime, UpdateStatus.DEFERRED);
			Assert.Equal(new[] { "runtime-1 DEFERRED", "viewer-2 DECLINED" }, Ids(sdk.GetApplicableUpdates()));
			sdk.ShutDownApplication();
			// A second shutdown of an already ended SDK must not throw.
			sdk.ShutDownApplication();

			// Here updates.ser is not deleted, so the new instance must read the changed statuses
			// back from it.
			sdk = SuSdk.Instance;
			Assert.Equal(new[] { "runtime-1 DEFERRED", "viewer-2 DECLINED" }, Ids(sdk.GetApplicableUpdates()));
			Assert.Equal(new[] { "runtime-1 DEFERRED" }, Ids(sdk.GetUpdatesByStatus(UpdateStatus.DEFERRED)));
			sdk.ShutDownApplication();
		}

		/// <summary>
		/// Runs a search on another thread and calls whileRunning once the SDK reports a task
		/// running; the wait also ends if the thread finishes first. Returns the search's result
		/// after joining.
		/// </summary>
		static Update[] SearchInBackground(SuSdk sdk, Action<SuSdk> whileRunning)
		{
			Update[] found = null;
			Thread search = new Thread(() => found = sdk.GetApplicableUpdates());
			search.Start();
			while (!sdk.IsTaskRunning() && search.IsAlive)
				Thread.Sleep(1);
			whileRunning(sdk);
			search.Join();
			return found;
		}

		[Fact]
		public void TheProgressGrowsWhileASearchRunsAndACancelStopsIt()
		{
			SuSdk sdk = LocalSdk();
			List<int> progress = new List<int>();
			Update[] found = SearchInBackground(sdk, s =>
			{
				// Samples the progress every 5 ms until the task ends.
				while (s.IsTaskRunning())
				{
					TaskEvent e = s.getCurrentTaskProgress();
					progress.Add(e.Progress);
					Assert.NotNull(e.Event.GroupProcessName);
					Thread.Sleep(5);
				}
			});
			Assert.Equal(2, found.Length);
			// A highest sample above the first shows the progress grew during the search.
			Assert.True(progress.Max() > progress[0]);

			// Gathering the facts again makes the search long enough to be caught running.
			EgatherManager.InvalidateEgather();
			// A cancelled search returns an empty array.
			Assert.Empty(SearchInBackground(sdk, s => s.CancelCurrentTask()));
			sdk.ShutDownApplication();
		}

		[Fact]
		public void OnlyOneInstanceRunsAtATime()
		{
			SuSdk.Instance.ShutDownApplication();
			// Holding the named semaphore with a count of one makes this process look like another
			// running SDK.
			Semaphore otherInstance = new Semaphore(1, 1, "Rendavan.SuSdk");
			Assert.True(otherInstance.WaitOne(0));
			Assert.Throws<AnotherInstanceRunningException>(() => SuSdk.Instance);
			// Released so the SDK can be created and ended again.
			otherInstance.Release();
			SuSdk.Instance.ShutDownApplication();
		}
	}
}
