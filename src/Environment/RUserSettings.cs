namespace Rendavan.Environment
{

	/// <summary>
	/// Read and Write User Settings from RenderUpdateClient.
	/// </summary>
	public class RUserSettings: Settings , UserInterface
	{
		string type ="";
        private string PRODUCT_KEY;
        private string ROOT;

		/// <summary>
		/// REGROOT must be an exact hive name, or setters write nothing. Keys are built under
		/// UserSettings rather than UCSettings, so this class and RUCSettings can share PRODUCT_KEY
		/// and type without overlapping.
		/// </summary>
		public RUserSettings(string TYPE, string PRODUCTKEY, string REGROOT)
		{
			type = TYPE;
			path = type;
			PRODUCT_KEY = PRODUCTKEY;
			ROOT = REGROOT;
		}//end constructor

		/*****************************************
		*		General Settings Methods		*
		*****************************************/
		/// <summary>
		/// Methos that set and return AskBeforeClosing option.
		/// </summary>
		public string AskBeforeClosing
		{
			// For example, PRODUCT_KEY "Software\\A\\" with type "B" gives
			// "Software\\A\\B\\UserSettings\\General". The getter throws if that key cannot be
			// opened.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "AskBeforeClosing"));
			}//end get
			// The write is skipped without error when MatchingTable.WriteOrNot refuses it. Null is
			// written as an empty string.
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "AskBeforeClosing", value);
			}//end set
		}//end AskBeforeClosing

		/// <summary>
		/// Methos that set and return DisplayInformationScreen option.
		/// </summary>
		public string DisplayInformationScreen
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DisplayInformationScreen"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DisplayInformationScreen", value);
			}//end set
		}//end DisplayInformationScreen

		/// <summary>
		/// Methos that set and return DisplayLicenseNotice option.
		/// </summary>
		public string DisplayLicenseNotice
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DisplayLicenseNotice"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DisplayLicenseNotice", value);
			}//end set
		}//end DisplayLicenseNotice

		/// <summary>
		/// Methos that set and return DisplayLicenseNoticeSU option.
		/// </summary>
		public string DisplayLicenseNoticeSU
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DisplayLicenseNoticeSU"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DisplayLicenseNoticeSU", value);
			}//end set
		}//end DisplayLicenseNoticeSU

		/// <summary>
		/// Methos that set and return Repository Mode.
		/// </summary>
		public string RepositoryMode
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "RepositoryMode"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "RepositoryMode", value);
			}//end set
		}//end RepositoryMode

		/// <summary>
		/// Methos that set and return Local Repository Location.
		/// </summary>
		public string LocalRepositoryLocation
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "LocalRepositoryLocation"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "LocalRepositoryLocation", value);
			}//end set
		}//end LocalRepositoryLocation

		/// <summary>
		/// Methos that set and return the Maximun Attempts Connection via UNC.
		/// </summary>
		public string UNCMaxAttempts
		{
			// Counts are stored as strings, and callers parse them.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "UNCMaxAttempts"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "UNCMaxAttempts", value);
			}//end set
		}//end UNCMaxAttempts

		/// <summary>
		/// Methos that set and return DebugEnable option.
		/// </summary>
		public string DebugEnable
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DebugEnable"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "DebugEnable", value);
			}//end set
		}//end DebugEnable

		/// <summary>
		/// Methos that set and return User.
		/// </summary>
		public string User
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Connection", "User"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Connection", "User", value);
			}//end set
		}//end User

		/// <summary>
		/// Methos that set and return Password.
		/// </summary>
		public string Password
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Connection", "Password"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Connection", "Password", value);
			}//end set
		}//end Password

		/// <summary>
		/// Methos that set and return CSMaxAttempts.
		/// </summary>
		public string CSMaxAttempts
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Connection", "CSMaxAttempts"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Connection", "CSMaxAttempts", value);
			}//end set
		}//end CSMaxAttempts

		/// <summary>
		/// Methos that set and return Scheduler Ability.
		/// </summary>
		public string SchedulerAbility
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "SchedulerAbility"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "SchedulerAbility", value);
			}//end set
		}//end SchedulerAbility

		/// <summary>
		/// Methos that set and return Scheduler Lock.
		/// </summary>
		public string SchedulerLock
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "SchedulerLock"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "SchedulerLock", value);
			}//end set
		}//end SchedulerLock

		/// <summary>
		/// Methos that set and return Scheduler Search Mode.
		/// </summary>
		public string SchedulerSearchMode
		{
			// The stored value name is SearchMode, without the Scheduler prefix.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "SearchMode"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "SearchMode", value);
			}//end set
		}//end SchedulerSearchMode

		/// <summary>
		/// Methos that set and return Scheduler Notify Options.
		/// </summary>
		public string SchedulerNotifyOptions
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "NotifyOptions"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "NotifyOptions", value);
			}//end set
		}//end SchedulerNotifyOptions

		/// <summary>
		/// Methos that set and return Scheduler Frecuency.
		/// </summary>
		public string SchedulerFrecuency
		{
			// The stored value name is Frequency, so look for that name in the registry, not the
			// property name.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "Frequency"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "Frequency", value);
			}//end set
		}//end SchedulerFrecuency

		/// <summary>
		/// Methos that set and return Scheduler Run On.
		/// </summary>
		public string SchedulerRunOn
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "RunOn"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "RunOn", value);
			}//end set
		}//end SchedulerRunOn

		/// <summary>
		/// Methos that set and return Scheduler Run At.
		/// </summary>
		public string SchedulerRunAt
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "RunAt"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\Scheduler", "RunAt", value);
			}//end set
		}//end SchedulerRunAt

		/// <summary>
		/// Extras
		/// </summary>
		public string Extras
		{
			// The stored value name is ExtrasTab, in the General key.
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "ExtrasTab"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "ExtrasTab", value);
			}//end set
		}//end Extras

		/// <summary>
		/// Stored as a string in the General key, next to the other user options, and passed
		/// through unchanged.
		/// </summary>
		public string IgnoreLocalLicense
		{
			get
			{
				return (Settings.getRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "IgnoreLocalLicense"));
			}//end get
			set
			{
				Settings.setRegistryValueSZ(ROOT,PRODUCT_KEY+type+"\\UserSettings\\General", "IgnoreLocalLicense", value);
			}//end set
		}//end IgnoreLocalLicense
	}//end RUserSettings Class
}//end Rendavan.Environment
