using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Rendavan.Environment;
using Xunit;

namespace Rendavan.Tests
{
	/// <summary>
	/// Every test runs in this collection, after the install.
	/// </summary>
	[CollectionDefinition("Installed")]
	public class InstalledCollection : ICollectionFixture<Install>
	{
	}

	/// <summary>
	/// The tests' install folder (their output folder, registered by the installer stand-in in the
	/// registry folder MONO_REGISTRY_PATH names) and their way into the registry.
	/// </summary>
	public class Install
	{
		public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
		public static readonly string Stubs;
		public static readonly string Data;
		public static readonly string Machine = System.Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");

		static Install()
		{
			string dir = Folder;
			while (!Directory.Exists(Path.Combine(dir, "stubs")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			Stubs = Path.Combine(dir, "stubs");
			Data = Path.Combine(dir, "tests", "data");
			Assert.False(string.IsNullOrEmpty(Machine), "MONO_REGISTRY_PATH must name the tests' registry folder");
			if (Directory.Exists(Machine))
				Directory.Delete(Machine, true);
			Run(Path.Combine(Stubs, "Installer", "install"), Folder);
		}

		/// <summary>
		/// Imports the .reg lines through the Regedit stand-in.
		/// </summary>
		public static void Regedit(params string[] lines)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "Windows Registry Editor Version 5.00\r\n\r\n" + string.Join("\r\n", lines) + "\r\n");
			Run("Regedit", "/s " + file);
			File.Delete(file);
		}

		/// <summary>
		/// A package of the tests' repository, loaded as the search loads it.
		/// </summary>
		public static Rendavan.Beans.Update Load(string package)
		{
			return new Rendavan.Beans.Update(Path.Combine(Data, "repository", package) + "\\" + package + ".xml");
		}

		/// <summary>
		/// The folder of a machine key in Mono's registry store.
		/// </summary>
		public static string Key(string path)
		{
			return Path.Combine(Machine, "LocalMachine", path.Replace('\\', '/').ToLower());
		}

		/// <summary>
		/// Forgets the EnvironmentManager, so the next Instance starts it again.
		/// </summary>
		public static void Restart()
		{
			typeof(EnvironmentManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		static void Run(string file, string arguments)
		{
			var p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}
	}
}
