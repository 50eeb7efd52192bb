/*
 * Table tests for LevelVersionParser's static matchers, each case giving a pattern, a value and
 * the expected result.
 */
using System;
using Rendavan.Gur;
using Xunit;

namespace Rendavan.Tests
{
	[Collection("Installed")]
	public class LevelVersionParserTests
	{
		/// <summary>
		/// A star at both ends means contains, one at the end means prefix, one at the start means
		/// suffix, and none means whole-string equality, so 5.1 does not match 5.10; two empty
		/// strings do not match.
		/// </summary>
		[Theory]
		[InlineData("*SP2*", "Windows XP SP2 Pro", true)]
		[InlineData("*SP3*", "Windows XP SP2 Pro", false)]
		[InlineData("5.1*", "5.1.2600", true)]
		[InlineData("5.*", "5", true)]
		[InlineData("*2600", "5.1.2600", true)]
		[InlineData("5.1", "5.1", true)]
		[InlineData("5.1", "5.10", false)]
		[InlineData("", "", false)]
		public void LevelPatternsMatchByContainsPrefixSuffixOrEquality(string pattern, string value, bool expected)
		{
			Assert.Equal(expected, LevelVersionParser.parseLevel(pattern, value));
		}

		/// <summary>
		/// A caret before means at most, after means at least, and between gives an inclusive
		/// range, so 1.0^2.0 takes 2.0 but not 2.1. Parts compare as numbers, so 1.10 is below 2.0
		/// and 1.2 differs from 1.20. A comma also separates parts, text after a space is dropped,
		/// and an empty value never matches.
		/// </summary>
		[Theory]
		[InlineData("^2.0", "1.9.9", true)]
		[InlineData("^2.0", "2.0.1", false)]
		[InlineData("2.0^", "2.0", true)]
		[InlineData("2.0^", "1.10", false)]
		[InlineData("1.0^2.0", "2.0", true)]
		[InlineData("1.0^2.0", "2.1", false)]
		[InlineData("1,2^", "1,3", true)]
		[InlineData("1.2", "1.2 beta", true)]
		[InlineData("1.2", "1.20", false)]
		[InlineData("1.2^", "", false)]
		public void VersionPatternsCompareNumericallyAfterTruncation(string pattern, string value, bool expected)
		{
			Assert.Equal(expected, LevelVersionParser.parseVersion(pattern, value));
		}

		/// <summary>
		/// Without a star the pattern matches as a prefix; a star splits it into a prefix and a
		/// suffix that must both hold.
		/// </summary>
		[Theory]
		[InlineData("2373", "2373ABC", true)]
		[InlineData("2373A*", "2373ABC", true)]
		[InlineData("23*C", "2373ABC", true)]
		[InlineData("23*D", "2373ABC", false)]
		public void SupportedSystemPatternsMatchPrefixAndSuffix(string pattern, string value, bool expected)
		{
			Assert.Equal(expected, LevelVersionParser.parseSupportedSystems(pattern, value));
		}

		[Fact]
		public void OsLanguageMatchesAnyOnStarAndOtherwiseExactly()
		{
			Assert.True(LevelVersionParser.parseOsLang("*", "EN"));
			Assert.True(LevelVersionParser.parseOsLang("EN", "EN"));
			Assert.False(LevelVersionParser.parseOsLang("en", "EN"));
			// The match is case-sensitive, and a null value throws instead of returning false.
			Assert.Throws<NullReferenceException>(() => LevelVersionParser.parseOsLang("EN", null));
		}
	}
}
