/*
 * Tests the install ordering with co-requisites, the saved database and the applicability trace,
 * using the tests' packages installed, viewer, runtime and legacy. DataBase is a singleton that
 * reloads its saved statuses after ShutDownDataBase, as the second test shows. For that reason,
 * tests needing a clean state first call EmptyDataBase. The trace test also changes the current
 * directory and the debug setting and restores both.
 */
using System;
using System.IO;
using System.Linq;
using Rendavan.Beans;
using Rendavan.Coreq;
using Rendavan.Engine;
using Rendavan.Environment;
using Rendavan.Gur;
using Telrevex.XmlPackageProcessor;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class CoreqProcessorTests
	{
		/// <summary>
		/// An empty database: the saved one is forgotten.
		/// </summary>
		static DataBase EmptyDataBase()
		{
			// The shutdown runs first because it saves the database; deleting the file afterwards
			// means the next Instance starts empty.
			DataBase.Instance.ShutDownDataBase();
			File.Delete(Install.Folder + "session/updates.ser");
			return DataBase.Instance;
		}

		static string[] Ids(System.Collections.IList updates)
		{
			return updates.Cast<Update>().Select(u => u.Id).OrderBy(id => id).ToArray();
		}

		[Fact]
		public void TheApplicableUpdatesComeInInstallOrderWithTheirSeveritiesAndArePickListed()
		{
			DataBase db = EmptyDataBase();
			Update[] offered = { Install.Load("installed"), Install.Load("viewer"), Install.Load("runtime"), Install.Load("legacy") };
			foreach (Update update in offered)
			{
				db.Add(update);
				// Each status is set to NEW after Add, so the processor itself must move the
				// applicable ones to PICK_LIST.
				update.Status = UpdateStatus.NEW;
			}

			// installed and legacy are expected to drop out, leaving only the viewer and its
			// co-requisite.
			Update[] applicable = new OrderOfInstallProcessor().ProcessUpdates(offered);

			// The runtime is a co-requisite of the viewer, so it comes first.
			Assert.Equal(new[] { "runtime-1", "viewer-2" }, applicable.Select(u => u.Id));
			// The viewer's override makes it critical, and so its co-requisite too.
			Assert.All(applicable, u => Assert.Equal(SeverityType.CRITICAL, u.Package.Severity.Type));
			Assert.Equal(new[] { "RUNTIME" }, applicable[1].CoreqId.Select(c => c.PackageId));
			Assert.Equal(new[] { "runtime-1", "viewer-2" }, Ids(db.GetUpdateWithStatus(UpdateStatus.PICK_LIST)));
		}

		[Fact]
		public void TheDataBaseKeepsStatusesAcrossRestartsAndExpiresOldDeferrals()
		{
			DataBase db = EmptyDataBase();
			Update runtime = Install.Load("runtime"), viewer = Install.Load("viewer");
			db.Add(runtime);
			db.Add(viewer);
			// The runtime is deferred now and the viewer 31 days ago; after the reload only the
			// older deferral becomes EXPIRED.
			runtime.DeferredDate = DateTime.Now.Ticks;
			db.ChangeStatus(runtime, UpdateStatus.DEFERRED);
			viewer.DeferredDate = DateTime.Now.AddDays(-31).Ticks;
			db.ChangeStatus(viewer, UpdateStatus.DEFERRED);
			db.ShutDownDataBase();

			db = DataBase.Instance;
			Update[] deferred = db.GetUpdateWithStatus(UpdateStatus.DEFERRED).Cast<Update>().ToArray();
			Assert.Equal(new[] { "runtime-1" }, deferred.Select(u => u.Id));
			// The title must survive the restart too, not only the status.
			Assert.Equal("Document Runtime 1.2", deferred[0].Title);
			Assert.Equal(new[] { "viewer-2" }, Ids(db.GetUpdateWithStatus(UpdateStatus.EXPIRED)));
		}

		[Fact]
		public void WithDebugEnabledEachEvaluationIsTracedAsATree()
		{
			string trace = Install.Folder + "logs/ApplicabilityRulesTrace.txt";
			File.Delete(trace);
			Update viewer = Install.Load("viewer");
			string directory = System.Environment.CurrentDirectory;
			// DebugEnable makes the rule evaluation write the trace file; the finally block
			// restores it even when an assertion fails.
			EnvironmentManager.Instance.DebugEnable = "YES";
			try
			{
				// File checks are read relative to the current directory, so it is set to the
				// package's folder.
				System.Environment.CurrentDirectory = viewer.LocalPath;
				GUR2 gur = GUR2.CreateGur(viewer, null, null);
				Assert.False(gur.EvaluateDependencies(true));
				Assert.True(gur.EvaluateSeverityOverride());
			}
			finally
			{
				EnvironmentManager.Instance.DebugEnable = "NO";
				System.Environment.CurrentDirectory = directory;
			}

			string text = File.ReadAllText(trace);
			// Each node is traced as "-Name(result)", followed by its arguments, as in the _Coreq
			// line.
			Assert.Contains("-Dependencies(False)", text);
			Assert.Contains("-_Coreq(True), name=RUNTIME Version=1.0^", text);
			Assert.Contains("-SeverityOverride(True)", text);

			// A node keeps its children in the order they came, past ten of them.
			Node and = new Node("And", "And");
			// Twelve children check that the order is kept: a text sort would place son10 right
			// after son1, not after son9.
			for (int i = 0; i < 12; i++)
				and.AddSon(new Node("son" + i, "_OS"));
			Assert.Equal(Enumerable.Range(0, 12).Select(i => "son" + i), and.GetSons().Select(n => n.Id));
		}
	}
}
