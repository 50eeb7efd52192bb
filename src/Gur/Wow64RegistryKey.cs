/*
 * Reads registry keys and values through the ANSI Advapi32 functions. It asks for the 64-bit
 * registry view only when Wow64 reports a 64-bit OS and its redirection flag is false, which
 * happens after a successful Wow64.DisableRedirection. Each public method opens its own key
 * handle, queries it and closes it again, so no handle is kept between calls. QueryRegValue opens
 * the key twice: once through GetRegValueType to check the type, then again to read the data.
 */
using System;
using System.Runtime.InteropServices;
namespace Rendavan.Gur
{
	/// <summary>
	/// Summary description for Wow64RegistryKey.
	/// </summary>
	public class Wow64RegistryKey
	{
		/// <summary>
		/// Handles of the predefined root keys; TransferKeyName picks one of them by name for every
		/// RegOpenKeyEx call.
		/// </summary>
		private static nuint HKEY_CLASSES_ROOT   = (nuint)0x80000000; 
		private static nuint HKEY_CURRENT_USER   = (nuint)0x80000001; 
		private static nuint HKEY_LOCAL_MACHINE  = (nuint)0x80000002; 
		private static nuint HKEY_USERS          = (nuint)0x80000003; 
		private static nuint HKEY_CURRENT_CONFIG = (nuint)0x80000005;

		private static Rendavan.Util.Log.RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;

		/// <summary>
		/// A return value of 0 (ERROR_SUCCESS) means the key opened and phkResult holds a handle
		/// that must be passed to RegCloseKey.
		/// </summary>
		[DllImport("Advapi32.dll", EntryPoint="RegOpenKeyExA", SetLastError=true)]
		private static extern uint RegOpenKeyEx(
			nuint hKey,
			string lpSubKey,
			uint ulOptions,
			int samDesired,
			out nint phkResult );

		[DllImport("Advapi32.dll")]
		private static extern uint RegCloseKey( nint hKey );

		/// <summary>
		/// On input lpcbData is the buffer size, and on success it is the number of bytes written.
		/// If lpData is too small, the call returns nonzero.
		/// </summary>
		[DllImport("Advapi32.dll", EntryPoint="RegQueryValueExA")] 
		private static extern uint RegQueryValueEx(
			nint hKey,
			string lpValueName,
			uint lpReserved,
			ref uint lpType,
			byte[] lpData,
			ref int lpcbData );

		private const int KEY_QUERY_VALUE = 0x0001;
		private const int KEY_WOW64_64KEY = 0x0100;
		/// <summary>
		/// KEY_WOW64_64KEY asks for the 64-bit view and KEY_QUERY_VALUE gives the right to read
		/// values, so this mask allows reads in the 64-bit view.
		/// </summary>
		private const int KEY_ALL_WOW64   = KEY_QUERY_VALUE | KEY_WOW64_64KEY;

		/// <summary>
		/// The match is exact and case-sensitive. Any other string, and null, falls back to
		/// HKEY_CLASSES_ROOT, so "hkey_local_machine" would silently open a subkey of the classes
		/// root.
		/// </summary>
		private static nuint TransferKeyName( string keyName )
		{
			switch( keyName )
			{
				case "HKEY_CLASSES_ROOT":
					return HKEY_CLASSES_ROOT;
				case "HKEY_CURRENT_USER":
					return HKEY_CURRENT_USER;
				case "HKEY_LOCAL_MACHINE":
					return HKEY_LOCAL_MACHINE;
				case "HKEY_USERS":
					return HKEY_USERS;
				case "HKEY_CURRENT_CONFIG":
					return HKEY_CURRENT_CONFIG;
			}

			return HKEY_CLASSES_ROOT;
		}

		/// <summary>
		/// Only tests whether the subkey can be opened with query rights. On success the handle is
		/// closed at once; a failure code is reported as false without logging it.
		/// </summary>
		public static bool OpenRegKey( string keyName, string subKeyName )
		{
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "keyName: " + keyName );
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "subKeyName: " + subKeyName );
			nuint regKeyId = TransferKeyName( keyName );
			nint regKeyResult = ( IntPtr )0;

			int samDesired = KEY_QUERY_VALUE;
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_QUERY_VALUE" );

			// Both conditions are needed. On a 32-bit OS, or while redirection is still on, the
			// default view is used.
			if( Wow64.Is64bitOS && !Wow64.IsWow64RedirectionEnabled )
			{
				samDesired = KEY_ALL_WOW64;
				logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_ALL_WOW64" );
			}

			if( RegOpenKeyEx( regKeyId, subKeyName, 0, samDesired, out regKeyResult ) == 0 )
			{
				logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "Open successfully." );
				RegCloseKey( regKeyResult );
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the value's bytes trimmed to the size the API reports. It returns an empty array
		/// if the key cannot be opened or the query throws, and null if the query returns an error
		/// code. A value larger than the 256-byte buffer makes the query fail, so it also gives
		/// null.
		/// </summary>
		public static byte[] QueryRegValue( string keyName, string subKeyName, string valueName, RegType expectedType )
		{
			byte[] bytes = new byte[0];
			byte[] outBuffer = new byte[256];
			uint type = 0x07;
			int outSize = outBuffer.Length;

			nuint regKeyId = TransferKeyName( keyName );
			nint regKeyResult = ( IntPtr )0;

			int samDesired = KEY_QUERY_VALUE;
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_QUERY_VALUE" );

			if( Wow64.Is64bitOS && !Wow64.IsWow64RedirectionEnabled )
			{
				samDesired = KEY_ALL_WOW64;
				logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_ALL_WOW64" );
			}

			// The check runs before the key is opened for reading. If the value is missing,
			// GetRegValueType gives UNKNOWN, so any other expectedType throws here.
			if( expectedType != GetRegValueType( keyName, subKeyName, valueName ) )
				throw new System.Exception( "The type is not matched" );

			if( RegOpenKeyEx( regKeyId, subKeyName, 0, samDesired, out regKeyResult ) == 0 )
			{
				try
				{
					if( RegQueryValueEx( regKeyResult, valueName, 0, ref type, outBuffer, ref outSize ) == 0 )
					{
						// Example: for a 4-byte value, outSize comes back as 4, so a 4-byte array
						// is copied out of the 256-byte buffer.
						bytes = new byte[outSize];
						Array.Copy( outBuffer, 0, bytes, 0, outSize );
					}
					else
						bytes = null;
				}
				catch( Exception ex )
				{
					logger.Logger.Log( Telrevex.Util.Log.Level.WARNING, "RegQueryValueExA exception: " + ex.Message );
				}
				finally
				{
					// Closing in finally releases the handle even when the query throws.
					RegCloseKey( regKeyResult );
				}
			}

			return bytes;
		}

		/// <summary>
		/// Returns UNKNOWN when the key does not open, the query fails or an exception is caught.
		/// The handle is closed in finally before either return.
		/// </summary>
		private static RegType GetRegValueType( string keyName, string subKeyName, string valueName )
		{
			byte[] outBuffer = new byte[256];
			uint type = 0;
			int outSize = outBuffer.Length;

			nuint regKeyId = TransferKeyName( keyName );
			nint regKeyResult = ( IntPtr )0;

			int samDesired = KEY_QUERY_VALUE;
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_QUERY_VALUE" );

			if( Wow64.Is64bitOS && !Wow64.IsWow64RedirectionEnabled )
			{
				samDesired = KEY_ALL_WOW64;
				logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_ALL_WOW64" );
			}

			if( RegOpenKeyEx( regKeyId, subKeyName, 0, samDesired, out regKeyResult ) == 0 )
			{
				try
				{
					// No data buffer is passed, so a value of any size gives its type.
					if( RegQueryValueEx( regKeyResult, valueName, 0, ref type, null, ref outSize ) == 0 )
					{
						logger.Logger.Log( Telrevex.Util.Log.Level.WARNING, "Registry value type: " + type.ToString() );
						// Enum.Parse accepts any numeric string. A type number that no RegType
						// member defines therefore comes back as that raw number cast to RegType,
						// not as UNKNOWN.
						return ( RegType )Enum.Parse( typeof( RegType ), type.ToString(), true );
					}
				}
				catch( Exception ex )
				{
					logger.Logger.Log( Telrevex.Util.Log.Level.WARNING, "RegQueryValueExA exception: " + ex.Message );
				}
				finally
				{
					RegCloseKey( regKeyResult );
				}
			}

			return RegType.UNKNOWN;
		}

		/// <summary>
		/// Gives a .NET-style type name for four RegType members. Any other type, a key that does
		/// not open and a failed query all give "". This method passes the 256-byte buffer, so a
		/// larger value fails the query and also yields "".
		/// </summary>
		public static string QueryRegValueType( string keyName, string subKeyName, string valueName )
		{
			string type = "";
			byte[] outBuffer = new byte[256];
			uint typeNumber = 0;
			int outSize = outBuffer.Length;

			nuint regKeyId = TransferKeyName( keyName );
			nint regKeyResult = ( IntPtr )0;

			int samDesired = KEY_QUERY_VALUE;
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_QUERY_VALUE" );

			if( Wow64.Is64bitOS && !Wow64.IsWow64RedirectionEnabled )
			{
				samDesired = KEY_ALL_WOW64;
				logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "samDesired: KEY_ALL_WOW64" );
			}

			if( RegOpenKeyEx( regKeyId, subKeyName, 0, samDesired, out regKeyResult ) == 0 )
			{
				try
				{
					if( RegQueryValueEx( regKeyResult, valueName, 0, ref typeNumber, outBuffer, ref outSize ) == 0 )
					{
						switch( typeNumber )
						{
							case ( uint )RegType.STRING:
								type = "String";
								break;
							case ( uint )RegType.BYTEARRAY:
								type = "Byte[]";
								break;
							case ( uint )RegType.INT32:
								type = "Int32";
								break;
							case ( uint )RegType.STRINGARRAY:
								type = "String[]";
								break;
							default:
								type = "";
								break;
						}
						logger.Logger.Log( Telrevex.Util.Log.Level.WARNING, "Registry value type: " + type );
					}
				}
				catch( Exception ex )
				{
					logger.Logger.Log( Telrevex.Util.Log.Level.WARNING, "RegQueryValueExA exception: " + ex.Message );
				}
				finally
				{
					RegCloseKey( regKeyResult );
				}
			}

			return type;
		}
	}
}
