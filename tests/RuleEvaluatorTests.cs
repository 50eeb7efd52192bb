/*
 * Tests RuleEvaluator on rule elements parsed from XML strings. Eval loads a string, turns it into
 * a rule with Rules.Read, and evaluates it with the gathered facts from EgatherManager and the
 * offered co-requisite. During the call it sets the current directory to the detection data
 * folder, so %PACKAGEPATH% resolves there. Registry rules read a test key filled through
 * Install.Regedit; file rules use check.sh in that folder and the test assembly.
 */
using System.IO;
using System.Xml;
using Rendavan.Beans;
using Rendavan.Egather;
using Rendavan.Gur;
using Telrevex.XmlPackageProcessor;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class RuleEvaluatorTests
	{
		/// <summary>
		/// The only offered co-requisite, so _Coreq rules can match RUNTIME by version or level,
		/// and VIEWER is never found.
		/// </summary>
		static readonly CoreqID[] offered = { new CoreqID { PackageId = "RUNTIME", PackageVersion = "1.2" } };

		/// <summary>
		/// Evaluates a rule element from the detection folder, with co-requisites in use.
		/// </summary>
		static bool Eval(string rule, RuleEvaluator evaluator = null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(rule);
			// The directory is restored in finally, because other tests expand PACKAGEPATH from
			// it.
			string directory = System.Environment.CurrentDirectory;
			System.Environment.CurrentDirectory = Path.Combine(Install.Data, "detection");
			try
			{
				// A passed evaluator is used instead of a new one, so the parent co-requisites it
				// collects can be read after the call.
				return (evaluator ?? new RuleEvaluator(EgatherManager.Egather, offered, true)).EvaluateRule(Rules.Read(document.DocumentElement));
			}
			finally
			{
				System.Environment.CurrentDirectory = directory;
			}
		}

		static string Value(string type, string check)
		{
			// Wraps a value check on the RendavanTest key with the given registry type.
			return "<_RegistryKeyValue type=\"" + type + "\"><Key>HKEY_LOCAL_MACHINE\\SOFTWARE\\RendavanTest</Key>" + check + "</_RegistryKeyValue>";
		}

		[Fact]
		public void RegistryRulesReadKeysAndEachValueType()
		{
			// Each value has a different registry type, and Long holds 300 characters.
			Install.Regedit(@"[HKEY_LOCAL_MACHINE\SOFTWARE\RendavanTest]", "\"Version\"=\"2.5.1\"", "\"Count\"=dword:00000005",
				"\"Blob\"=hex:01,ff", "\"Paths\"=hex(7):61,00,00,00,62,00,00,00,00,00", "\"Long\"=\"" + new string('x', 300) + "\"");

			// A key rule holds when any of its listed keys exists.
			Assert.True(Eval(@"<_RegistryKey><Key>HKEY_LOCAL_MACHINE\SOFTWARE\Missing</Key><Key>HKEY_LOCAL_MACHINE\SOFTWARE\RendavanTest</Key></_RegistryKey>"));
			Assert.False(Eval(@"<_RegistryKey><Key>HKEY_LOCAL_MACHINE\SOFTWARE\Missing</Key></_RegistryKey>"));
			Assert.True(Eval(Value("REG_SZ", "<KeyName>Version</KeyName><Value>2.5.1</Value>")));
			Assert.False(Eval(Value("REG_SZ", "<KeyName>Version</KeyName><Value>2.5</Value>")));
			// A multi-string matches only when the listed values are exactly its entries: one that
			// is wrong, missing or extra fails.
			Assert.True(Eval(Value("REG_MULTI_SZ", "<KeyName>Paths</KeyName><Value>a</Value><Value>b</Value>")));
			Assert.False(Eval(Value("REG_MULTI_SZ", "<KeyName>Paths</KeyName><Value>a</Value><Value>c</Value>")));
			Assert.False(Eval(Value("REG_MULTI_SZ", "<KeyName>Paths</KeyName><Value>a</Value>")));
			Assert.False(Eval(Value("REG_MULTI_SZ", "<KeyName>Paths</KeyName><Value>a</Value><Value>b</Value><Value>c</Value>")));
			Assert.True(Eval(Value("REG_DWORD", "<KeyName>Count</KeyName><Value>5</Value>")));
			Assert.False(Eval(Value("REG_DWORD", "<KeyName>Count</KeyName><Value>6</Value>")));
			// Binary values compare as comma-separated hex bytes, length included, so one byte
			// fewer or more fails.
			Assert.True(Eval(Value("REG_BINARY", "<KeyName>Blob</KeyName><Value>01,ff</Value>")));
			Assert.False(Eval(Value("REG_BINARY", "<KeyName>Blob</KeyName><Value>01,fe</Value>")));
			Assert.False(Eval(Value("REG_BINARY", "<KeyName>Blob</KeyName><Value>01</Value>")));
			Assert.False(Eval(Value("REG_BINARY", "<KeyName>Blob</KeyName><Value>01,ff,00</Value>")));
			// Level and Version apply the parser's patterns to the value read: the DWORD 5 passes
			// 4^, and 2.5.1 fails ^2.0.
			Assert.True(Eval(Value("REG_SZ", "<KeyName>Version</KeyName><Level>2.5.*</Level>")));
			Assert.False(Eval(Value("REG_SZ", "<KeyName>Version</KeyName><Level>3.*</Level>")));
			Assert.True(Eval(Value("REG_DWORD", "<KeyName>Count</KeyName><Version>4^</Version>")));
			Assert.False(Eval(Value("REG_SZ", "<KeyName>Version</KeyName><Version>^2.0</Version>")));
			Assert.False(Eval(Value("REG_SZ", "<KeyName>Missing</KeyName><Value>2.5.1</Value>")));
			// A value longer than the reader's buffer reads as none.
			Assert.Null(Wow64RegistryKey.QueryRegValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\RendavanTest", "Long", RegType.STRING));
		}

		[Fact]
		public void FileRulesLookFromThePackageFolder()
		{
			string assembly = typeof(RuleEvaluatorTests).Assembly.Location;
			// Taken from the file's own UTC write time, so the date rule is checked against the
			// day the file actually carries.
			string date = File.GetLastWriteTimeUtc(Path.Combine(Install.Data, "detection", "check.sh")).ToString("yyyy-MM-dd");

			Assert.True(Eval(@"<_FileExists><File>%PACKAGEPATH%\check.sh</File></_FileExists>"));
			Assert.False(Eval(@"<_FileExists><File>%PACKAGEPATH%\missing.sh</File></_FileExists>"));
			Assert.True(Eval("<_FileVersion><File>" + assembly + "</File><Version>1.0^</Version></_FileVersion>"));
			Assert.False(Eval("<_FileVersion><File>" + assembly + "</File><Version>1.1^</Version></_FileVersion>"));
			Assert.True(Eval("<_FileVersion><File>" + assembly + "</File><Level>1.0.*</Level></_FileVersion>"));
			Assert.False(Eval("<_FileVersion><File>" + assembly + "</File><Level>2.*</Level></_FileVersion>"));
			Assert.True(Eval(@"<_FileDate><File>%PACKAGEPATH%\check.sh</File><Date>" + date + "</Date></_FileDate>"));
			Assert.False(Eval(@"<_FileDate><File>%PACKAGEPATH%\check.sh</File><Date>1999-01-01</Date></_FileDate>"));
		}

		[Fact]
		public void AnExternalDetectionProgramIsRunThroughTheLauncher()
		{
			// The rule holds when the program's exit code equals rc: check.sh 3 passes with rc 3
			// and fails with rc 0.
			Assert.True(Eval("<_ExternalDetection rc=\"3\">check.sh 3</_ExternalDetection>"));
			Assert.False(Eval("<_ExternalDetection rc=\"0\">check.sh 3</_ExternalDetection>"));
		}

		[Fact]
		public void CoreqAndFactRulesUseTheOfferedUpdatesAndTheGatheredFacts()
		{
			EgatherParser facts = EgatherManager.Egather;
			// The fact rules below are built from the gathered values themselves, so they hold on
			// any machine the tests run on.
			Assert.NotNull(facts.MTM);

			Assert.True(Eval("<_Coreq name=\"RUNTIME\"><Version>1.0^</Version></_Coreq>"));
			Assert.False(Eval("<_Coreq name=\"RUNTIME\"><Version>2.0^</Version></_Coreq>"));
			Assert.True(Eval("<_Coreq name=\"RUNTIME\"><Level>1.*</Level></_Coreq>"));
			// VIEWER is not offered, so even a * level fails.
			Assert.False(Eval("<_Coreq name=\"VIEWER\"><Level>*</Level></_Coreq>"));
			Assert.True(Eval("<_SupportedSystem><Pattern>ZZZZ</Pattern><Pattern>" + facts.MTM + "</Pattern></_SupportedSystem>"));
			Assert.False(Eval("<_SupportedSystem><Pattern>ZZZZ</Pattern></_SupportedSystem>"));
			Assert.True(Eval("<_OSLang>" + facts.OSLanguage + "</_OSLang>"));
			Assert.False(Eval("<_OSLang>XX</_OSLang>"));
			Assert.True(Eval("<_OS>" + facts.OS + "</_OS>"));
			Assert.False(Eval("<_OS>Windows*</_OS>"));
		}

		[Fact]
		public void AndOrAndNotCombineRules()
		{
			// A * language always holds and XX never does, which gives fixed true and false
			// leaves.
			const string yes = "<_OSLang>*</_OSLang>";
			const string no = "<_OSLang>XX</_OSLang>";
			Assert.True(Eval("<And>" + yes + yes + "</And>"));
			Assert.False(Eval("<And>" + yes + no + "</And>"));
			Assert.True(Eval("<Or>" + no + yes + "</Or>"));
			Assert.False(Eval("<Or>" + no + "</Or>"));
			Assert.True(Eval("<Not>" + no + "</Not>"));
			// A Not around an Or that holds is false.
			Assert.False(Eval("<Not><Or>" + no + yes + "</Or></Not>"));

			// A co-requisite after a Not is outside it, so it is a parent.
			RuleEvaluator evaluator = new RuleEvaluator(EgatherManager.Egather, offered, true);
			// The same evaluator is passed to the next assert, which reads the co-requisites it
			// collected during this evaluation.
			Assert.True(Eval("<And><Not>" + no + "</Not><_Coreq name=\"RUNTIME\"><Level>*</Level></_Coreq></And>", evaluator));
			Assert.Equal(new[] { "RUNTIME" }, System.Linq.Enumerable.Select(evaluator.GetParentCoreqs(), c => c.PackageId));
		}
	}
}
