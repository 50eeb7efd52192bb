namespace Rendavan.Environment
{

	/// <summary>
	/// Read and Write Machine Settings from RenderUpdateClient.
	/// </summary>
	public class RUCSettings: Settings , UCInterface
	{
		string type ="";
        private string PRODUCT_KEY;
        private string ROOT;

		/// <summary>
		/// REGROOT must be one of the five hive names that Settings.getRegistryKey accepts, spelled
		/// exactly. Any other root makes every setter here write nothing and raise no error.
		/// </summary>
		public RUCSettings(string TYPE, string PRODUCTKEY, string REGROOT)
		{
			// type is appended directly after PRODUCT_KEY in every key path, with no separator
			// added, so one of the two must supply the backslash.
			type = TYPE;
			// The inherited path field only records the type; the static registry helpers never
			// read it.
			path = type;
			PRODUCT_KEY = PRODUCTKEY;
			ROOT = REGROOT;
		}//end constructor
		/*****************************************
		*	Local Repository Settings Methods	*
		*****************************************/
		/// <summary>
		/// Methos that set and return the Block Size inside Local Repository.
		/// </summary>
		public string LocalRepositoryBlockSize
		{
			// The key path is PRODUCT_KEY, then type, then the section. For example, PRODUCT_KEY
			// "Software\\A\\" with type "B" gives "Software\\A\\B\\UCSettings\\LocalRepository". A
			// getter throws when the key cannot be opened; it does not return a default.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\LocalRepository", "BlockSize"));
			}//end get
			set
			{

				// Sizes are stored as registry strings, so callers parse them. BlockSize also
				// exists under HTTPSPackageSettings and HTTPSHelloSettings, and each is a separate
				// value.
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\LocalRepository", "BlockSize", value);
			}//end set
		}//end LocalRepositoryBlockSize

		/*****************************************
		*		General Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return the Current Directory.
		/// </summary>
		public string CurrentDirectory
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "CurrentDirectory"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "CurrentDirectory", value);
			}//end set
		}//end CurrentDirectory

		/// <summary>
		/// Methos that set and return the Recovery Flag.
		/// </summary>
		public string RecoveryFlag
		{
			get
			{
				// Flags are kept as strings, and nothing here converts or checks the text.
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "RecoveryFlag"));
			}//end get
			set
			{
				// Any string is written as given, and null is written as an empty string. The
				// write is skipped silently when MatchingTable.WriteOrNot refuses it, so a later
				// get can still return the old value.
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "RecoveryFlag", value);
			}//end set
		}//end RecoveryFlag

		/// <summary>
		/// Methos that set and return the Client Level.
		/// </summary>
		public string ClientLevel
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "ClientLevel"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "ClientLevel", value);
			}//end set
		}//end ClientLevel

		/// <summary>
		/// Methos that set and return the Contact Quest.
		/// </summary>
		public string ContactQuest
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "ContactQuest"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "ContactQuest", value);
			}//end set
		}//end ContactQuest

		/// <summary>
		/// Methos that set and return the Disable Flag.
		/// </summary>
		public string Disable
		{

			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "Disable"));

			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\General", "Disable", value);
			}//end set
		}//end Disable

		/// <summary>
		/// Method that set and return the Client level in HKEY_LOCAL_MACHINE\Software\RENDAVAN\RenderUpdateClient\HelloClientLevel.
		/// </summary>
		public string HelloClientLevel
		{
			// This value is read from PRODUCT_KEY itself, without type or UCSettings, so every
			// type sees the same value.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY, "HelloClientLevel"));
			}//end get
			// Changing it here changes it for every type that shares this PRODUCT_KEY.
			set
			{
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY, "HelloClientLevel", value);
			}//end set
		}//end HelloClientLevel


		/*****************************************
		*		Connection Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return the Quest temporarily unavailable.
		/// </summary>
		public string QuestTemporarilyUnavailable
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\Connection", "QuestTemporarilyUnavailable"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\Connection", "QuestTemporarilyUnavailable", value);
			}//end set
		}//end QuestTemporarilyUnavailable

		/// <summary>
		/// Methos that set and return the Quest Retry After.
		/// </summary>
		public string QuestRetryAfter
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\Connection", "QuestRetryAfter"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT, PRODUCT_KEY+type+"\\UCSettings\\Connection", "QuestRetryAfter", value);
			}//end set
		}//end QuestRetryAfter

		/// <summary>
		/// Methos that set and return the Quest Unavailable Start Time.
		/// </summary>
		public string QuestUnavailableStartTime
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Connection", "QuestUnavailableStartTime"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Connection", "QuestUnavailableStartTime", value);
			}//end set
		}//end QuestUnavailableStartTime

		/// <summary>
		/// Methos that set and return the Domains.
		/// </summary>
		public string [] Domains
		{
			get
			{
				// This list lives in its own Domains subkey under a value named Domain. The HTTPS
				// lists instead sit in their settings key under a value named Domains.
				return (Settings.getRegistryValueSZM(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Connection\\Domains", "Domain"));
			}//end get
			set
			{
				// A null or empty array is stored as one empty string. Reading it back gives a
				// one-element array holding an empty string, not an empty array.
				Settings.setRegistryValueSZM(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Connection\\Domains", "Domain", value);
			}//end set
		}//end Domains

		/// <summary>
		/// Methos that set and return the Selection Server.
		/// </summary>
		public string SelectionServer
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Connection", "SelectionServer"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Connection", "SelectionServer", value);
			}//end set
		}//end SelectionServer

		/// <summary>
		/// Methos that set and return the name of Log File.
		/// </summary>
		public string LoggerFileName
		{
			get
			{
				// The stored value names are FileName and Level, not the property names, so
				// renaming a property does not move the stored value.
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Log", "FileName"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Log", "FileName", value);
			}//end set
		}//end LoggerFileName

		/// <summary>
		/// Methos that set and return Log Level.
		/// </summary>
		public string LoggerLevel
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Log", "Level"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Log", "Level", value);
			}//end set
		}//end LoggerLevel

		/*****************************************
		*		Scheduler Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return if Scheduler Service is installed.
		/// </summary>
		public string Installed
		{
			// Machine scheduler values live under UCSettings\\Scheduler. The user scheduler
			// options in RUserSettings are under UserSettings\\Scheduler, which is a separate key.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Scheduler", "Installed"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Scheduler", "Installed", value);
			}//end set
		}//end Install

		/// <summary>
		/// Methos that set and return Path.
		/// </summary>
		public string Path
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Scheduler", "Path"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\Scheduler", "Path", value);
			}//end set
		}//end Path

		/*****************************************
		*	HTTPS Package Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return Block Size of HTTPS Package.
		/// </summary>
		public string HTTPSPackageBlockSize
		{
			// Package and hello settings use the same value names in sibling keys, so the section
			// name is the only difference between the two sets.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "BlockSize"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "BlockSize", value);
			}//end set
		}//end HTTPSPackageBlockSize

		/// <summary>
		/// Methos that set and return Retry Limit of HTTPS Package.
		/// </summary>
		public string HTTPSPackageRetryLimit
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "RetryLimit"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "RetryLimit", value);
			}//end set
		}//end HTTPSPackageRetryLimit

		/// <summary>
		/// Methos that set and return Retry Wait Time of HTTPS Package.
		/// </summary>
		public string HTTPSPackageRetryWaitTime
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "RetryWaitTime"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "RetryWaitTime", value);
			}//end set
		}//end HTTPSPackageRetryWaitTime

		/// <summary>
		/// Methos that set and return the Server Name of HTTPS Package.
		/// </summary>
		public string HTTPSPackageServerName
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "ServerName"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "ServerName", value);
			}//end set
		}//end HTTPSPackageServerName

		/// <summary>
		/// Methos that set and return the Domains of HTTPS Package.
		/// </summary>
		public string [] HTTPSPackageDomains
		{
			get
			{
				// Trailing NULs are trimmed before the split, so an empty stored list comes back
				// as a single empty entry.
				return (Settings.getRegistryValueSZM(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "Domains"));
			}//end get
			set
			{
				Settings.setRegistryValueSZM(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSPackageSettings", "Domains", value);
			}//end set
		}//end HTTPSPackageDomains

		/*****************************************
		*	HTTPS Hello Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return Block Size of HTTPS Hello.
		/// </summary>
		public string HTTPSHelloBlockSize
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings", "BlockSize"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings", "BlockSize", value);
			}//end set
		}//end HTTPSHelloBlockSize

		/// <summary>
		/// Methos that set and return Retry Limit of HTTPS Hello.
		/// </summary>
		public string HTTPSHelloRetryLimit
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings", "RetryLimit"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings", "RetryLimit", value);
			}//end set
		}//end HTTPSHelloRetryLimit

		/// <summary>
		/// Methos that set and return the Retry Wait Time of HTTPS Hello.
		/// </summary>
		public string HTTPSHelloRetryWaitTime
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings", "RetryWaitTime"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings","RetryWaitTime",value);
			}//end set
		}//end HTTPSHelloRetryWaitTime

		/// <summary>
		/// Methos that set and return the Server Name of HTTPS Hello.
		/// </summary>
		public string HTTPSHelloServerName
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings", "ServerName"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings","ServerName",value);
			}//end set
		}//end HTTPSHelloServerName

		/// <summary>
		/// Methos that set and return the Domains of HTTPS Hello.
		/// </summary>
		public string [] HTTPSHelloDomains
		{
			get
			{
				return (Settings.getRegistryValueSZM(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings", "Domains"));
			}//end get
			set
			{
				Settings.setRegistryValueSZM(ROOT,PRODUCT_KEY+type+"\\UCSettings\\HTTPSHelloSettings","Domains",value);
			}//end set
		}//end HTTPSHelloDomains

		/*****************************************
		*		Run Time Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return the Invoke Style value.
		/// </summary>
		public string InvokeStyle
		{
			// The RunTime value names match the property names exactly, including case.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "InvokeStyle"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "InvokeStyle", value);
			}//end set
		}//end InvokeStyle

		/// <summary>
		/// Methos that set and return the Help File Name.
		/// </summary>
		public string HelpFileName
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "HelpFileName"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "HelpFileName", value);
			}//end set
		}//end HelpFileName

		/// <summary>
		/// Methos that set and return the MTM value.
		/// </summary>
		public string MTM
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "MTM"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "MTM", value);
			}//end set
		}//end MTM

		/// <summary>
		/// Methos that set and return the NLSOS value.
		/// </summary>
		public string NLSOS
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "NLSOS"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "NLSOS",value);
			}//end set
		}//end NLSOS

		/// <summary>
		/// Methos that set and return the QOS value.
		/// </summary>
		public string QOS
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "QOS"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "QOS", value);
			}//end set
		}//end QOS

		/// <summary>
		/// Methos that set and return the NLSOSLang value.
		/// </summary>
		public string NLSOSLang
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "NLSOSLang"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "NLSOSLang", value);
			}//end set
		}//end NLSOSLang

		/// <summary>
		/// Methos that set and return the QOSLang value.
		/// </summary>
		public string QOSLang
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "QOSLang"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "QOSLang",value);
			}//end set
		}//end QOSLang

			/// <summary>
		/// Methods that set and return the Active Language.
		/// </summary>
		public string ActiveLanguage
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "ActiveLanguage"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\RunTime", "ActiveLanguage",value);
			}//end set
		}//end ActiveLanguage

		/*****************************************
		*	Deferred Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return the Validation Time Span value.
		/// </summary>
		public string Valid_TimeSpan
		{
			// These values are stored under the DeferredPackages key.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\DeferredPackages", "Valid_TimeSpan"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UCSettings\\DeferredPackages", "Valid_TimeSpan",value);
			}//end set
		}//end Valid_TimeSpan

	}//end RUCSettings Class
}//end Rendavan.Environment
