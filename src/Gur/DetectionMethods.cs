/*
 * Checks the Windows registry for keys and values, and evaluates rule trees built from detection
 * elements. RegistryDetectionMethods takes paths such as "ROOT\sub\key" and splits them into a
 * root name and a subkey path. It then checks that a key exists, or compares a stored value
 * against an expected string, multi-string, DWORD or byte array. Key lookups try once with WOW64
 * redirection disabled and once with it enabled. RuleEvaluator walks a rule tree recursively and
 * sends each leaf detection method to a DetectionMethodEvaluator. While it walks, it collects the
 * successful coreq leaves that are not inside a Not; callers read them with GetParentCoreqs and
 * clear them with Reset.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using System.Management;
using Rendavan.Beans;
using Rendavan.Xml2DataDetection;
using System.ServiceProcess;

using Telrevex.Util;
using Telrevex.Util.Log;
using Telrevex.XmlPackageProcessor;

using Rendavan.Egather;
using Rendavan.Environment;
using Rendavan.Util.Log;


namespace Rendavan.Gur
{
	/// <summary>
	/// Turns "ROOT\path" strings into registry lookups and reports each outcome as a bool, logging
	/// it at debug level. Its Main method is a console driver that runs every check against fixed
	/// keys on the local machine.
	/// </summary>
	public class RegistryDetectionMethods
	{
		/// <summary>
		/// These type codes are local to this class and only feed validateArguments. They are not
		/// the native registry type numbers. The string-array overload passes REG_EXPAND_SZ.
		/// </summary>
		public const int REG_SZ	= 0;
		public const int REG_BINARY	= 1;
		public const int REG_DWORD = 2;
		public const int REG_EXPAND_SZ = 3;

		/// <summary>
		/// All instances share this one logger singleton.
		/// </summary>
		private static RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;

		//Validate the existence of Registry keys.
		public bool EvalRegistryKey(string[] registryKeys)
		{
			// Returns true as soon as one listed key exists, so the remaining entries are not
			// checked. An entry is skipped when its root or its path part is empty:
			// "HKEY_CURRENT_USER" alone gives an empty location. An empty array returns false.
			bool isDetected = false;
			string key = "" ;
			string keyLocation = "" ;
			string openKey	   = "" ;

			string strKeys = "";
			bool keyExists =false;

			int i;
			for(i=0;i<registryKeys.Length;i++)
			{
				key = registryKeys[i];
				keyLocation = getKeyLocation(key);
				openKey = getOpenKey(key);
				if((!openKey.Equals("")) && (!keyLocation.Equals("")))
				{
					// The first attempt runs with redirection disabled. Both branches turn
					// redirection back on before the loop continues, so it is never left off.
					Wow64.DisableRedirection();
					keyExists = Wow64RegistryKey.OpenRegKey(openKey,keyLocation);
					if(keyExists) 
					{
						Wow64.EnableRedirection();
						isDetected = true;
						break;
					}
					else
					{
						Wow64.EnableRedirection();
						// The second attempt runs with redirection on. A hit here is also
						// confirmed by opening the subkey through Settings.getRegistryKey, and
						// only a non-null handle counts as a detection.
						keyExists = Wow64RegistryKey.OpenRegKey(openKey,keyLocation);
						if(keyExists) 
						{					
							RegistryKey regKey = Rendavan.Environment.Settings.getRegistryKey(openKey).OpenSubKey(keyLocation);
							// Only keys found on the second attempt are added here. If a key is
							// found on the first attempt, the debug log shows an empty key list.
							strKeys+=" \n" +registryKeys[i];
							if(regKey!= null)
							{
								regKey.Close();
								isDetected = true;
								break;
							}
						}
					}

				}
			}
			logger.Logger.Log(Level.DEBUG,"Keys to Verify: "+strKeys+"\nResult: "+isDetected);
			return isDetected;
		}

		public bool EvalRegistryKeyValueByValue(string key, string keyName, string keyValue)
		{
			// The type code is a fixed valid constant, so this call in practice only rejects a
			// null key or keyName.
			validateArguments(key,keyName,REG_SZ);
			if(keyValue.Equals(null))throw new NullReferenceException();
			bool registry_valueEquals = false;
			string rkeyLocation = getKeyLocation(key);
			string rOpenKey = getOpenKey(key);
			Console.WriteLine("openKey: "+rOpenKey);
			Console.WriteLine("keyLocation: "+rkeyLocation);
			Console.WriteLine("keyName: "+keyName);
			Console.WriteLine("keyValue: "+keyValue);
			string registry_value="";
			try{
				// Any exception from the lookup, such as a missing key or value, ends the check
				// with false instead of propagating.
				registry_value = Rendavan.Environment.Settings.getRegistryValueSZ(rOpenKey,rkeyLocation,keyName);
			}catch(Exception)
			{
				logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+ " is null or inexistent.");
				return false;
			}
			// String.Equals is ordinal and case-sensitive, so "C:\Foo" and "c:\foo" do not match.
			if(registry_value.Equals(keyValue))
			{
				registry_valueEquals = true;
			}
			logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+", Validation key: "+keyValue+", Result: "+registry_valueEquals);
			return registry_valueEquals;
		}

		/// <summary>
		/// Compares a multi-string value entry by entry, in order. Example: stored {"a","b"}
		/// against {"a","c"} fails at index 1. An expected array with no entries throws before the
		/// registry is read.
		/// </summary>
		public bool EvalRegistryKeyValueByValue(string key, string keyName, string[] keyValue)
		{
			validateArguments(key,keyName,REG_EXPAND_SZ);
			if(keyValue.Length<=0)throw new NullReferenceException();
			// The result starts as true and is cleared at the first mismatch, so it stays true
			// only if every pair matches.
			bool registry_valueEquals = true;
			string rkeyLocation = getKeyLocation(key);
			string rOpenKey = getOpenKey(key);
			string[] registry_value;
			try{
				registry_value = Rendavan.Environment.Settings.getRegistryValueSZM(rOpenKey,rkeyLocation,keyName);
			}catch(Exception)
			{
				logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+ " is null or inexistent.");
				return false;
			}
			// A stored value with another number of entries is not equal.
			if(registry_value.Length != keyValue.Length)
				return false;
			int i=0;
			// The loop runs over the registry entries and uses the same index into keyValue.
			foreach(string entry in registry_value)
			{
				if(!entry.Equals(keyValue[i]))
				{
					registry_valueEquals = false;
					break;
				}
				i++;
			}
			logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+", Validation key: "+keyValue+", Result: "+registry_valueEquals);
			return registry_valueEquals;
		}

		/// <summary>
		/// Compares a DWORD value that is read and compared as an int.
		/// </summary>
		public bool EvalRegistryKeyValueByValue(string key, string keyName, int keyValue)
		{
			validateArguments(key,keyName,REG_DWORD);
			if(keyValue.Equals(null))throw new NullReferenceException();

			bool registry_valueEquals = false;
			string rkeyLocation = getKeyLocation(key);
			string rOpenKey = getOpenKey(key);
			int registry_value=0;
			try{
				registry_value = Rendavan.Environment.Settings.getRegistryValueDWord(rOpenKey,rkeyLocation,keyName);
			}catch(Exception)
			{
				logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+ " is null or inexistent.");
				return false;
			}
			if(registry_value.Equals(keyValue))
			{
				registry_valueEquals = true;
			}
			logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+", Validation key: "+keyValue+", Result: "+registry_valueEquals);
			return registry_valueEquals;
		}

		/// <summary>
		/// Compares a binary value byte by byte. The expected array must have at least one byte,
		/// and the stored value must be exactly as long. Example: a stored {0,0,0,2} against an
		/// expected {0,0,0,2} matches all four pairs.
		/// </summary>
		public bool EvalRegistryKeyValueByValue(string key, string keyName, byte[] keyValue)
		{
			validateArguments(key,keyName,REG_BINARY);
			if(keyValue.Length<=0)throw new NullReferenceException();
			bool registry_valueEquals = true;
			string rkeyLocation = getKeyLocation(key);
			string rOpenKey = getOpenKey(key);

			byte[] registry_value;
			try{
				registry_value = Rendavan.Environment.Settings.getRegistryValueBinary(rOpenKey,rkeyLocation,keyName);
			}catch(Exception)
			{
				logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+ " is null or inexistent.");
				return false;
			}
			// A stored value of another length is not equal.
			if(registry_value.Length != keyValue.Length)
				return false;
			int j=0;
			// Header of a two-column table of registry and expected bytes. It is logged at Info
			// level, while the result goes to the debug log.
			string temp ="\n\tReg\t\tXML\n\t";
			// The comparison runs over the stored bytes. The logged table lists only the pairs
			// that matched before the first difference.
			foreach(byte stored in registry_value)
			{ 
				if(!stored.Equals(keyValue[j]))
				{
					registry_valueEquals = false;
					break;
				}
				temp += stored.ToString()+"\t->\t"+keyValue[j].ToString()+"\n\t";
				j++;
			}
			logger.Info(temp);
			logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+", Validation key: "+keyValue+", Result: "+registry_valueEquals);
			return registry_valueEquals;
		}

		/// <summary>
		/// Reads the value as text whatever its stored type, then lets
		/// LevelVersionParser.parseLevel judge it against the pattern.
		/// </summary>
		public bool EvalRegistryValueByLevel(string key,string keyName, string pattern)
		{	
			validateArguments(key,keyName,REG_SZ);
			if(pattern == null)throw new NullReferenceException();

			bool isLevelValid = false;
			string rkeyLocation = getKeyLocation(key);
			string rOpenKey = getOpenKey(key);
			//Get value data based on its type
			string regValue = GetRegistryValueAsString(rOpenKey,rkeyLocation,keyName);
			// GetRegistryValueAsString gives "" rather than null for binary values, unknown types
			// and missing keys. Those cases therefore reach the parser with an empty string.
			if(regValue != null)
				isLevelValid = LevelVersionParser.parseLevel(pattern,regValue);
			else
				isLevelValid = false;

			logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+", Validation key: "+pattern+", Result: "+isLevelValid);
			return isLevelValid;			
		}

		/// <summary>
		/// Same flow as EvalRegistryValueByLevel, but the text goes to
		/// LevelVersionParser.parseVersion.
		/// </summary>
		public bool EvalRegistryValueByVersion(string key, string keyName, string pattern)
		{

			validateArguments(key,keyName,REG_SZ);
			if(pattern == null)throw new NullReferenceException();

			bool isLevelValid = false;
			string rkeyLocation = getKeyLocation(key);
			string rOpenKey = getOpenKey(key);
			//Get value data based on its type
			string regValue = GetRegistryValueAsString(rOpenKey,rkeyLocation,keyName);
			if(regValue != null)
				isLevelValid = LevelVersionParser.parseVersion(pattern,regValue);
			else
				isLevelValid = false;

			logger.Logger.Log(Level.DEBUG,"Registry Key Value to Evaluate: "+key+"\\"+keyName+", Validation key: "+pattern+", Result: "+isLevelValid);
			return isLevelValid;

		}

		/// <summary>
		/// Finds the value's type name with the same two-attempt lookup, then reads the value
		/// through the matching Settings getter. If the key opens on neither attempt, the type name
		/// stays "" and the default case returns "".
		/// </summary>
		private string GetRegistryValueAsString(string openKey, string keyLocation,string keyName){
			
			string regValue = "";
			RegistryKey regKey = null;
			//Get the data type in order to get the proper method to retrieve the sub key value
			string registryDataTypeEmulated="";
			bool keyExists =false;
			Wow64.DisableRedirection();
			keyExists = Wow64RegistryKey.OpenRegKey(openKey,keyLocation);
			if(keyExists) 
			{
				registryDataTypeEmulated = Wow64RegistryKey.QueryRegValueType(openKey,keyLocation,keyName);
				// Redirection is enabled again before the switch below, so the value itself is
				// always read with redirection on.
				Wow64.EnableRedirection();
				System.Console.WriteLine("Registry Data Type: " +registryDataTypeEmulated);
			}
			else
			{
				Wow64.EnableRedirection();
				keyExists = Wow64RegistryKey.OpenRegKey(openKey,keyLocation);
				if(keyExists) 
				{
					registryDataTypeEmulated = Wow64RegistryKey.QueryRegValueType(openKey,keyLocation,keyName);
					System.Console.WriteLine("Registry Data Type: " +registryDataTypeEmulated);		
				}
			}
			// The cases match type names as strings. A DWORD becomes decimal text. Each
			// multi-string entry gets a leading space, so {"a","b"} becomes " a b". Byte[] and any
			// other type yield "".
			switch (registryDataTypeEmulated)
			{
				case "String":
					regValue = Rendavan.Environment.Settings.getRegistryValueSZ(openKey,keyLocation,keyName);							
					break;
				case "Byte[]":
					regValue = "";
					break;
				case "Int32":
					regValue = ""+Rendavan.Environment.Settings.getRegistryValueDWord(openKey,keyLocation,keyName);
					break;
				case "String[]":
					string[] strArr =Rendavan.Environment.Settings.getRegistryValueSZM(openKey,keyLocation,keyName);
					for(int i=0; i<strArr.Length; i++)
						regValue += " "+strArr[i];
					break;
				default:
					regValue = "";
					break;
			}
			if(regValue != null && regValue =="")logger.Info("Registry Key: No Value");
			return regValue;
		}
		private string REG_DWORD_AsString(long val){
			return val+"";
		}
		private Hashtable hexval = new Hashtable();
		
		/// <summary>
		/// Throws InvalidCastException for a type code outside 0 to 3, then NullReferenceException
		/// if the key or keyName is null. The value itself is checked by each caller.
		/// </summary>
		private void validateArguments(string key, string keyName, int keyType)
		{
			switch (keyType)
			{
				case REG_SZ:
				case REG_BINARY:
				case REG_DWORD:
				case REG_EXPAND_SZ:
					break;
				default:
					throw new InvalidCastException();
			}
			if(key == null || keyName == null  )throw new  NullReferenceException("Arguments cannot be null");
		}

		/// <summary>
		/// Returns the text before the first backslash. "HKEY_LOCAL_MACHINE\SOFTWARE\X" gives
		/// "HKEY_LOCAL_MACHINE", and a string with no backslash is returned whole.
		/// </summary>
		private string getOpenKey(string openKey)
		{
			string[] splitKey = openKey.Split('\\');
			return splitKey[0];
		}

		/// <summary>
		/// Joins every segment after the root back together with backslashes. "A\B\C" gives "B\C"
		/// and "A" gives "". A trailing separator survives: "A\B\" splits into {"A","B",""}, builds
		/// "B\\" and trims it to "B\".
		/// </summary>
		private string getKeyLocation(string openKey)
			{
				string[] splitKey = openKey.Split('\\');
				string keyLocation="";

				for(int i=1;i<splitKey.Length;i++) keyLocation += splitKey[i] + "\\";
				// Removes the separator appended after the last segment. This is skipped when
				// there is no path part, because keyLocation is still empty.
				if(splitKey.Length > 1)keyLocation = keyLocation.Substring(0,keyLocation.Length-1);
				return keyLocation;
		}

		public static void Main(string [] args)
		{
			RegistryDetectionMethods test = new RegistryDetectionMethods();
			string[] stringChain1 = new string[] { 
								  "HKEY_CURRENT_USER\\AppEvents\\Schemes\\Apps\\Explorer\\ActivatingDocument", 
								  "HKEY_CURRENT_USER\\Control Panel\\Accessibility\\StickyKeys", 
								  "HKEY_CURRENT_CONFIG\\System\\CurrentControlSet\\Control\\VIDEO\\{23A77BF7-ED96-40EC-AF06-9B1F4867732A}", 
								  @"HKEY_LOCAL_MACHINE\SOFTWARE\IBM\SystemUpdate"}; 
			string[] stringChain2 = new string[] { "HKEY_CURRENT_USER\\AppEvents\\Schemes\\Apps\\Explorer\\ActivatingDocumen", 
								  "HKEY_CURRENT_USER\\Control Panel\\Accessibility\\StickyKe", 
								  "HKEY_CURRENT_CONFIG\\System\\CurrentControlSet\\Control\\VIDEO\\{23A77BF7-ED96-40EC-AF06-9B1F4867732A"};
			System.Console.WriteLine(test.EvalRegistryKey(stringChain1));
			System.Console.WriteLine(test.EvalRegistryKey(stringChain2));
			string[] v1 = new string[] {"IBM    - 1040", "Phoenix FirstBIOS(tm) Notebook Pro Version 2.0 for IBM ThinkPad","Ver 1.00PARTTBLH" };
			string[] v2 = new string[] { "Sample IBM    - 1040", "Phoenix FirstBIOS(tm) Notebook Pro Version 2.0 for IBM ThinkPad","Ver 1.00PARTTBLH" };
			System.Console.WriteLine("Reg_SZ => True -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\System Update\2.0","InstallationDir",@"C:\Program Files\Evritra\System Update\")+
								    "\nReg_SZ => False -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\System Update\2.0","InstallationDir",@"1")+
									"\nReg_Dword => True -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System","Capabilities",685)+
									"\nReg_Dword => False -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System","Capabilities", 2)+
									"\nReg_Expand_SZ => True -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System","SystemBiosVersion",v1)+
									"\nReg_Expand_SZ => False -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System","SystemBiosVersion",v2));
			byte[] v3 = new byte[16];
			byte[] v4 = new byte[16];
			v4[15]=170;
			System.Console.WriteLine("Reg_Binary => True -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System","Component Information",v3)+
									 "\nReg_Binary => False -> "+test.EvalRegistryKeyValueByValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System","Component Information",v4));
			byte[] v5 = new byte[]{128,134,86,56,89,14,197,02};
			System.Console.WriteLine("Reg_Binary =>"+test.EvalRegistryKeyValueByValue(@"HKEY_CURRENT_USER\Control Panel\Desktop","ConvertedWallpaper Last WriteTime",v5));
			byte[] v6 = new byte[4];
			v6[3]=2;
			System.Console.WriteLine("Reg_Binary =>"+test.EvalRegistryKeyValueByValue(@"HKEY_CURRENT_USER\Control Panel\Appearance\New Schemes\0\Sizes\0","Font #1",v6));

				System.Console.WriteLine("*******************************************************"+
				"\nEvaluate by level:\n"+
				"*******************True*******************"+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.15.212")+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.15.*")+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","*.0.15.212")+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","*.0.15.*")+
				"\n*******************False*******************"+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.4.15.212")+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.4.15.*")+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","*.4.15.212")+
				"\nEvalRegistryValueByLevel : "+test.EvalRegistryValueByLevel(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","*.4.15.*")+
				"\n********************************************************"+
				"\nEvaluate by version:\n"+
				"*******************True*******************"+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.15.212")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.15.212^")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","^3.0.15.212")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","2.10^4.0")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.15^")+
				"\n*******************False*******************"+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.16.212")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.15.213^")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","^3.0.15.211")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.10^4.0")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","2.10.2^2.10.5")+
				"\nEvalRegistryValueByVersion : "+test.EvalRegistryValueByVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Adobe\Atmosphere Player","version","3.0.16^"));

			System.Console.ReadLine();
		}
	}
	/// <summary>
	/// Evaluates a tree of detection rules. Rule wrappers are unwrapped, And and Or stop at the
	/// first deciding child, Not inverts its first child, and leaves go to the detection method
	/// evaluator. Instance state (the Not depth parity and the parent coreq set) persists across
	/// EvaluateRule calls until Reset.
	/// </summary>
	public class RuleEvaluator
	{
		private static RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;

		/// <summary>
		/// These names are compared against ElementName to choose how an element is handled.
		/// </summary>
		private const string DETECT_INSTALL = "DetectInstall";
		private const string DEPENDENCIES = "Dependencies";
		private const string SEVERITY_OVERRIDE = "SeverityOverride";
		private const string OR = "Or";
		private const string NOT = "Not";
		private const string AND = "And";
		private const string COREQ = "_Coreq";

		/// <summary>
		/// Numbers the boolean nodes only to tag the Begin log lines. It keeps increasing across
		/// evaluations, and Reset does not clear it.
		/// </summary>
		private int booleanID = 0;

		DetectionMethodEvaluator detectionMethodEvaluator = null;
		private EgatherParser parser = null;


		private bool useCoreqs = false;
		private CoreqID[] availableCoreqs = null;

		/// <summary>
		/// True while the walk is inside an odd number of Not elements. Each Not flips it on entry
		/// and again on exit.
		/// </summary>
		private bool notLevel = false;
		/// <summary>
		/// Used as a set. The keys are CoreqID objects and every value is null.
		/// </summary>
		private Hashtable parentSet = new Hashtable();

		public RuleEvaluator(EgatherParser parser, CoreqID[] availableCoreqs, bool useCoreqs)
		{
			this.parser = parser;
			this.useCoreqs = useCoreqs;
			// A null list becomes an empty array, so GetCoreqByName and the evaluator can loop
			// without a null check.
			this.availableCoreqs = availableCoreqs==null?new CoreqID[]{}:availableCoreqs;

			Reset();
		
			detectionMethodEvaluator = new DetectionMethodEvaluator(parser, this.availableCoreqs);
		
		}

		/// <summary>
		/// Returns a snapshot of the coreqs recorded since the last Reset, in the Hashtable's key
		/// order.
		/// </summary>
		public CoreqID[] GetParentCoreqs()
		{
			CoreqID[] cs = new CoreqID[parentSet.Keys.Count];
			parentSet.Keys.CopyTo(cs,0);
			return cs;
		}

		/// <summary>
		/// Call this between independent evaluations, otherwise coreqs from earlier rules stay in
		/// the parent set.
		/// </summary>
		public void Reset()
		{
			notLevel = false;
			parentSet.Clear();
		}

		/// <summary>
		/// Elements that are not IRule are wrappers, and their inner Rule is evaluated. A wrapper
		/// with no inner rule, or whose name is not one of the three known names, counts as true.
		/// For an IRule whose RuleType is neither boolean nor detection method, the result is
		/// false.
		/// </summary>
		public bool EvaluateRule(IElement rule)
		{
			bool result = false;

			string ruleType = rule.ElementName;

			IRule detectionCommand = rule as IRule;

			if(detectionCommand == null)
			{
				IRule ruleElement = null;

				switch (ruleType)
				{
					case DEPENDENCIES:
						DependenciesElement de = rule as DependenciesElement;
						ruleElement = de.Rule;
						break;
					case DETECT_INSTALL:
						DetectInstallElement det = rule as DetectInstallElement;
						ruleElement = det.Rule;
						break;
					case SEVERITY_OVERRIDE:
						SeverityOverrideElement so = rule as SeverityOverrideElement;
						ruleElement = so.Rule;
						break;
				}

				if (ruleElement == null)
				{
					logger.Logger.Log(Level.DEBUG,"This is an empty rule");
					result = true;
				}
				else
				{
					result = EvaluateRule(ruleElement);
				}

			}
			else
			{
				switch (detectionCommand.RuleType)
				{
					case RuleType.RuleTypeBoolean:
						result = EvaluateBoolean(detectionCommand);
						break;
					case RuleType.RuleTypeDetectionMethod:
						result = EvaluateDetectionMethod(detectionCommand);
						break;
				}
			}

			return result;
		}

		private bool EvaluateDetectionMethod(IRule rule)
		{
			bool result = false;

			// When coreqs are disabled, a coreq leaf counts as satisfied without being evaluated,
			// so it never blocks an And.
			if (StringUtilities.Compare(rule.ElementName, COREQ, true) && !useCoreqs)
			{
				logger.Logger.Log(Level.DEBUG,"Ignoring coreq");
				result = true;
			}
			else
			{
				result = detectionMethodEvaluator.EvalDetectionMethod(rule);				
				//If this is a coreq and not inside a not level, add it to the parent coreq set
				if(!notLevel)
				{
					// The set is only updated when the element name equals "_Coreq" exactly. Names
					// are matched to availableCoreqs by PackageId.
					if(result && rule.ElementName == COREQ)
					{
						string coreqName = ((_CoreqElement)rule).Name;
						CoreqID coreqParent = GetCoreqByName(coreqName);
						if (coreqParent != null)
						{							
							logger.Logger.Log(Level.DEBUG,"Adding parent coreq: "+coreqParent.PackageId);
							if(!parentSet.ContainsKey(coreqParent))parentSet.Add (coreqParent,null);
						}
					}	
				}			
			}
			logger.Logger.Log(Level.DEBUG,"Detection method evaluated: "+rule.ElementName
										+" Result-> "+result);
			return result;
		}

		/// <summary>
		/// Returns the last entry whose PackageId equals the name, or null if none match.
		/// </summary>
		private CoreqID GetCoreqByName(string coreqName)
		{
			CoreqID coreqID = null;
			for (int i=0;i < availableCoreqs.Length; i++)
				if (availableCoreqs[i].PackageId == coreqName ) coreqID = availableCoreqs[i];
			
			return coreqID;
		}

		/// <summary>
		/// Children are evaluated in order. And starts true and stops at the first false child, and
		/// Or stops at the first true child, so later children (and any coreqs in them) are not
		/// evaluated. An empty And is true, while an empty Or or an empty Not is false.
		/// </summary>
		private bool EvaluateBoolean(IRule booleanElement)
		{
			int id = NextBooleanId();
			bool result = false;
			
			logger.Logger.Log(Level.DEBUG,"Begin "+booleanElement.ElementName+" ID: "+id);

			switch (booleanElement.ElementName)
			{
				case AND:
					result = true;
					AndElement andElement = booleanElement as AndElement;
					RuleList andRules = andElement.Rules;

					foreach (IRule rule in andRules)
					{
						result = result && EvaluateRule(rule);

						if(!result) break;
					}
					break;
				case OR:
					result = false;
					OrElement orElement = booleanElement as OrElement;
					RuleList orRules = orElement.Rules;
                    
					foreach (IRule rule in orRules)
					{
						result = result || EvaluateRule(rule);
						if(result) break;
					}
					break;
				case NOT:
					// Nested Nots cancel out. Inside "Not(Not(coreq))" the flag is back to false,
					// so a coreq that succeeds there is recorded.
					notLevel = !notLevel;
					logger.Logger.Log(Level.DEBUG,"Not level: Is even NOT: "+notLevel);
					NotElement notElement = booleanElement as NotElement;
					RuleList notRules = notElement.Rules;
					
					foreach (IRule rule in notRules)
					{
						// Only the first child is evaluated and inverted. Any further children of
						// the Not are ignored.
						result = !EvaluateRule(rule);
						//not element allows to evaluate only first child
						break;
					}
					// The rules after the Not are outside it again.
					notLevel = !notLevel;
					break;
			}


			return result;
		}

		private int NextBooleanId()
		{
			// Pre-increment, so the first node of the evaluator's lifetime gets ID 1.
			return ++booleanID;
		}

		public static void Main()
		{

		}
	}
}
