using System;
using System.Runtime.InteropServices;
namespace Rendavan.Gur
{
	/// <summary>
	/// Summary description for Wow64.
	/// </summary>
	public class Wow64
	{
		/// <summary>
		/// Plain flag holding no logic of its own; callers set and read it.
		/// </summary>
		private static bool isOldDescriptorOnOS64 = false;
		/// <summary>
		/// Tracks the last known redirection state; it starts as enabled and changes only through
		/// DisableRedirection and EnableRedirection.
		/// </summary>
		private static bool isWow64RedirectionEnabled = true;

		private static Rendavan.Util.Log.RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;
		/// <summary>
		/// Token returned when redirection is disabled; it must be kept for the matching revert
		/// call.
		/// </summary>
		private static IntPtr redirectionToken = IntPtr.Zero;
		private static string cpuAddressWidth = null;

		private const string SYSTEM32       = "system32";
		private const string SYSWOW64       = "syswow64";
		private const string PROGRAMFILES   = "program files";
		private const string PROGRAMFILESX86= "program files (x86)";

		#region Method declarations:

		#region Method to disable Wow64 redirection:
		[DllImport( "Kernel32.dll", CharSet=CharSet.Auto )]
		public static extern bool Wow64DisableWow64FsRedirection( ref IntPtr ptr );
		#endregion

		#region Method to enable Wow64 redirection:
		[DllImport( "Kernel32.dll", CharSet=CharSet.Auto )]
		public static extern bool Wow64RevertWow64FsRedirection( IntPtr ptr );
		#endregion

		#region Method to get Wow64 system directory:
		[DllImport( "Kernel32.dll", CharSet=CharSet.Auto )]
		public static extern uint GetSystemWow64Directory(
			[MarshalAs(UnmanagedType.LPTStr)]System.Text.StringBuilder path,
			uint size );
		#endregion

		#endregion

		public Wow64()
		{
		}

		#region Properties

		public static bool IsOldDescriptorOnOS64
		{
			get
			{
				return isOldDescriptorOnOS64;
			}

			set
			{
				isOldDescriptorOnOS64 = value;
			}
		}

		/// <summary>
		/// The detected address width is cached after the first call, so detection runs once per
		/// process.
		/// </summary>
		public static bool Is64bitOS
		{
			get
			{
				if( cpuAddressWidth == null )
					cpuAddressWidth = Telrevex.Util.Wow6432.detect3264();
				
				return cpuAddressWidth == "64";
			}
		}

		public static bool IsWow64RedirectionEnabled
		{
			get
			{
				return isWow64RedirectionEnabled;
			}

			set
			{
				isWow64RedirectionEnabled = value;
			}
		}

		#endregion

		#region Public Methods:

		/// <summary>
		/// Disable redirection for some functions of OS(x64)
		/// To get access to files and binaries in System32 folder on OS(x64)
		/// </summary>
		public static void DisableRedirection()
		{
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "Try to disable Wow64Redirection now." );
			try
			{
				if( Is64bitOS )
				{
					// The API returns true on success, so the flag becomes false only when
					// redirection was really turned off.
					isWow64RedirectionEnabled = !Wow64DisableWow64FsRedirection( ref redirectionToken );
				}
			}
			catch( Exception ex )
			{
				logger.Logger.Log( Telrevex.Util.Log.Level.WARNING, "Disable Wow64Redirection failed!", ex );
			}
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "Wow64Redirection is enable? -> " + isWow64RedirectionEnabled );
		}

		/// <summary>
		/// Enable redirection for some functions of OS(x64)
		/// </summary>
		public static void EnableRedirection()
		{
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "Try to enable Wow64Redirection now." );
			try
			{
				if( Is64bitOS )
				{
					// On a successful revert the flag becomes true; a failed revert leaves it
					// false.
					isWow64RedirectionEnabled = Wow64RevertWow64FsRedirection( redirectionToken );
				}
			}
			catch( Exception ex )
			{
				logger.Logger.Log( Telrevex.Util.Log.Level.WARNING, "Disable Wow64Redirection failed!", ex );
			}
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "Wow64Redirection is enalbe? -> " + isWow64RedirectionEnabled );
		}

		/// <summary>
		/// Converts a path inside the System32 or Program Files folder
		/// to the matching SysWOW64 or Program Files (x86) path on OS(x64).
		/// </summary>
		/// <param name="path"> path to convert </param>
		/// <returns> expected path </returns>
		public static string ConvertPathOnOS64( string path )
		{
			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "Input path: " + path );

			path = path.ToLower();
			string expectedPath = "";
			string systemFolder = System.Environment.GetFolderPath( System.Environment.SpecialFolder.System ).ToLower();
			// A 32-bit process is given the x86 folder as ProgramFiles; ProgramW6432 names the
			// native one. The separator keeps "program files (x86)" from matching.
			string programFilesFolder = ( System.Environment.GetEnvironmentVariable( "ProgramW6432" ) ?? System.Environment.GetFolderPath( System.Environment.SpecialFolder.ProgramFiles ) ).ToLower() + "\\";

			// The System32 check runs first, so a path containing both folders is converted only
			// for System32. Replace changes every occurrence of the folder name in the path.
			if( path.IndexOf( systemFolder ) >= 0 )
				expectedPath = path.Replace( SYSTEM32, SYSWOW64 );
			else if( path.IndexOf( programFilesFolder ) >= 0 )
				expectedPath = path.Replace( PROGRAMFILES, PROGRAMFILESX86 );

			logger.Logger.Log( Telrevex.Util.Log.Level.DEBUG, "Output path: " + expectedPath );

			return expectedPath;
		}

		public static void Main()
		{
			System.Text.StringBuilder expectedPath = new System.Text.StringBuilder( 500 );

			uint num = GetSystemWow64Directory( expectedPath, ( uint )expectedPath.Capacity );
			Console.WriteLine( expectedPath );
			Console.ReadLine();
		}
		#endregion
	
	}
}
