using System;

using Microsoft.Win32;
using Rendavan.Util.Log;
using Rendavan.Gur;

namespace Rendavan.Environment
{

	/// <summary>
	/// Class that implement methods that read and write registry values.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Set by the constructors. The static helpers below never read it.
		/// </summary>
		protected string path;
		static RendavanLogger logger = RendavanLogger.Instance;
	    static string val = "";
	    static string[] multiValue;

		public Settings()
		{
			path = "";
		}//end constructor

		public Settings(string filepath)
		{
			path = filepath;
		}//end constructor

		/// <summary>
		/// Method that returns the Registry Key, based on Registry Root.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <returns>Registry Key</returns>
		public static RegistryKey getRegistryKey(string root)
		{
			// The match is exact and case-sensitive. Any other text, including null, yields null,
			// and the setters then write nothing.
			RegistryKey regKey=null;

			switch (root)
			{
				case "HKEY_CLASSES_ROOT":
					regKey = Registry.ClassesRoot;
					break;
				case "HKEY_CURRENT_USER":
					regKey = Registry.CurrentUser;
					break;
				case "HKEY_LOCAL_MACHINE":
					regKey = Registry.LocalMachine;
					break;
				case "HKEY_USERS":
					regKey = Registry.Users;
					break;
				case "HKEY_CURRENT_CONFIG":
					regKey = Registry.CurrentConfig;
					break;
			}//end switch
			return regKey;
		}//end method getRegistryKey

		/// <summary>
		/// Method that return the value of a string variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <returns>Value of a string variable.</returns>
		public static string getRegistryValueSZ(string root, string key, string field)
		{
		    val = null;
		    bool openkeyflag = false;
		   
		    try   
		    {
		        // The key is first tried after DisableRedirection, and only when RegSwitch is set.
		        // If RegSwitch is off or that open fails, EnableRedirection is called and the key
		        // is tried once more.
		        Gur.Wow64.DisableRedirection();
                if (EnvironmentManager.RegSwitch) openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                if (openkeyflag)
                {
                    byte[] data = Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.STRING);
                    Gur.Wow64.EnableRedirection();
                    // The bytes are decoded with the default code page and the NUL terminators
                    // trimmed; for example, the bytes 'a','b',0 give "ab".
                    string temp = System.Text.Encoding.Default.GetString(data);
                    val = temp.TrimEnd(new char[] { '\0' });
                    MatchingTable.GetLevel(root, key, field);

                }

                else
                {
                    Gur.Wow64.EnableRedirection();
                    openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                    if (openkeyflag)
                    {
                        byte[] data = Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.STRING);
                        string temp = System.Text.Encoding.Default.GetString(data);
                        val = temp.TrimEnd(new char[] { '\0' });
                        MatchingTable.GetLevel(root, key, field);
                    }
                }

                // Reached only when neither attempt opened the key. This and any other failure is
                // logged and rethrown, so callers always see it.
                if (!openkeyflag) throw new Exception("Key not found");
            }
            catch (Exception exception)
            {
                logger.Warning("getRegistryValueSZ exception occured: " + exception.Message);
                throw exception;
            }
            return val;

		}//end method getRegistryValueSZ

		/// <summary>
		/// Method that sets the value of a string variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <param name="val">Value of the string variable as string.</param>
		/// a throttle here to shield the root User Setting from set value to it.
		public static void setRegistryValueSZ(string root, string key, string field, string val)
		{
		    // The write goes through the managed registry API, not the Wow64 helper, so no
		    // redirection switch happens here.
		    Microsoft.Win32.RegistryKey reg_key = getRegistryKey(root); ;
		
            // The value is written only when MatchingTable allows it and the root was recognised.
            // Otherwise nothing is written and no error is raised.
            if (MatchingTable.WriteOrNot(root, key, field) && reg_key != null)
            {
              	// This read-only open only tests whether the subkey exists; a separate writable
              	// handle is opened for the write.
              	if (reg_key.OpenSubKey(key) != null)
				{
					if (val == null)
						val = "";
                    reg_key.OpenSubKey(key, true).SetValue(field, val);
				}
				else
				{
					Console.WriteLine("Creating sub Key...");
					// The missing subkey has to exist before the writable open below, or that open
					// returns null.
					reg_key.CreateSubKey(key);	
					if (val == null)
						val = "";
					reg_key.OpenSubKey(key, true).SetValue(field, val);
				}

            }
            // The hive key is closed whether or not a write happened.
            if (reg_key != null)
                reg_key.Close();
        }//end method setRegistryValueSZ

		/// <summary>
		/// Method that return the value of a string array variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <returns>Value of a string array variable.</returns>
		public static string [] getRegistryValueSZM(string root, string key, string field)
		{
		    
		    bool openkeyflag = false;
		    try
		    {
				Gur.Wow64.DisableRedirection();
                if (EnvironmentManager.RegSwitch) openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                if (openkeyflag)
                {
                    byte[] data = Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.STRINGARRAY);
                    Gur.Wow64.EnableRedirection();
                    val = System.Text.Encoding.Default.GetString(data);
		            // A multi-string is a list of NUL-separated strings ending in two NULs.
		            // Trimming all trailing NULs before the split drops empty trailing entries.
		            // For example, "a\0b\0\0" gives {"a","b"}, and a stored {""} gives {""}.
		            multiValue = val.TrimEnd(new char[] { '\0' }).Split(new char[] { '\0' });

                }
                else
                {
                    Gur.Wow64.EnableRedirection();
                    openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                    if (openkeyflag)
                    {
                        byte[] data = Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.STRINGARRAY);
                        val = System.Text.Encoding.Default.GetString(data);
                        multiValue = val.TrimEnd(new char[] { '\0' }).Split(new char[] { '\0' });
                    }
                }

                // Reached only when neither attempt opened the key. The exception is logged and
                // rethrown.
                if (!openkeyflag) throw new Exception("Field doesn't exist");
            }
            catch (Exception exception)
            {
                logger.Warning("getRegistryValueSZM exception occured: " + exception.Message);
                throw exception;
            }
            return multiValue;

		}//end method getRegistryValueSZM

		/// <summary>
		/// Method that sets the value of a string array variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <param name="val">Value of the string array variable as string array.</param>
		public static void setRegistryValueSZM(string root, string key, string field, string [] val)
		{
		    Microsoft.Win32.RegistryKey reg_key = getRegistryKey(root);
		    string[] tmp = new string[]{""}; //if val has no entries in it, blank it out. I know, it's a hack.
       
            if (MatchingTable.WriteOrNot(root, key, field) && reg_key != null)
            {
				if (reg_key.OpenSubKey(key) != null)
				{
					// Null or empty input is written as {""}, so a later read returns one empty
					// entry.
					if (val == null || val.Length < 1)
						val = tmp;
                    reg_key.OpenSubKey(key, true).SetValue(field, val);
				}
				else
				{
					Console.WriteLine("Creating sub Key...");
					reg_key.CreateSubKey(key);	
					if (val == null || val.Length < 1)
						val = tmp;
					reg_key.OpenSubKey(key, true).SetValue(field, val);
				}

            }

            if (reg_key != null)
                reg_key.Close();
        }//end method setRegistryValueSZM

		/// <summary>
		/// Method that return the value of a DWORD variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <returns>DWORD value.</returns>
		public static int getRegistryValueDWord(string root, string key, string field)
		{
		    // This is returned only after a successful read; every failure throws instead.
		    int key_value = 0;
		    bool openkeyflag = false;
		   
		    
		    try   
		    {
				Gur.Wow64.DisableRedirection();
                if (EnvironmentManager.RegSwitch) openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                if (openkeyflag)
                {
                    Gur.Wow64.EnableRedirection();
                    try
                    {
                        // The first four bytes are read in machine byte order; for example, the
                        // bytes 2C 01 00 00 give 300. Fewer than four bytes, or any query failure,
                        // surfaces with the fixed message below.
                        key_value = System.BitConverter.ToInt32(Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.INT32), 0);
                    }
                    catch (Exception)
                    {
                        throw new Exception(" The convert is not exist");
                    }
                }
                else
                {
                    Gur.Wow64.EnableRedirection();
                    openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                    if (openkeyflag)
                    {

                        try
                        {
                            key_value = System.BitConverter.ToInt32(Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.INT32), 0);
                        }
                        catch (Exception)
                        {
                            throw new Exception(" The convert is not exist");
                        }

                    }
                }
                if (!openkeyflag) throw new Exception("Key doesn't exist");
            }
            catch (Exception exception)
            {
                logger.Warning("getRegistryValueDWord exception occured: " + exception.Message);
                throw exception;
            }
            return key_value;
		}//end method getRegistryValueDWord
		/// <summary>
		/// Method that sets the value of a DWORD variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <param name="val">Value of the DWORD variable as string.</param>
		public static void setRegistryValueDWord(string root, string key, string field, int val)
		{
		    // Unlike the string setters, this write is not gated by MatchingTable.WriteOrNot.
		    Microsoft.Win32.RegistryKey reg_key = getRegistryKey(root);

			if (reg_key != null)
			{
				if(reg_key.OpenSubKey(key)!=null)
				{
					if (val.Equals(null))
						val =0;
					reg_key.OpenSubKey(key,true).SetValue(field, val);
				}
				else
				{
					Console.WriteLine("Creating sub Key...");
					reg_key.CreateSubKey(key);	
					if (val.Equals(null))
					{
						val = 0;
					}

					reg_key.OpenSubKey(key, true).SetValue(field, val);
				}		
				reg_key.Close();
			}
		}//end method setRegistryValueDWord

		/// <summary>
		/// Method that return the value of a binary variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <returns>Binary value.</returns>
		public static byte [] getRegistryValueBinary(string root, string key, string field)
		{
            
            byte[] val = null;
            bool openkeyflag = false;
    		
            try
            {
				Gur.Wow64.DisableRedirection();
                if (EnvironmentManager.RegSwitch) openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                if (openkeyflag)
                {
                    // The raw stored bytes are returned without any decoding.
                    val = Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.BYTEARRAY);
                    Gur.Wow64.EnableRedirection();
                }
                else
                {
                    Gur.Wow64.EnableRedirection();
                    openkeyflag = Gur.Wow64RegistryKey.OpenRegKey(root, key);
                    if (openkeyflag) val = Gur.Wow64RegistryKey.QueryRegValue(root, key, field, Gur.RegType.BYTEARRAY);
                }
                   

                if (!openkeyflag) throw new Exception("Field doesn't exist");
            }
            catch (Exception exception)
            {   
                logger.Warning("getRegistryValueBinary exception occured: " + exception.Message);
                throw exception;
            }
            return val;
		}//end method getRegistryValueBinary

		/// <summary>
		/// Method that sets the value of a binary variable inside Registry.
		/// </summary>
		/// <param name="root">Registry Root as string.</param>
		/// <param name="key">Registry Key Name as string.</param>
		/// <param name="field">Registry Field Name as string.</param>
		/// <param name="val">Value of the binary variable as byte array.</param>
		public static void setRegistryValueBinary(string root, string key, string field, byte [] val)
		{
		    // Unlike the string setters, this write is not gated by MatchingTable.WriteOrNot. The
		    // hive key is closed only when the root was recognised.
		    Microsoft.Win32.RegistryKey reg_key = getRegistryKey(root);
           	if (reg_key != null)
			{
				if(reg_key.OpenSubKey(key)!=null)
				{
					if (val.Equals(null))
						val[0] =0;
					reg_key.OpenSubKey(key,true).SetValue(field, val);
				}
				else
				{
					Console.WriteLine("Creating sub Key...");
					reg_key.CreateSubKey(key);	
					if (val.Equals(null))
					{
						val[0] = 0;
					}

					reg_key.OpenSubKey(key, true).SetValue(field, val);
				}		
				reg_key.Close();
			}
		}//end method setRegistryValueBinary
	}//end Settings Class
}//end Rendavan.Environment
