/*
 * Loads the update client's settings from the Windows registry into one shared instance and writes
 * them back on request. Construction imports .reg files through regedit, moves an older Policies
 * subtree into Preferences, then reads six registry levels in order, and a non-null value from a
 * later level replaces an earlier one. If loading fails, a RecoveryFlag value in the registry lets
 * one failure restore the default settings and ask for a restart, while a second failure in a row
 * asks for shutdown. Install facts such as directory, version and vendor are read straight from
 * the product key on every call. closeEM copies the merged fields back into the machine
 * preferences key.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections;
using System.Management;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Security.Principal;
using System.ServiceProcess;

using Rendavan.Util.Log;
using Rendavan.Engine;
using Telrevex.Util;

namespace Rendavan.Environment
{	
	public class EnvironmentManager
	{
		/// <summary>
		/// HKLM key that holds the installation facts; the static getters open it read-only, while
		/// LastLaunchedArgs and Vendor also write to it.
		/// </summary>
		private	const string PRODUCT_KEY= @"SOFTWARE\Evritra\System Update";
		/// <summary>
		/// Used both as the hive name in Settings calls and as the marker the constructor's catch
		/// compares against to find the machine preferences level.
		/// </summary>
		private	const string root= @"HKEY_LOCAL_MACHINE";
		
		private const string VALUE_DIRECTORY= "InstallationDir";
		private const string VALUE_VERSION= "Version";
		private const string VALUE_BUILD_DATE= "BuildDate";
		private const string VALUE_BUILD_LEVEL= "BuildLevel";
		private const string VALUE_DEFAULT_LANGUAGE= "DefaultLanguage";
		private const string VALUE_PRODUCT_NAME= "Product Name";
		private const string VALUE_LANGUAGEOVERRIDE= "LanguageOverride";
		private const string VALUE_SECURITYCONTEXT= "SecurityContext";
		private const string VALUE_LASTLAUNCHEDARGS= "LastLaunchedArgs";
		
		/// <summary>
		/// Source and target of ExportRENDAVAN2Policies: values under Policies are copied to the
		/// same relative path under Preferences, and Policies is then deleted.
		/// </summary>
		private const string Policies= @"SOFTWARE\Evritra\System Update\Policies";
		private const string Preferences= @"SOFTWARE\Evritra\System Update\Preferences";
		
		private static EnvironmentManager instance= null;
		private static RendavanLogger logger= RendavanLogger.Instance;
		
		private const string SYSTEM_VENDOR= @"Software\Evritra\Psadd";
		/// <summary>
		/// Name checked by SchedulerIsInstalled; if no process with this name is running, the
		/// scheduler is locked.
		/// </summary>
		private const string SCHEDULER_PROCESS_NAME= "scheduler_proxy";
		private const string VALUE_EXTRAS= "Extras";
		private const string VALUE_VENDOR= "Vendor";
		
		private const string TRUE = "TRUE";
		private const string FALSE = "FALSE";
		/// <summary>
		/// Values returned by HTTPCustomHeader, one for each way the application can be launched.
		/// </summary>
		private const string HTTP_MANUAL = "RENDAVAN3M";
		private const string HTTP_COMMAND_LINE = "RENDAVAN3C";
		private const string HTTP_ACTIVE_UPDATE = "RENDAVAN3T";
		private const string HTTP_SCHEDULER = "RENDAVAN3S";
		/// <summary>
		/// Compared against the lowercased LastLaunchedArgs; TVT_MODE is also the second argument
		/// passed to TvtBiosCheck.exe in Vendor.
		/// </summary>
		private const string TVT_MODE = "/tvt";
		private const string SCHEDULER_MODE = "scheduler";
		private const string COMMAND_LINE_MODE = "/cm";
		/// <summary>
		/// Length of the level, regroot and type arrays and the loop bound in the constructor.
		/// </summary>
		private const int LEVELS= 6;
		
		/// <summary>
		/// When true, fillUserReg leaves LocalRepositoryLocation and RepositoryMode unchanged in
		/// the registry.
		/// </summary>
		private bool repositorySwitch= false;
		/// <summary>
		/// Static, so it is shared rather than held per instance; the constructor sets it only
		/// after every level has been read.
		/// </summary>
		private static bool regSwitch = false;

		/// <summary>
		/// Each setting stays null until some registry level supplies a value, and the fill methods
		/// never overwrite a value with null.
		/// </summary>
		private string askBeforeClosing= null;
		private string displayInformationScreen= null;
		private string displayLicenseNotice= null;
		private string displayLicenseNoticeSU= null;
		private string repositoryMode= null;
		private string localRepositoryLocation= null;
		private string uNCMaxAttempts= null;
		private string debugEnable= null;
		private string user= null;
		/// <summary>
		/// Holds the base64 form written by setPassWord and read from the registry; only the
		/// Password getter decodes it.
		/// </summary>
		private string password= null;
		private string cSMaxAttempts= null;
		private string schedulerAbility= null;
		private string schedulerLock= null;
		private string schedulerSearchMode= null;
		private string schedulerNotifyOptions= null;
		private string schedulerFrecuency= null;
		private string schedulerRunOn= null;
		private string schedulerRunAt= null;
		private string extras= null;
		private string ignoreLocalLicense= null;
		
		private string localRepositoryBlockSize= null;
		private string disable= null;
		private string activeLanguage= null;
		private string recoveryFlag= null;
		private string clientLevel= null;
		private string contactQuest= null;
		private string helloClientLevel= null;
		private string questTemporarilyUnavailable= null;
		private string questRetryAfter= null;
		private string questUnavailableStartTime= null;
		private string[] domains= null;
		private string selectionServer= null;
		private string loggerFileName= null;
		private string loggerLevel= null;
		private string lastRunDate= null;
		private string installed= null;
		/// <summary>
		/// Filled from the UC settings and by SchedulerIsInstalled, and reused by the recovery path
		/// to hold the default.reg location.
		/// </summary>
		private string path= null;
		private string hTTPSPackageBlockSize= null;
		private string hTTPSPackageRetryLimit= null;
		private string hTTPSPackageRetryWaitTime= null;
		private string hTTPSPackageServerName= null;
		private string[] hTTPSPackageDomains= null;
		private string hTTPSHelloBlockSize= null;
		private string hTTPSHelloRetryLimit= null;
		private string hTTPSHelloRetryWaitTime= null;
		private string hTTPSHelloServerName= null;
		private string[] hTTPSHelloDomains= null;
		private string invokeStyle= null;
		private string mTM= null;
		private string nLSOS= null;
		private string qOS= null;
		private string nLSOSLang= null;
		private string qOSLang= null;
		private string helpFileName= null;
		private string valid_TimeSpan= null;

		/// <summary>
		/// Parallel arrays: entry i is read from hive regroot[i], key level[i] plus subkey type[i].
		/// </summary>
		string[] level= new string[LEVELS];
		string[] regroot= new string[LEVELS];
		string[] type= new string[LEVELS];

		/// <summary>
		/// Work happens in a fixed order: reg-file import, policy migration, the six-level read,
		/// scheduler checks, and then clearing RecoveryFlag. Any exception from that sequence ends
		/// in EnvManShutDownException or EnvManRebootException, so no instance is returned after a
		/// failure.
		/// </summary>
		private EnvironmentManager()
		{
			try
			{
			
				// Order matters because later levels win. Indices 0–2 are preferences (HKLM
				// defaults, HKCU, HKLM) and 3–5 are the same under Software\Policies, so a policy
				// value replaces any preference.
				level[0]= @"Software\Evritra\System Update\User Defaults";
				level[1]= @"Software\Evritra\System Update";
				level[2]= @"Software\Evritra\System Update";
				level[3]= @"Software\Policies\Evritra\System Update\User Defaults";
				level[4]= @"Software\Policies\Evritra\System Update";
				level[5]= @"Software\Policies\Evritra\System Update";
				
				
				regroot[0]= root;
				regroot[1]= "HKEY_CURRENT_USER";
				regroot[2]= root;
				regroot[3]= root;
				regroot[4]= "HKEY_CURRENT_USER";
				regroot[5]= root;
				
				type[0]= @"\Preferences";
				type[1]= @"\Preferences";
				type[2]= @"\Preferences";
				type[3]= @"\Preferences";
				type[4]= @"\Preferences";
				type[5]= @"\Preferences";

				MatchingTable.Table();
				logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Starting Environment Manager...");
				
			// runonce.reg is handled only when start.reg also exists. If only runonce.reg is
			// present, neither file is imported.
			string startFile= EnvironmentManager.InstallDirectory + "\\" + "start.reg";
			string runonceFile= EnvironmentManager.InstallDirectory + "\\" + "runonce.reg";
			bool existRunonce= File.Exists(runonceFile) && File.Exists(startFile);
						
			// start.reg is imported first and is deleted only when there is no runonce.reg to
			// follow it.
			regFilesProcessor(startFile, !existRunonce);
			// The migration runs after start.reg so that values it imports into Policies are also
			// moved into Preferences.
			ExportRENDAVAN2Policies();
			
			// runonce.reg is imported after the migration and is always deleted. Its values
			// therefore stay where it writes them.
			if(existRunonce)
				regFilesProcessor(runonceFile, true);
				
			int i= 0;
			bool defaultsImported= false;

			
			// A failure at any level other than HKLM preferences is swallowed, and that level is
			// skipped.
			for(i= 0; i < LEVELS; i++)
			{
				try
				{
					fillUserAttributes(regroot[i],type[i],level[i]);
					fillUCAttributes(regroot[i],type[i],level[i]);
				}
				catch(Exception)
				{
					// Matches only index 2: index 1 has the same key path but the HKCU hive.
					if((regroot[i] == root) && (level[i] == @"Software\Evritra\System Update") && (type[i] == @"\Preferences"))
					{
						// The defaults are imported once; preferences that still cannot be read
						// go to the recovery below.
						if(defaultsImported)
							throw;
						regFilesProcessor(EnvironmentManager.InstallDirectory + @"default\default.reg", false);
						defaultsImported= true;
						// The loop's i++ turns -1 into 0, so after default.reg is imported all six
						// levels are read again from the start, including levels that had already
						// succeeded.
						i= -1;
					}
				}
			}

			// Reached only after all six levels were processed without rethrowing.
			RegSwitch= true;
			// SchedulerIsInstalled can change Installed, Path and SchedulerLock, and it is only
			// consulted when the lock is currently SHOW.
			if(SchedulerLock.Equals("SHOW"))
				SchedulerIsInstalled();
			
			// When launched as the scheduler, a lock still at SHOW after the check is forced to
			// DISABLE.
			if(InvokeStyle.Equals("SCHEDULER") && SchedulerLock.Equals("SHOW"))
				SchedulerLock= "DISABLE";
				
			// A successful load clears the flag in memory and in the registry, so the next failure
			// is treated as a first failure again.
			RecoveryFlag = FALSE;
			Settings.setRegistryValueSZ(root,@"SOFTWARE\Evritra\System Update\Preferences\UCSettings\General","RecoveryFlag",FALSE);
			}
			catch(System.Exception e)
			{
				// Defaults to FALSE, so a missing or unreadable registry flag takes the
				// restore-and-reboot branch.
				string recoveryFlag = FALSE;
				try
				{
					recoveryFlag = Settings.getRegistryValueSZ(root, @"SOFTWARE\Evritra\System Update\Preferences\UCSettings\General",
						"RecoveryFlag");
				}
				catch(System.Exception recEx)
				{
					logger.Severe("Recovery Flag doesn not exist!!!" + "\n" + recEx.Message);
				}

				// TRUE means the previous construction already restored defaults and still failed.
				// Example: the first failure sees FALSE, imports default.reg, stores TRUE and
				// throws reboot; a second failure sees TRUE, resets it to FALSE and throws
				// shutdown.
				if (recoveryFlag.Equals(TRUE))
				{
					logger.Logger.Log(Telrevex.Util.Log.Level.SEVERE, e.Message);
					Settings.setRegistryValueSZ(root,@"SOFTWARE\Evritra\System Update\Preferences\UCSettings\General","RecoveryFlag",FALSE);		
					RecoveryFlag = FALSE;
					throw new EnvManShutDownException("Error loading properties from Windows Registry.");
				}
				else
				{
					// First failure: re-import the defaults and record that a recovery was
					// attempted before asking for a restart.
					logger.Logger.Log(Telrevex.Util.Log.Level.SEVERE, e.Message);
					
					this.path= EnvironmentManager.InstallDirectory + @"default\default.reg";
					regFilesProcessor(path, false);
					RecoveryFlag= TRUE;
					Settings.setRegistryValueSZ(root, @"SOFTWARE\Evritra\System Update\Preferences\UCSettings\General","RecoveryFlag",TRUE);		
					throw new EnvManRebootException("Error loading properties from Windows Registry.");
				}
			}
			
			// Reached only on success, because both catch branches throw. The trace file is
			// removed on each successful construction.
			if(System.IO.File.Exists(EnvironmentManager.InstallDirectory + @"\logs\ApplicabilityRulesTrace.txt") )
			{
				FileInfo file= new FileInfo(EnvironmentManager.InstallDirectory + @"\logs\ApplicabilityRulesTrace.txt");
				file.Delete();
				logger.Info("File " + EnvironmentManager.InstallDirectory + @"\logs\ApplicabilityRulesTrace.txt has been deleted.");
			}
			RecoveryFlag = FALSE;

		}

		/// <summary>
		/// Creates the instance lazily on first access. If the constructor throws, instance stays
		/// null and the next access tries the whole load again.
		/// </summary>
		public static EnvironmentManager Instance
		{
			get
			{
				logger.Finest("Getting an Environment Manager instace.");
				if( instance == null )
					instance= new EnvironmentManager();
				return instance;	
			}
		}
		
		
		
		/// <returns> True if the os is Windows Vista and False otherwise </returns>
		public static bool IsWindowsVista
		{
			// Checks only the major version number 6; the minor version is not examined.
			get
			{		
				bool isVista= false;
				try
				{		
					Version ver= System.Environment.OSVersion.Version;
					if( ver.Major == 6 )
						isVista= true;
				}
				catch( Exception e)
				{
					logger.Info("Couldn't determine if the current system is a Windows Vista product. Error: " + e.Message );
				}
				
				return isVista;
			}
		}
		
		///<summary> Gets the TVT Installation folder.</summary>
		public static string InstallDirectory
		{
			get
			{
				// The product key must exist: OpenSubKey returns null when it is missing, and
				// GetValue then throws. A missing value yields null. The other product-key getters
				// follow the same rule.
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_DIRECTORY);
			}
		}
		
		///<summary> Gets the current version of TVT </summary>
		public static string Version
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_VERSION);
			}
		}
		
		///<summary> Gets the TVT Product Name </summary>
		public static string ProductName
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_PRODUCT_NAME);
			}
		}
		
		///<summary> Gets The Build Level for the current installation of TVT </summary>
		public static string BuildLevel
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_BUILD_LEVEL);
			}
		}

		///<summary> Gets The Build Date for the current installation of TVT </summary>
		public static string BuildDate
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_BUILD_DATE);
			}
		}
		
		///<summary> Gets the language which was specified when the product was installed </summary>
		public string DefaultLanguage
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_DEFAULT_LANGUAGE);		
			}
		}

		public string LanguageOverride
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_LANGUAGEOVERRIDE);			
			}
		}
		
		public string SecurityContext
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_SECURITYCONTEXT);
			}
		}
		
		///<summary> Gets the arguments passed to the TVT application when launched for the last time. </summary>
		public string LastLaunchedArgs
		{
			get
			{
				return (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_LASTLAUNCHEDARGS);
			}
			
			set
			{
				// Opens the product key writable, so the caller needs write access to that HKLM
				// key.
				Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY,true).SetValue(VALUE_LASTLAUNCHEDARGS,value);
			}
		}
		
		///<summary> Gets the system vendor </summary>
		///<summary> Valid values: THINK, EVRITRA and UNDEFINED </summary>
		public string Vendor
		{
			// Caches its answer in the registry: a stored THINK, EVRITRA or UNDEFINED is returned
			// without running anything. Any other stored value, or none, triggers detection.
			get
			{
				object val= Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY).GetValue(VALUE_VENDOR);
				
				if(val == null || ((string)val != "THINK" && (string)val != "EVRITRA" && (string)val != "UNDEFINED"))
				{
					string vendor= "";
				
					int success=Rendavan.Engine.WindowsServiceInstaller.ExecuteShell(EnvironmentManager.InstallDirectory, "TvtBiosCheck.exe", "/CopyrightString");
					if(success==0)
					{
						success=Rendavan.Engine.WindowsServiceInstaller.ExecuteShell(EnvironmentManager.InstallDirectory, "TvtBiosCheck.exe", EnvironmentManager.TVT_MODE);
						// Exit code 2 gives THINK and 1 gives EVRITRA. Any other code, including
						// 0, gives UNDEFINED.
						switch(success)
						{
							case 2:
				    		{
								logger.Info("SystemVendor set to THINK");
								vendor="THINK";
								break;
				    		}
							case 1:
				    		{
								logger.Info("SystemVendor set to EVRITRA");
								vendor="EVRITRA";
								break;
				    		}
							default:
				    		{
				    			logger.Severe("Error "+success+" trying to get SystemVendor, SystemVendor set to UNDEFINED.");
								vendor="UNDEFINED";
								break;
				    		}
						}	    	
			    	}	
			    	else
			    	{
			    		logger.Severe("Error "+success+" trying to get SystemVendor, SystemVendor set to UNDEFINED.");
						vendor="UNDEFINED";
			    	}
				
					// UNDEFINED is stored as well, so later calls return it without rerunning
					// detection.
					Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY,true).SetValue(VALUE_VENDOR,vendor);
					
					return vendor;
				}	
				else
					return (string)val;
			}			
		}
		
		/// <summary>
		/// Returns a marker for how the last launch was made, based on LastLaunchedArgs: null or
		/// whitespace gives the manual marker, and text matching no rule gives an empty string.
		/// </summary>
		public string HTTPCustomHeader
		{
			get
			{
				//Check how update was launched
				string args= this.LastLaunchedArgs;
				if(null == args || args.Trim().Equals(string.Empty))
					return HTTP_MANUAL;
				args= args.ToLower(CultureInfo.InvariantCulture);
				// Tests run in order: "/tvt" prefix, then "scheduler" suffix, then "/cm" prefix.
				// For example, "/cm scheduler" gets the scheduler marker, because the suffix test
				// comes first.
				if(args.StartsWith(EnvironmentManager.TVT_MODE))
					return HTTP_ACTIVE_UPDATE;
				else if(args.EndsWith(EnvironmentManager.SCHEDULER_MODE))//The second argument may vary for each timer type
					return HTTP_SCHEDULER;
				else if(args.StartsWith(EnvironmentManager.COMMAND_LINE_MODE))
					return HTTP_COMMAND_LINE;
				else
					return "";
			}
		}
		
		public static bool RegSwitch
		{
			get
			{
				return EnvironmentManager.regSwitch;
			}
			set
			{
				EnvironmentManager.regSwitch = value;
			}
		}

		
		/// <summary>
		/// Runs a command with a hidden window and returns its exit code. Failures while waiting
		/// are logged and give 0. Start failures are outside the try and reach the caller.
		/// </summary>
		private static int runCmd(string cmd, string sArgs)
		{
			Process process= new Process();
			ProcessStartInfo cmdInfo;

			if(sArgs == null || sArgs == "")
			{
				cmdInfo= new ProcessStartInfo(cmd);
				sArgs= "";
			}
			else
				cmdInfo= new ProcessStartInfo(cmd, sArgs);
			
			cmdInfo.WindowStyle= ProcessWindowStyle.Hidden;
			process.StartInfo = cmdInfo;

			logger.Info("\n\nFileName Path: "+process.StartInfo.FileName+" "+sArgs+"\n\n");

			process.Start();
			int exitCode=0;
			try
			{
				// Blocks until the process ends. ExitCode is only valid after exit.
				while (!process.HasExited)
					process.WaitForExit();
		
				exitCode = process.ExitCode;
		
				process.Close();
			}
			catch (Exception e)
			{
				logger.Info("Exception: "+e.ToString());
			}
			
			return exitCode;
		}
		/// <summary>
		/// Imports a .reg file silently through regedit and waits for it to finish. A missing file
		/// is a no-op. Import errors are only logged, so a failed import does not stop the caller.
		/// </summary>
		private void regFilesProcessor (string path, bool delete)
		{
			FileInfo file= new FileInfo(path);
			
			Console.WriteLine("Does " + path + " file exist?");
			if( file.Exists )
			{				
				logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Running the " + path + " file");
				Console.WriteLine("True");
				
				Process install= new Process();	
				ProcessStartInfo installInfo= new ProcessStartInfo("Regedit");
				
				installInfo.WindowStyle= ProcessWindowStyle.Hidden;
				// /s suppresses regedit's confirmation prompts. The quotes keep paths that contain
				// spaces as a single argument.
				installInfo.Arguments= " /s " + "\"" + path +"\"";
				install.StartInfo= installInfo;
				
				int exitCode= 0;
				try
				{
					install.Start();
					while( !install.HasExited )
						install.WaitForExit();
					exitCode= install.ExitCode;
					install.Close();
				}
				catch(Exception e)
				{
					logger.Logger.Log(Telrevex.Util.Log.Level.INFO, e.Message );
				
				}
			}
			// FileInfo.Exists keeps the value from its first read, so deletion depends on whether
			// the file existed before the import, not after it.
			if( delete && file.Exists )
			{
				logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Delating " + path + " file");
				file.Delete();
			}
		}
		
		/// <summary>
		/// Reads the UC settings at one registry level and copies only non-null values into the
		/// fields. This makes the constructor's level loop a merge where the last level that has a
		/// value wins.
		/// </summary>
		public void fillUCAttributes(string RegRoot, string Type, string ProductKey)
		{
			logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Filling UC Attributes values");
	
				UCInterface rs= new RUCSettings(Type,ProductKey,RegRoot);

				// Null means the value is absent at this level, so the value from an earlier level
				// is kept.
				if(rs.LocalRepositoryBlockSize != null)
					localRepositoryBlockSize= rs.LocalRepositoryBlockSize;
				if(rs.Disable != null)
					disable= rs.Disable ;
				if(rs.Installed != null)
					installed= rs.Installed ;
				if(rs.Path != null)
					path= rs.Path ;
				if(rs.RecoveryFlag != null)
					recoveryFlag = rs.RecoveryFlag ;
				if(rs.ActiveLanguage != null)
					activeLanguage= rs.ActiveLanguage ;
				if(rs.ClientLevel != null)
					clientLevel= rs.ClientLevel ;
				if(rs.ContactQuest != null)
					contactQuest= rs.ContactQuest ;
				if(rs.Domains != null)
					domains= rs.Domains ;
				if(rs.HelloClientLevel != null)
					helloClientLevel= rs.HelloClientLevel ;
				if(rs.InvokeStyle != null)
					invokeStyle= rs.InvokeStyle ;
				if(rs.LoggerFileName != null)
					loggerFileName= rs.LoggerFileName ;
				if(rs.LoggerLevel != null)
					loggerLevel= rs.LoggerLevel ;
				if(rs.MTM != null)
					mTM= rs.MTM ;
				if(rs.NLSOS != null)
					nLSOS= rs.NLSOS ;
				if(rs.NLSOSLang != null)
					nLSOSLang= rs.NLSOSLang ;
				if(rs.QOS != null)
					qOS= rs.QOS ;
				if(rs.QOSLang != null)
					qOSLang= rs.QOSLang ;
				if(rs.HelpFileName != null)
					helpFileName= rs.HelpFileName ;
				if(rs.QuestRetryAfter != null)
					questRetryAfter= rs.QuestRetryAfter ;
				if(rs.QuestTemporarilyUnavailable != null)
					questTemporarilyUnavailable= rs.QuestTemporarilyUnavailable ;
				if(rs.QuestUnavailableStartTime != null)
					questUnavailableStartTime= rs.QuestUnavailableStartTime ;
				if(rs.HTTPSHelloBlockSize != null)
					hTTPSHelloBlockSize= rs.HTTPSHelloBlockSize ;
				if(rs.HTTPSHelloRetryLimit != null)
					hTTPSHelloRetryLimit= rs.HTTPSHelloRetryLimit ;
				if(rs.HTTPSHelloRetryWaitTime != null)
					hTTPSHelloRetryWaitTime= rs.HTTPSHelloRetryWaitTime ;
				if(rs.HTTPSHelloServerName != null)
					hTTPSHelloServerName= rs.HTTPSHelloServerName ;
				if(rs.HTTPSHelloDomains != null)
					hTTPSHelloDomains= rs.HTTPSHelloDomains ;
				if(rs.HTTPSPackageBlockSize != null)
					hTTPSPackageBlockSize= rs.HTTPSPackageBlockSize ;
				if(rs.HTTPSPackageRetryLimit != null)
					hTTPSPackageRetryLimit= rs.HTTPSPackageRetryLimit ;
				if(rs.HTTPSPackageRetryWaitTime != null)
					hTTPSPackageRetryWaitTime= rs.HTTPSPackageRetryWaitTime ;
				if(rs.HTTPSPackageServerName != null)
					hTTPSPackageServerName= rs.HTTPSPackageServerName ;
				if(rs.HTTPSPackageDomains != null)
					hTTPSPackageDomains= rs.HTTPSPackageDomains;
				if(rs.SelectionServer != null)
					selectionServer= rs.SelectionServer ;
			
				if (rs.Valid_TimeSpan != null)
				{
					valid_TimeSpan= rs.Valid_TimeSpan;
				}
	}

		/// <summary>
		/// Same merge rule as fillUCAttributes, applied to the user settings group.
		/// </summary>
		public  void fillUserAttributes(string RegRoot,string Type,string ProductKey)
		{
			logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Filling User Attributes values.");

			UserInterface setting = new RUserSettings(Type,ProductKey,RegRoot);
			
			if(setting.AskBeforeClosing != null)
				askBeforeClosing= setting.AskBeforeClosing ;
			if(setting.DisplayInformationScreen != null)
				displayInformationScreen= setting.DisplayInformationScreen ;
			if(setting.DisplayLicenseNotice != null)
				displayLicenseNotice= setting.DisplayLicenseNotice ;
			if(setting.DisplayLicenseNoticeSU != null)
				displayLicenseNoticeSU= setting.DisplayLicenseNoticeSU ;
			if(setting.LocalRepositoryLocation != null)
				localRepositoryLocation= setting.LocalRepositoryLocation ;
			if(setting.UNCMaxAttempts != null)
				uNCMaxAttempts= setting.UNCMaxAttempts ;
			if(setting.DebugEnable != null)
				debugEnable= setting.DebugEnable ;
			// The stored password is copied in its encoded form, which keeps the field encoded as
			// the Password property expects.
			if(setting.Password != null)
				password= setting.Password ;
			if(setting.User != null)
				user= setting.User ;
			if(setting.CSMaxAttempts != null)
				cSMaxAttempts= setting.CSMaxAttempts ;
			if(setting.RepositoryMode != null)
				repositoryMode= setting.RepositoryMode ;
			if(setting.SchedulerAbility != null)
				schedulerAbility= setting.SchedulerAbility ;
			if(setting.SchedulerLock != null)
				schedulerLock= setting.SchedulerLock ;
			if(setting.SchedulerNotifyOptions != null)
				schedulerNotifyOptions= setting.SchedulerNotifyOptions ;
			if(setting.SchedulerSearchMode != null)
				schedulerSearchMode= setting.SchedulerSearchMode ;
			if(setting.SchedulerFrecuency != null)
				schedulerFrecuency= setting.SchedulerFrecuency ;
			if(setting.SchedulerRunOn != null)
				schedulerRunOn= setting.SchedulerRunOn ;
			if(setting.SchedulerRunAt != null)
				schedulerRunAt= setting.SchedulerRunAt ;
			if(setting.Extras != null)
				extras= setting.Extras ;
			if(setting.IgnoreLocalLicense != null)
				ignoreLocalLicense= setting.IgnoreLocalLicense ;
		}

		/// <summary>
		/// Writes every UC field to the given level, including fields that are still null.
		/// </summary>
		public  void fillUCReg(string RegRoot, string Type, string ProductKey)
		{						
			
			logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Actualizing " + Type + " UC Windows Registry values.");
						
			UCInterface rs= new RUCSettings(Type,ProductKey,RegRoot);

			rs.LocalRepositoryBlockSize= localRepositoryBlockSize;
			rs.Disable = disable;
			rs.Installed = installed;
			rs.Path = path;
			rs.RecoveryFlag = recoveryFlag;
			rs.ActiveLanguage = activeLanguage;
			rs.ClientLevel = clientLevel;
			rs.ContactQuest = contactQuest;
			rs.Domains = domains;
			rs.HelloClientLevel = helloClientLevel;
			rs.InvokeStyle = invokeStyle;
			rs.LoggerLevel = loggerLevel;
			rs.LoggerFileName = loggerFileName;
			rs.NLSOS = nLSOS;
			rs.NLSOSLang = nLSOSLang;
			rs.MTM = mTM;
			rs.HTTPSHelloBlockSize = hTTPSHelloBlockSize;
			rs.HTTPSHelloRetryLimit = hTTPSHelloRetryLimit;
			rs.HTTPSHelloRetryWaitTime = hTTPSHelloRetryWaitTime;
			rs.HTTPSHelloServerName = hTTPSHelloServerName;
			rs.HTTPSHelloDomains = hTTPSHelloDomains;
			rs.HTTPSPackageBlockSize = hTTPSPackageBlockSize;
			rs.HTTPSPackageRetryLimit = hTTPSPackageRetryLimit;
			rs.HTTPSPackageRetryWaitTime = hTTPSPackageRetryWaitTime;
			rs.HTTPSPackageServerName = hTTPSPackageServerName;
			rs.HTTPSPackageDomains = hTTPSPackageDomains;
			rs.QOS = qOS;
			rs.QOSLang = qOSLang;
			rs.HelpFileName = helpFileName;
			rs.QuestRetryAfter = questRetryAfter;
			rs.QuestTemporarilyUnavailable = questTemporarilyUnavailable;
			rs.QuestUnavailableStartTime = questUnavailableStartTime;
			rs.SelectionServer = selectionServer;
			rs.Valid_TimeSpan = valid_TimeSpan;
		}

		/// <summary>
		/// Writes every user field to the given level. SchedulerLock is read at load but is not
		/// among the values written here.
		/// </summary>
		public  void fillUserReg(string RegRoot,string Type,string ProductKey)
		{
			logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Actualizing " + Type + " User Windows Registry values.");
			
			UserInterface rs= new RUserSettings(Type,ProductKey,RegRoot);
			
	
			rs.AskBeforeClosing = askBeforeClosing;
			rs.DisplayInformationScreen = displayInformationScreen;
			rs.DisplayLicenseNotice = displayLicenseNotice;
			rs.DisplayLicenseNoticeSU = displayLicenseNoticeSU;
			// Lets a caller set RepositorySwitch so the repository location and mode are left as
			// they are in the registry.
			if(! repositorySwitch)
			{
				rs.LocalRepositoryLocation = localRepositoryLocation;
				rs.RepositoryMode = repositoryMode;
			}
			rs.UNCMaxAttempts = uNCMaxAttempts;
			rs.DebugEnable = debugEnable;
			// Writes the encoded form held in the field, matching what fillUserAttributes reads
			// back.
			rs.Password = password;
			rs.User = user;
			rs.CSMaxAttempts = cSMaxAttempts;
			rs.SchedulerAbility = schedulerAbility;
			rs.SchedulerNotifyOptions = schedulerNotifyOptions;
			rs.SchedulerSearchMode = schedulerSearchMode;
			rs.SchedulerFrecuency = schedulerFrecuency;
			rs.SchedulerRunOn = schedulerRunOn;
			rs.SchedulerRunAt = schedulerRunAt;
			rs.Extras = extras;
			rs.IgnoreLocalLicense = ignoreLocalLicense;
		}

		/// <summary>
		/// Detects an installed scheduler from its HKLM key and updates Installed, Path and
		/// SchedulerLock. These values then reach the registry through fillUCReg.
		/// </summary>
		private void SchedulerIsInstalled()
		{
			string scheduler_key= @"Software\Evritra\Scheduler";
					
			try
			{
				Microsoft.Win32.RegistryKey key= Microsoft.Win32.Registry.LocalMachine.OpenSubKey(scheduler_key);
				if(key != null)	
				{
					// The key alone marks the scheduler as installed. If InstallPath is missing,
					// Path and SchedulerLock are left unchanged.
					Installed = TRUE;
					object val= Microsoft.Win32.Registry.LocalMachine.OpenSubKey(scheduler_key).GetValue("InstallPath");
					if(val != null)
					{
						Path = (string)val;
						//Want to know if the process  scheduler_proxy is running, if not, then
						//it is neccesary to disable the scheduler in the interface.
						if(!ProcessRunningUtil.IsProcessRunning(SCHEDULER_PROCESS_NAME))
							SchedulerLock = "DISABLE";
					}				
				}
				else 
				{
					// Without the key, the scheduler is marked not installed, and the lock is
					// forced to DISABLE.
					logger.Info("No Scheduler Installed in this system.\n");
					this.Path= null;
					this.Installed= FALSE;
					this.SchedulerLock = "DISABLE";
				}
			}
			catch(NullReferenceException e)
			{
				// This path clears Path and Installed but leaves SchedulerLock unchanged.
				logger.Info("No Scheduler Installed in this system.\n" + e.Message);
				this.Path= null;
				this.Installed= FALSE;
			}
		}

		/// <summary>
		/// Recursively lists every value beneath key's subkeys as a relative path
		/// "sub\...\valueName". Values placed directly on key itself are not listed. The integer
		/// keys are insertion indexes, so the SortedList keeps the order in which entries were
		/// found.
		/// </summary>
		private SortedList GetSubKeys(RegistryKey key)
		{
		   string[] subkeys = key.GetSubKeyNames();
		   SortedList paths = new SortedList();
		   
		   for(int i=0; i<subkeys.Length; i++)
		   {
				RegistryKey subKey = key.OpenSubKey(subkeys[i]);
				if(subKey.SubKeyCount>0)
				{
					SortedList subPaths = GetSubKeys(subKey);
					// Starting from the current count keeps indexes unique. Example: with subkey A
					// holding value x and child B holding value y, A\B\y gets index 0 and A\x gets
					// index 1.
					int k = paths.Count;
					int j;
					for(j=0; j< subPaths.Count; j++)
						paths.Add(k + j, subkeys[i] + @"\" + subPaths.GetByIndex(j)); 
					// A subkey's own values follow the values of its children. A subkey with no
					// values and no children contributes nothing.
					string[] names = subKey.GetValueNames();
					k = paths.Count;
					for(int l=0; l<names.Length; l++)
						paths.Add(k + l, subkeys[i] + @"\" + names[l]); 					
				}
				else
				{
					string[] names = subKey.GetValueNames();
					int k = paths.Count;
					for(int l=0; l<names.Length; l++)
						paths.Add(k + l, subkeys[i] + @"\" + names[l]); 					
				}	
		   }
		   return paths;								
		}
		
		/// <summary>
		/// Persists the merged in-memory settings to index 2, the HKLM preferences key. Values that
		/// came from policy or HKCU levels are therefore written into machine preferences.
		/// </summary>
		public void closeEM()
		{
			logger.Logger.Log(Telrevex.Util.Log.Level.INFO, "Closing Environment Manager.");
			fillUCReg(regroot[2], type[2],level[2]);
			fillUserReg(regroot[2], type[2],level[2]);
		}
		
		
		
		/// <summary>
		/// Rewrites a .reg file in place, replacing the data of entries whose line starts with a
		/// quote and then the entry text, inside the section whose header starts with "[key]".
		/// Other lines are copied, and every line is written with "\n" endings.
		/// </summary>
		public void RegFileEditor (string regPath, string key, string entry, string val)
		{
			StreamReader sr= new StreamReader(regPath);
			
			string line= "";
			System.Text.StringBuilder sb= new System.Text.StringBuilder();
			int length= 0;
			bool cont= true;
			while(cont)
			{
				try
				{
					line = sr.ReadLine();
					// Matching is by prefix, so the key and entry also match longer names that
					// begin with the same text.
					if(line.StartsWith("["+key+"]"))
					{
						sb.Append(line + "\n");
						// Copies section lines until the blank line that ends the section; that
						// blank line is appended as well.
						while(!line.Equals(""))
						{
							line= sr.ReadLine();
							if(line.StartsWith("\""+entry))
							{
								// Keeps the name part before the first '=' and writes new quoted
								// data. Example: with entry Disable and val TRUE,
								// "Disable"="FALSE" becomes "Disable"="TRUE".
								string[] tmp= line.Split('=');
								sb.Append(tmp[0] + "=\"" + val + "\"" + "\n");
								length++;
							}
							else
							{
								sb.Append(line + "\n");
								length++;
							}

						}
						// Adds a second blank line after each section that was edited.
						sb.Append("\n");
						length++;
			
					}
					else
					{
						sb.Append(line + "\n");
						length++;
					}
				}
				catch( NullReferenceException e)
				{
					// End of file is detected here: ReadLine returns null, and StartsWith then
					// throws, which ends the loop.
					cont= false;
					Console.WriteLine(e.Message);
				}
				
			}
			
			sr.Close();
			// The file is overwritten only after it has been fully read and closed.
			StreamWriter sw= new StreamWriter(regPath);
			sw.Write(sb);
			sw.Close();
		}
		/// <summary>
		/// Console entry point: loads the settings, sets user and password, prints install facts,
		/// and persists the settings through closeEM into the HKLM preferences.
		/// </summary>
		public static void Main(string[] args)
		{
			EnvironmentManager em= EnvironmentManager.Instance;
			
			// Goes through the Password setter, so the registry receives the base64 form.
			em.Password= "<password>";
			em.User= "sampleuser";
			Console.WriteLine("Valid Time Span: " + em.Valid_TimeSpan);
			Console.WriteLine("InstallDirectory = " + InstallDirectory);
			Console.WriteLine("BuildDate = " + BuildDate);
			Console.WriteLine("BuildLevel = " + BuildLevel);
			Console.WriteLine("ProductName = " + ProductName);
			Console.WriteLine("SecurityContext: " + em.SecurityContext);
			em.closeEM();
		}

		/// <summary>
		/// Read by fillUserReg to decide whether the repository values are written.
		/// </summary>
		public bool RepositorySwitch
		{
			set{this.repositorySwitch= value;}
			get{return repositorySwitch;}
		}
		
		public string LocalRepositoryBlockSize
		{
			set{this.localRepositoryBlockSize = value;}
			get{return this.localRepositoryBlockSize;}
		}
		/// <summary>
		/// In-memory copy of the flag; the constructor keeps the registry copy in step with it.
		/// </summary>
		public string RecoveryFlag
		{
			set{this.recoveryFlag = value;}
			get{return this.recoveryFlag;}
		}		
		public string ClientLevel
		{
			set{this.clientLevel = value;}
			get{return this.clientLevel;}
		}		
		public string ContactQuest
		{
			set{this.contactQuest = value;}
			get{return this.contactQuest;}
		}		
		public string HelloClientLevel
		{
			set{this.helloClientLevel = value;}
			get{return this.helloClientLevel;}
		}		
		public string QuestTemporarilyUnavailable
		{
			set{this.questTemporarilyUnavailable =value;}
			get{return this.questTemporarilyUnavailable;}
		}
		public string QuestRetryAfter
		{
			set{this.questRetryAfter = value;}
			get{return this.questRetryAfter ;}
		}

		public string QuestUnavailableStartTime
		{
			set{this.questUnavailableStartTime = value;}
			get{return this.questUnavailableStartTime;}
		}
		public string Disable
		{
			set{this.disable =value;}
			get{return this.disable;}
		}
		public string[] Domains
		{
			set{this.domains = value;}
			get{return this.domains;}
		}
		public string SelectionServer
		{
			set{this.selectionServer = value;}
			get{return this.selectionServer;}
		}	
		public string LoggerFileName
		{
			set{this.loggerFileName = value;}
			get{return this.loggerFileName;}
		}	
		public string LoggerLevel
		{
			set{this.loggerLevel = value;}
			get{return this.loggerLevel;}
		}		
		public string Installed
		{
			set{this.installed = value;}
			get{return this.installed;}
		}	
		/// <summary>
		/// The same field also holds the scheduler install path and, during recovery, the
		/// default.reg path.
		/// </summary>
		public string Path
		{
			set{this.path = value;}
			get{return this.path;}
		}		
		public string HTTPSPackageBlockSize
		{
			set{this.hTTPSPackageBlockSize = value;}
			get{return this.hTTPSPackageBlockSize;}
		}
		public string HTTPSPackageRetryLimit
		{
			set{this.hTTPSPackageRetryLimit = value;}
			get{return this.hTTPSPackageRetryLimit;}
		}
		public string HTTPSPackageRetryWaitTime
		{
			set{this.hTTPSPackageRetryWaitTime = value;}
			get{return this.hTTPSPackageRetryWaitTime;}
		}
		public string HTTPSPackageServerName
		{
			set{this.hTTPSPackageServerName = value;}
			get{return this.hTTPSPackageServerName;}
		}
		public string[] HTTPSPackageDomains
		{
			set{this.hTTPSPackageDomains = value;}
			get{return this.hTTPSPackageDomains;}
		}
		public string HTTPSHelloBlockSize
		{
			set{this.hTTPSHelloBlockSize = value;}
			get{return this.hTTPSHelloBlockSize;}
		}
		public string HTTPSHelloRetryLimit
		{
			set{this.hTTPSHelloRetryLimit = value;}
			get{return this.hTTPSHelloRetryLimit;}
		}
		public string HTTPSHelloRetryWaitTime
		{
			set{this.hTTPSHelloRetryWaitTime = value;}
			get{return this.hTTPSHelloRetryWaitTime;}
		}
		public string HTTPSHelloServerName
		{
			set{this.hTTPSHelloServerName = value;}
			get{return this.hTTPSHelloServerName;}
		}
		public string[] HTTPSHelloDomains
		{
			set{this.hTTPSHelloDomains = value;}
			get{return this.hTTPSHelloDomains;}
		}
		public string InvokeStyle
		{
			set{this.invokeStyle = value;}
			get{return this.invokeStyle;}
		}
		/// <summary>
		/// Maps the vendor to a skin name, with THINK for UNDEFINED. Reading it can run the vendor
		/// detection in Vendor.
		/// </summary>
		public string Skin
		{
			get
			{
				string vendor= Vendor;
				if(vendor == "THINK" || vendor == "EVRITRA")
					return vendor;
				else
					return "THINK";//Default skin
			}
		}
		public string MTM
		{
			set{this.mTM = value;}
			get{return this.mTM;}
		}
		public string NLSOS
		{
			set{this.nLSOS = value;}
			get{return this.nLSOS;}
		}
		public string QOS
		{
			set{this.qOS = value;}
			get{return this.qOS;}
		}
		public string NLSOSLang
		{
			set{this.nLSOSLang = value;}
			get{return this.nLSOSLang;}
		}
		public string QOSLang
		{
			set{this.qOSLang = value;}
			get{return this.qOSLang;}
		}
		public string HelpFileName
		{
			set{this.helpFileName = value;}
			get{return this.helpFileName;}
		}
		public string Valid_TimeSpan
		{
			set{this.valid_TimeSpan = value;}
			get{return this.valid_TimeSpan;}
		}
		public string ActiveLanguage
		{
			set{this.activeLanguage = value;}
			get{return this.activeLanguage;}
		}
		public string AskBeforeClosing 
		{
			set{this.askBeforeClosing = value;}
			get{return this.askBeforeClosing;}
		}
		public string DisplayInformationScreen
		{
			set{this.displayInformationScreen= value;}
			get{return this.displayInformationScreen;}
		}
		public string DisplayLicenseNotice
		{
			set{this.displayLicenseNotice = value;}
			get{return this.displayLicenseNotice;}
		}
		public string DisplayLicenseNoticeSU
		{
			set{this.displayLicenseNoticeSU= value;}
			get{return this.displayLicenseNoticeSU;}
		}
		public string RepositoryMode
		{
			set{this.repositoryMode= value;}
			get{return this.repositoryMode;}
		}
		public string LocalRepositoryLocation
		{
			set{this.localRepositoryLocation= value;}
			get{return this.localRepositoryLocation;}
		}
		public string UNCMaxAttempts
		{
			set{this.uNCMaxAttempts= value;}
			get{return this.uNCMaxAttempts;}
		}
		public string DebugEnable
		{
			set{this.debugEnable = value;}
			get{return this.debugEnable;}
		}
		public string User
		{
			set{this.user = value;}
			get{return this.user;}
		}
		/// <summary>
		/// Reverses setPassWord: base64-decodes the text and turns each byte into one char in
		/// U+0000–U+00FF. Invalid base64, or a null input (FromBase64String throws), is logged and
		/// gives an empty string.
		/// </summary>
		private string getPassWord( string pw )
		{
			string cleartext= "";
			try
			{
				byte [] pwd= Convert.FromBase64String( pw );

				char [] pwdCh= new Char[pwd.Length];

				// One byte becomes one char, the inverse of the char-to-byte step in setPassWord.
				for( int i= 0; i < pwd.Length; i++ )
					pwdCh[i]= Convert.ToChar( pwd[i]);

				cleartext= new string( pwdCh );
			}
			catch(Exception e)
			{
				logger.Severe("Password has been corrupted at registry!!!" + "\n" + e.StackTrace);
				cleartext= "";
			}
			return cleartext;
		}
		/// <summary>
		/// Encodes each char as one byte and then base64-encodes the bytes. Example: "abc" gives
		/// bytes 0x61 0x62 0x63, which encode to "YWJj". A char above U+00FF makes Convert.ToByte
		/// throw OverflowException, and a null value throws on ToCharArray.
		/// </summary>
		private string setPassWord( string pw )
		{
			string clear= pw;
			

			char [] clear_ch= clear.ToCharArray();

                        
			Byte [] clear_b = new Byte[ clear_ch.Length ];
			for ( int i = 0; i < clear.Length; ++i )
				clear_b[ i ] = Convert.ToByte( clear_ch[ i ] );

			string encoded = Convert.ToBase64String( clear_b );			
			return encoded;
		}
		/// <summary>
		/// The field always holds the encoded form; the setter encodes on the way in and the getter
		/// decodes on the way out.
		/// </summary>
		public string Password
		{
			set{ this.password = setPassWord(value);}
			get{return getPassWord( password );}
		}
		public string CSMaxAttempts
		{
			set{this.cSMaxAttempts= value;}
			get{return this.cSMaxAttempts;}
		}
		public string SchedulerAbility
		{
			set{this.schedulerAbility= value;}
			get{return this.schedulerAbility;}
		}
		/// <summary>
		/// Set to DISABLE by SchedulerIsInstalled and by the constructor's scheduler-mode check.
		/// </summary>
		public string SchedulerLock
		{
			set{this.schedulerLock= value;}
			get{return this.schedulerLock;}
		}
		public string SchedulerSearchMode
		{
			set{this.schedulerSearchMode= value;}
			get{return this.schedulerSearchMode;}
		}
		public string SchedulerNotifyOptions
		{
			set{this.schedulerNotifyOptions= value;}
			get{return this.schedulerNotifyOptions;}
		}
		public string SchedulerFrecuency
		{
			set{this.schedulerFrecuency= value;}
			get{return this.schedulerFrecuency;}
		}
		public string SchedulerRunOn
		{
			set{this.schedulerRunOn= value;}
			get{return this.schedulerRunOn;}
		}
		public string SchedulerRunAt
		{
			set{this.schedulerRunAt= value;}
			get{return this.schedulerRunAt;}
		}
		public string Extras
		{
			set{this.extras= value;}
			get{return this.extras;}
		}
		public string IgnoreLocalLicense
		{
			set{this.ignoreLocalLicense= value;}
			get{return this.ignoreLocalLicense;}
		}
		
		/// <summary>
		/// Numbered 1 to 6. Read by name against the level arrays, value n matches array index 6 -
		/// n; for example, ComputerPreferences = 4 matches index 2.
		/// </summary>
		private enum RegLevel{ComputerPolicies= 1, UserPolicies, DefaultUserPolicies, ComputerPreferences, UserPreferences, DefaultUserPreferences};
		
		/// <summary>
		/// Moves every value under HKLM ...\System Update\Policies into the same relative path
		/// under Preferences, then deletes Policies. Errors are logged and not rethrown, so
		/// construction continues even if the migration fails partway.
		/// </summary>
		private void ExportRENDAVAN2Policies()
		{
			try
			{
				Microsoft.Win32.RegistryKey policiesKey= Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Policies,true);
		    	if(policiesKey != null)
		    	{
					// A Policies key without subkeys is deleted without copying anything, since
					// GetSubKeys lists only values found inside subkeys.
					if(policiesKey.SubKeyCount > 0)
					{
						// Values stored directly on the Policies key are not in this list and are
						// not copied before the tree is deleted.
						SortedList list= this.GetSubKeys(policiesKey);
						Microsoft.Win32.RegistryKey preferencesKey= Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Preferences,true);
						string name, dir, value;
						object val;
						foreach(DictionaryEntry dict in list)
						{
							name= dict.Value as string;
							// Splits at the last backslash. Example:
							// "UCSettings\General\RecoveryFlag" gives dir "UCSettings\General" and
							// value name "RecoveryFlag".
							dir= name.Substring(0, name.LastIndexOf('\\'));
							value= name.Substring(name.LastIndexOf('\\') + 1);
							val= policiesKey.OpenSubKey(dir).GetValue(value);
							// CreateSubKey opens the target path or creates it if missing, so
							// nested subkeys appear under Preferences as needed.
							preferencesKey.CreateSubKey(dir).SetValue(value, val);
						}
						policiesKey.Close();
						preferencesKey.Close();
						// Deletion runs only after all values were copied; an exception during
						// copying skips it and leaves Policies in place.
						Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY, true).DeleteSubKeyTree("Policies");
						EnvironmentManager.logger.Info("RENDAVAN2 Policies were succesfully exported");
					}
					else
					{
						EnvironmentManager.logger.Severe("The policies entry is empty. Deleting this value.");
						Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRODUCT_KEY, true).DeleteSubKey("Policies");
					}
				}
				else
				{
					EnvironmentManager.logger.Fine("No RENDAVAN2 policies found.");				
				}
			}
			catch(Exception e)
			{	
				// Logged only; the constructor continues with whatever the migration managed to
				// copy.
				EnvironmentManager.logger.Severe("An error occured while exporting RENDAVAN2 policies to the new structure used by RENDAVAN3: " + e.Message, e);
			}
		}
	}
	
}
