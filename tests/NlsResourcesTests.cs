/*
 * Tests language choice and string lookup. Start writes LanguageOverride into the product key and
 * clears NlsResources' cached instance, so the next Instance read loads again with that override.
 * LanguageLoader is built directly on a temporary folder with EN and DE subfolders and a mapping
 * file, with the thread's UI culture changed and then restored. Its third argument is the default
 * language and the optional fourth is the override.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Rendavan.Gui.Util;
using Rendavan.Nls;
using Telrevex.Nls;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class NlsResourcesTests
	{
		static NlsResources Start(string languageOverride)
		{
			Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\System Update", true).SetValue("LanguageOverride", languageOverride);
			typeof(NlsResources).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			return NlsResources.Instance;
		}

		[Fact]
		public void EnglishStringsFallBackToTheUntranslatedOnesAndTheLicenseIsFilledIn()
		{
			NlsResources nls = Start("");
			Assert.Equal("EN", nls.ActiveLanguage);
			Assert.Equal("Exit", nls.TranslatedStrings["EXIT_TEXT"]);
			Assert.Equal("System Update", nls.TranslatedStrings["ProductName"]);
			// TranslatedStrings gives null for an unknown key, while ResourceManager.GetString
			// gives the key back; an extra argument fills the placeholder, so SIZE_TEXT with 2 MB
			// becomes Size: 2 MB.
			Assert.Null(nls.TranslatedStrings["NO_SUCH_KEY"]);
			Assert.Equal("Size: 2 MB", ResourceManager.GetString("SIZE_TEXT", "2 MB"));
			Assert.Equal("NO_SUCH_KEY", ResourceManager.GetString("NO_SUCH_KEY"));
			Assert.StartsWith("System Update finds the updates", nls.License);
			// No { or # is left in the license, which shows that its placeholders were filled.
			Assert.DoesNotContain("{", nls.License);
			Assert.DoesNotContain("#", nls.License);
		}

		[Fact]
		public void AnOverrideWithoutTranslationsFallsBack()
		{
			Assert.Equal("EN", Start("FR").ActiveLanguage);
			// Resets the override so that later tests load with none.
			Start("");
		}

		[Fact]
		public void TheOverrideThenTheSystemLanguageThenTheDefaultLanguageIsChosen()
		{
			string dir = Path.Combine(Path.GetTempPath(), "rendavan-languages");
			Directory.CreateDirectory(Path.Combine(dir, "EN"));
			Directory.CreateDirectory(Path.Combine(dir, "DE"));
			string mapping = Path.Combine(dir, "mapping.xml");
			// Maps the OS language de to folder DE and to GE for the readme and license.
			File.WriteAllText(mapping, "<MappingInterface><Language os=\"de\" folder=\"DE\" package=\"GE\" /></MappingInterface>");
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
				// FR has no folder, so the de-DE culture picks DE through the mapping, ahead of
				// the default EN.
				LanguageLoader loader = new LanguageLoader(dir, mapping, "EN", "FR");
				Assert.Equal("DE", loader.ActiveLanguage);
				Assert.Equal("GE", loader.LanguageForReadmeAndLicense);
				Assert.Equal("OVERRIDE", new LanguageLoader(dir, mapping, "DE", "EN").LanguageLoadedType);

				Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
				loader = new LanguageLoader(dir, mapping, "EN");
				Assert.Equal("EN", loader.ActiveLanguage);
				Assert.Equal("DEFAULT", loader.LanguageLoadedType);
				// Neither XX nor YY has a folder, and fr has no mapping entry, so no language is
				// left.
				Assert.Throws<LanguageNotFoundException>(() => new LanguageLoader(dir, mapping, "XX", "YY"));
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}
		}
	}
}
