/*
 * Loads the viewer and runtime package descriptors with Install.Load and checks what an Update
 * gives from them. This covers its title, its installer, readme and license files as full local
 * paths, the installer's size, whether a license exists and its install commands. Names reads the
 * LocalPath of each FileToDownloadBean in a list.
 */
using System.IO;
using System.Linq;
using Rendavan.Beans;
using Telrevex.FileDownloader;
using Telrevex.XmlPackageProcessor;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class UpdateTests
	{
		static string[] Names(System.Collections.IList files)
		{
			return files.Cast<FileToDownloadBean>().Select(f => f.LocalPath).ToArray();
		}

		[Fact]
		public void ADescriptorGivesItsTitleFilesAndCommandInTheActiveLanguage()
		{
			Update viewer = Install.Load("viewer");
			Assert.Equal("viewer.xml", viewer.FileName);
			Assert.Equal("Document Viewer 2.0", viewer.Title);
			Assert.Equal(new[] { viewer.LocalPath + "install.sh" }, Names(viewer.GetInstallerFiles()));
			// The installer's size of 88 comes from the descriptor.
			Assert.Equal(88, ((FileToDownloadBean)viewer.GetInstallerFiles()[0]).Size);
			// English is active: its readme and license come before the default language's.
			Assert.Equal(new[] { viewer.LocalPath + "readme_en.txt" }, Names(viewer.GetReadmeFiles()));
			Assert.Equal(new[] { viewer.LocalPath + "license_en.txt" }, Names(viewer.GetLicenseFiles()));
			Assert.True(viewer.LicenseAvailable);
			// The runtime descriptor gives no license.
			Assert.False(Install.Load("runtime").LicenseAvailable);

			InstallCommands commands = viewer.GetInstallCommands;
			Assert.Equal(InstallType.SHELL, commands.Type);
			Assert.Equal("install.sh", commands.InstallCommand);
			// The install is a shell command running install.sh, with 0 as the expected return
			// code.
			Assert.Equal(0, commands.RC);
		}
	}
}
