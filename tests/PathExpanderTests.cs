/*
 * Tests PathExpander.getExpandedPath, which replaces %NAME% tokens inside a string and leaves the
 * text around them.
 */
using System;
using Rendavan.Environment;
using Rendavan.Gur;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class PathExpanderTests
	{
		[Fact]
		public void TokensExpandToFoldersAndTheTextAroundThemStays()
		{
			string here = System.Environment.CurrentDirectory;
			// PACKAGEPATH expands to the current directory at each place it occurs.
			Assert.Equal(here + @"\setup.exe", PathExpander.getExpandedPath(@"%PACKAGEPATH%\setup.exe"));
			Assert.Equal(@"run " + here + @"\a.exe and " + here + @"\b.exe",
				PathExpander.getExpandedPath(@"run %PACKAGEPATH%\a.exe and %PACKAGEPATH%\b.exe"));
			Assert.Equal(EnvironmentManager.InstallDirectory + @"\egather", PathExpander.getExpandedPath(@"%SWDISTAPP%\egather"));
			Assert.Equal(@"C:\IBMTOOLS\drivers", PathExpander.getExpandedPath(@"%IBMTOOLS%\drivers"));
			// Leading and trailing spaces are trimmed from the result.
			Assert.Equal("no tokens", PathExpander.getExpandedPath(" no tokens "));
			// A '%' that pairs with none stays in the text.
			Assert.Equal("50% done", PathExpander.getExpandedPath("50% done"));
			Assert.Equal(here + @"\50%", PathExpander.getExpandedPath(@"%PACKAGEPATH%\50%"));
		}

		[Fact]
		public void OtherTokensComeFromTheEnvironmentThenTheMachineRegistry()
		{
			// Written to the machine's Session Manager Environment key, which the expander reads
			// when the process environment lacks the name.
			Install.Regedit(@"[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment]",
				"\"RENDAVAN_MACHINE_VAR\"=\"/opt/machine\"");
			System.Environment.SetEnvironmentVariable("RENDAVAN_USER_VAR", "/opt/user");

			Assert.Equal(@"/opt/user\x.dll", PathExpander.getExpandedPath(@"%RENDAVAN_USER_VAR%\x.dll"));
			Assert.Equal(@"/opt/machine\x.dll", PathExpander.getExpandedPath(@"%RENDAVAN_MACHINE_VAR%\x.dll"));
			// An unset name expands to nothing, which leaves the backslash.
			Assert.Equal(@"\x.dll", PathExpander.getExpandedPath(@"%RENDAVAN_UNSET_VAR%\x.dll"));
		}
	}
}
