/*
 * Tests NoEgatherDetectionMethods' file checks on temporary files and on the test assembly's own
 * file.
 */
using System;
using System.IO;
using Rendavan.Gur;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class NoEgatherDetectionMethodsTests
	{
		[Fact]
		public void AnyListedFileThatExistsSatisfiesFileExists()
		{
			string file = Path.GetTempFileName();
			// Missing and null entries are passed over until one file exists; an empty list is
			// false.
			Assert.True(NoEgatherDetectionMethods.evalFileExists(new[] { file + ".missing", null, file }));
			Assert.False(NoEgatherDetectionMethods.evalFileExists(new[] { file + ".missing", null }));
			Assert.False(NoEgatherDetectionMethods.evalFileExists(new string[0]));
			File.Delete(file);
		}

		[Fact]
		public void FileDateMatchesTheDayOfTheLastWrite()
		{
			string file = Path.GetTempFileName();
			// Noon UTC on the leap day, so the day that counts depends on the hour offset passed.
			File.SetLastWriteTimeUtc(file, new DateTime(2020, 2, 29, 12, 0, 0, DateTimeKind.Utc));
			Assert.True(NoEgatherDetectionMethods.evalFileDate(file, "2020-02-29", 0));
			Assert.False(NoEgatherDetectionMethods.evalFileDate(file, "2020-03-01", 0));
			// At 13 hours from UTC it was written on the next day.
			Assert.True(NoEgatherDetectionMethods.evalFileDate(file, "2020-03-01", 13));
			Assert.False(NoEgatherDetectionMethods.evalFileDate(file, "2020-02-29", 13));
			// A date without its day never matches, and neither does a missing file.
			Assert.False(NoEgatherDetectionMethods.evalFileDate(file, "2020-02", 0));
			Assert.False(NoEgatherDetectionMethods.evalFileDate(file + ".missing", "2020-02-29", 0));
			File.Delete(file);
		}

		[Fact]
		public void FileVersionIsComparedAsVersionOrLevel()
		{
			string file = typeof(NoEgatherDetectionMethodsTests).Assembly.Location;
			// The assembly's file version passes 1.0^ and 1.0.* but not 1.1^ or 2.*; a missing
			// file is false.
			Assert.True(NoEgatherDetectionMethods.evalFileVersionByVersion(file, "1.0^"));
			Assert.False(NoEgatherDetectionMethods.evalFileVersionByVersion(file, "1.1^"));
			Assert.True(NoEgatherDetectionMethods.evalFileVersionByLevel(file, "1.0.*"));
			Assert.False(NoEgatherDetectionMethods.evalFileVersionByLevel(file, "2.*"));
			Assert.False(NoEgatherDetectionMethods.evalFileVersionByVersion(file + ".missing", "1.0^"));
		}
	}
}
