/*
 * Keeps a static in-memory table that links each program setting name to a registry value name,
 * the registry path suffix it lives under, and a numeric level. CreateMappingTable, called
 * directly or through Table, fills the table and gives every entry level 0. GetLevel then stamps
 * an entry with a level chosen by the registry root its location starts with. WriteOrNot reads
 * that level back to decide whether the value may be written. The four lists are static and
 * parallel, so the table is shared by every caller and must be filled before any lookup can match.
 * Names and paths are compared case-insensitively and with surrounding spaces trimmed.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace Rendavan.Environment
{
	/// <summary>
	/// Summary description for MatchingTable.
	/// </summary>
    public class MatchingTable
    {
        /// <summary>
        /// Parallel list: the entry at index i here belongs with index i of VariableName, KeyLevel
        /// and KeyPath. The same value name can appear more than once under different paths.
        /// </summary>
        static ArrayList KeyName = new ArrayList();
        static ArrayList VariableName = new ArrayList();
        /// <summary>
        /// Holds boxed ints: 0 as loaded, later overwritten by GetLevel.
        /// </summary>
        static ArrayList KeyLevel = new ArrayList();
        static ArrayList KeyPath = new ArrayList();
        
        /// <summary>
        /// Each call appends the whole mapping again rather than replacing it. Lookups stop at the
        /// first match, so only the earlier copy is read and updated.
        /// </summary>
        public static void Table()
        {
           CreateMappingTable();
        }
        
        /// <summary>
        /// Appends one entry to each list in the same order, which keeps index i aligned across all
        /// four lists. Strings are trimmed here, and lookups trim them again.
        /// </summary>
        public static void AddItem(String variablename, String keyname, String keypath, int keylevel)
        {
            VariableName.Add(variablename.Trim());
            KeyName.Add(keyname.Trim());
            KeyLevel.Add(keylevel);
            KeyPath.Add(keypath.Trim());
        }
        
        
        /// <summary>
        /// Every entry starts at level 0, so WriteOrNot allows writing it until GetLevel assigns a
        /// level above 3.
        /// </summary>
        public static void CreateMappingTable()
        {
             //UserSettings-General    
            AddItem("askBeforeClosing", "askBeforeClosing", "UserSettings\\General",0);
            AddItem("displayInformationScreen", "displayInformationScreen", "UserSettings\\General",0);
            AddItem("displayLicenseNotice", "displayLicenseNotice", "UserSettings\\General",0);
            AddItem("displayLicenseNoticeSU", "displayLicenseNoticeSU", "UserSettings\\General",0);
            AddItem("repositoryMode", "repositoryMode", "UserSettings\\General",0);
            AddItem("localRepositoryLocation", "localRepositoryLocation", "UserSettings\\General",0);
            AddItem("uNCMaxAttempts", "uNCMaxAttempts", "UserSettings\\General",0);
            AddItem("debugEnable", "debugEnable", "UserSettings\\General",0);
            
            //UserSettings-Connection
            AddItem("user", "user", "UserSettings\\Connection",0);
            AddItem("password", "password", "UserSettings\\Connection",0);
            AddItem("cSMaxAttempts", "cSMaxAttempts", "UserSettings\\Connection",0);
            
            //UserSettings-Scheduler
            AddItem("schedulerAbility", "schedulerAbility", "UserSettings\\Scheduler",0);
            AddItem("schedulerLock", "schedulerLock", "UserSettings\\Scheduler",0);
            // The program-side name and the registry value name can differ: a value named
            // "SearchMode" under a path ending in UserSettings\Scheduler maps to
            // schedulerSearchMode.
            AddItem("schedulerSearchMode", "SearchMode", "UserSettings\\Scheduler",0);
            AddItem("schedulerNotifyOptions", "NotifyOptions", "UserSettings\\Scheduler",0);
            AddItem("schedulerFrecuency", "Frequency", "UserSettings\\Scheduler",0);
            AddItem("schedulerRunOn", "RunOn", "UserSettings\\Scheduler",0);
            AddItem("schedulerRunAt", "RunAt", "UserSettings\\Scheduler",0);
            
                
            //UCSettings-localRepositorySettings
            AddItem("localRepositoryBlockSize", "blocksize", "UCSettings\\localRepository",0);
            
                        
            //UCSettings
            AddItem("disable", "disable", "UCSettings\\general",0);
            AddItem("activeLanguage","activelanguage","UCSettings\\RunTime",0);
            AddItem("recoveryFlag", "recoveryFlag", "UCSettings\\general",0);
            AddItem("clientLevel", "clientLevel", "UCSettings\\general",0);
            AddItem("contactQuest", "contactQuest", "UCSettings\\general",0);
            AddItem("helloClientLevel", "helloClientLevel", "UCSettings\\general",0);
            //Connection Settings
            AddItem("questTemporarilyUnavailable", "questTemporarilyUnavailable", "UCSettings\\Connection",0);
            AddItem("questRetryAfter", "questRetryAfter", "UCSettings\\Connection",0);
            AddItem("questUnavailableStartTime", "questUnavailableStartTime", "UCSettings\\Connection",0);
            // This path suffix is one level deeper than the other Connection entries, and its
            // value name is the singular "domain".
            AddItem("domains", "domain", "UCSettings\\Connection\\domains",0);
            AddItem("selectionServer", "selectionserver", "UCSettings\\Connection",0);
            
            AddItem("loggerFileName","filename","UCSettings\\log",0);
            AddItem("loggerLevel","level","UCSettings\\log",0);
            
            AddItem("installed", "installed", "UCSettings\\Scheduler",0);
            AddItem("path", "path", "UCSettings\\Scheduler",0);
            AddItem("hTTPSPackageBlockSize", "BlockSize", "UCSettings\\HTTPSPackageSettings",0);
            AddItem("hTTPSPackageRetryLimit", "RetryLimit", "UCSettings\\HTTPSPackageSettings",0);
            AddItem("hTTPSPackageRetryWaitTime", "RetryWaitTime", "UCSettings\\HTTPSPackageSettings",0);
            AddItem("hTTPSPackageServerName", "ServerName", "UCSettings\\HTTPSPackageSettings",0);
            AddItem("hTTPSPackageDomains", "domains", "UCSettings\\HTTPSPackageSettings",0);
            // "blocksize" is also the value name of localRepositoryBlockSize. Only the path suffix
            // tells the two apart, and only GetLevel and WriteOrNot check the path.
            AddItem("hTTPSHelloBlockSize", "blocksize", "UCSettings\\HTTPSHelloSettings",0);
            AddItem("hTTPSHelloRetryLimit", "retrylimit", "UCSettings\\HTTPSHelloSettings",0);
            AddItem("hTTPSHelloRetryWaitTime", "RetryWaitTime", "UCSettings\\HTTPSHelloSettings",0);
            AddItem("hTTPSHelloMaxRedirects", "MaxRedirects", "UCSettings\\HTTPSHelloSettings",0);
            AddItem("hTTPSHelloServerName", "ServerName", "UCSettings\\HTTPSHelloSettings",0);
            AddItem("hTTPSHelloDomains", "domains", "UCSettings\\HTTPSHelloSettings",0);
            AddItem("invokeStyle", "invokeStyle", "UCSettings\\Runtime", 0);
            AddItem("mTM", "mTM", "UCSettings\\Runtime", 0);
            AddItem("nLSOS", "nLSOS", "UCSettings\\Runtime", 0);
            AddItem("qOS", "qOS", "UCSettings\\Runtime", 0);
            AddItem("nLSOSLang", "nLSOSLang", "UCSettings\\Runtime", 0);
            AddItem("qOSLang", "qOSLang", "UCSettings\\Runtime", 0);
            AddItem("vendor", "vendor", "UCSettings\\Runtime", 0);
            AddItem("helpFileName", "helpFileName", "UCSettings\\Runtime", 0);
            AddItem("valid_TimeSpan", "valid_TimeSpan", "UCSettings\\DeferredPackages", 0);
        }
        
       /// <summary>
       /// Matches on value name alone and ignores the path. With a duplicated name such as
       /// "blocksize", it returns the earlier entry's index. It reads the shared static lists even
       /// though it is an instance method.
       /// </summary>
       public int GetIndexOf(string key)
       {
          int i = 0;
          for(i=0;i<KeyName.Count;i++)
            if (KeyName[i].ToString().Trim().ToLower() == key.Trim().ToLower())
              break;
          
          // When no name matches, the loop runs to the end and the result equals KeyName.Count,
          // one past the last valid index.
          return i;        
       }
        
       
	    /// <summary>
	    /// An entry is chosen when its value name equals field and key ends with its path suffix.
	    /// root and key are then joined and tested against registry prefixes in the order written.
	    /// The first prefix that matches sets the level and ends the search. If none matches, the
	    /// loop goes on to later entries. Nothing is returned; the result is stored in KeyLevel.
	    /// </summary>
	    public static void GetLevel(string root, string key, string field)
		{
            try
            {
                int i = 0;
                for (i = 0; i < KeyName.Count; i++)
                    if (KeyName[i].ToString().Trim().ToLower() == field.Trim().ToLower() && key.Trim().ToLower().EndsWith(KeyPath[i].ToString().Trim().ToLower()))
                    {
                        // Both parts are lower-cased so they compare with the lower-cased prefixes
                        // below. For example, root "HKEY_CURRENT_USER" with key
                        // "Software\Evritra\System Update\UserSettings\General" and field
                        // "debugEnable" matches the HKEY_CURRENT_USER settings prefix and sets
                        // level 2.
                        String node = root.ToLower().Trim() + "\\" + key.ToLower().Trim();
                        if (node.StartsWith("HKEY_LOCAL_MACHINE\\Software\\Policies\\Evritra\\System Update".ToLower().Trim()))
                        {
                            KeyLevel[i] = 6;
                            break;
                        }
                        if (node.StartsWith("HKEY_CURRENT_USER\\Software\\Policies\\Evritra\\System Update".ToLower().Trim()))
                        {
                            KeyLevel[i] = 5;
                            break;
                        }
                        if (node.StartsWith("HKEY_LOCAL_MACHINE\\Software\\Policies\\Evritra\\System Update\\User Defaults".ToLower().Trim()))
                        {
                            KeyLevel[i] = 4;
                            break;
                        }
                        if (node.StartsWith("HKEY_LOCAL_MACHINE\\Software\\Evritra\\System Update".ToLower().Trim()))
                        {
                            KeyLevel[i] = 3;
                            break;
                        }
                        if (node.StartsWith("HKEY_CURRENT_USER\\Software\\Evritra\\System Update".ToLower().Trim()))
                        {
                            KeyLevel[i] = 2;
                            break;
                        }
                        if (node.StartsWith("HKEY_LOCAL_MACHINE\\Software\\Evritra\\System Update\\User Defaults".ToLower().Trim()))
                        {
                            KeyLevel[i] = 1;
                            break;
                        }
                    }
            }
            catch (Exception e)
            {
                // Any failure is reported to the user in a message box and not rethrown, so the
                // table keeps the levels it held before.
                MessageBox.Show(e.Message);
            }
		}
		
		/// <summary>
		/// Uses the same name-and-path-suffix match as GetLevel and stops at the first matching
		/// entry. It returns false when nothing matches.
		/// </summary>
		public static bool WriteOrNot(String root, String key, String field)
		{
		    bool result = false;
		    int i=0;
		    for(i=0;i<KeyName.Count;i++)
		        if (KeyName[i].ToString().Trim().ToLower() == field.Trim().ToLower() && key.Trim().ToLower().EndsWith(KeyPath[i].ToString().Trim().ToLower()))
		        {
                   // Level 0 (unset), 2 or 3 allows writing. Level 5 or 6, set for the Policies
                   // roots, blocks it.
                   if (Convert.ToInt32(KeyLevel[i].ToString(), 10) <= 3)
		                result = true;
		           else
		                result = false;
		            break;
		        }
		   return result;
		}
    }
}
