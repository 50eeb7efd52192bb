/*
 * Declares a contract of read-write settings, each a string except the three domain lists, which
 * are string arrays; section comments group them as SCINAER, HTTPS Hello and Package, SU and a
 * closing String entry.
 */
using System;

namespace Rendavan.Environment
{
	/// <summary>
	/// Declared without an access modifier, so the interface is internal and visible only within
	/// its own assembly.
	/// </summary>
	interface UCInterface
	{
		// SCINAER SECTION
		string LocalRepositoryBlockSize
		{
			get;
			set;
		}
		string CurrentDirectory
		{
			get;
			set;
		}
		string RecoveryFlag
		{
			get;
			set;
		}
		string ClientLevel
		{
			get;
			set;
		}
		string ContactQuest
		{
			get;
			set;
		}
		string Disable
		{
			get;
			set;
		}
		string HelloClientLevel
		{
			get;
			set;
		}
		string QuestTemporarilyUnavailable
		{
			get;
			set;
		}
		string QuestRetryAfter
		{
			get;
			set;
		}
		string QuestUnavailableStartTime
		{
			get;
			set;
		}
		string[] Domains
		{
			get;
			set;
		}
		string SelectionServer
		{
			get;
			set;
		}
		string LoggerLevel
		{
			get;
			set;
		}
		string LoggerFileName
		{
			get;
			set;
		}
		string Installed
		{
			get;
			set;
		}
		string Path
		{
			get;
			set;
		}
		//HTTPS SECTION
		//HELLO
		string HTTPSHelloBlockSize
		{
			get;
			set;
		}
		/// <summary>
		/// Numeric-looking values such as retry limits and wait times are still typed as strings,
		/// so callers convert them themselves.
		/// </summary>
		string HTTPSHelloRetryLimit
		{
			get;
			set;
		}
		string HTTPSHelloRetryWaitTime
		{
			get;
			set;
		}
		string HTTPSHelloServerName
		{
			get;
			set;
		}
		string[] HTTPSHelloDomains
		{
			get;
			set;
		}

		//PACKAGE
		string HTTPSPackageBlockSize
		{
			get;
			set;
		}
		/// <summary>
		/// Package repeats the Hello group's five settings, letting each connection be configured
		/// on its own.
		/// </summary>
		string HTTPSPackageRetryLimit
		{
			get;
			set;
		}
		string HTTPSPackageRetryWaitTime
		{
			get;
			set;
		}
		string HTTPSPackageServerName
		{
			get;
			set;
		}
		string[] HTTPSPackageDomains
		{
			get;
			set;
		}

		// SU SECTION
		string InvokeStyle
		{
			get;
			set;
		}
		string MTM
		{
			get;
			set;
		}
		string NLSOS
		{
			get;
			set;
		}
		string QOS
		{
			get;
			set;
		}
		string NLSOSLang
		{
			get;
			set;
		}
		string QOSLang
		{
			get;
			set;
		}
		string HelpFileName
		{
			get;
			set;
		}

		string ActiveLanguage
		{
			get;
			set;
		}

		//String
		string Valid_TimeSpan
		{
			get;
			set;
		}

	}
}
