using Microsoft.Win32;

namespace Telrevex.Util
{
	/// <summary>
	/// Registry helpers.
	/// </summary>
	public class RegistryUtilities
	{
		public enum REGUTIL_KEYS
		{
			HKEY_LOCAL_MACHINE
		}

		/// <summary>
		/// Reads a string value; null when the key or the value is missing.
		/// </summary>
		public static string ReadSZ(REGUTIL_KEYS root, string keyPath, string valueName)
		{
			RegistryKey key= Registry.LocalMachine.OpenSubKey(keyPath);
			if(key == null)
				return null;
			string val= key.GetValue(valueName) as string;
			key.Close();
			return val;
		}
	}
}
