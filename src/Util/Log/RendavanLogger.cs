using System;
using Microsoft.Win32;
using Telrevex.Util.Log;

namespace Rendavan.Util.Log
{
	/// <summary>
	/// The product's logger: writes to the file of the LoggerFileName setting under the install
	/// folder's logs\, from the level of the LoggerLevel setting.
	/// </summary>
	public class RendavanLogger
	{
		private const string LOG_KEY= @"SOFTWARE\Evritra\System Update\Preferences\UCSettings\Log";
		private const string DEFAULT_FILE= "Rendavan.log";

		private static RendavanLogger instance= new RendavanLogger();
		private Logger logger;

		private RendavanLogger()
		{
		}

		public static RendavanLogger Instance
		{
			get{return instance;}
		}

		/// <summary>
		/// Reads the log settings straight from the registry, not through EnvironmentManager,
		/// which logs while it is being built.
		/// </summary>
		public Logger Logger
		{
			get
			{
				if(logger == null)
				{
					string fileName= null;
					string level= null;
					try
					{
						RegistryKey key= Registry.LocalMachine.OpenSubKey(LOG_KEY);
						if(key != null)
						{
							fileName= key.GetValue("FileName") as string;
							level= key.GetValue("Level") as string;
							key.Close();
						}
						string file= Rendavan.Environment.EnvironmentManager.InstallDirectory + @"logs\" + (fileName == null || fileName == "" ? DEFAULT_FILE : fileName);
						Logger configured= new Logger(file, level == null ? Level.INFO : (Level)Enum.Parse(typeof(Level), level, true));
						if(fileName == null)
							return configured;
						logger= configured;
					}
					catch(Exception)
					{
						return new Logger(null, Level.FATAL);
					}
				}
				return logger;
			}
		}

		public void Info(string msg)
		{
			Logger.Log(Level.INFO, msg);
		}

		public void Severe(string msg)
		{
			Logger.Log(Level.SEVERE, msg);
		}

		public void Severe(string msg, Exception e)
		{
			Logger.Log(Level.SEVERE, msg, e);
		}

		public void Warning(string msg)
		{
			Logger.Log(Level.WARNING, msg);
		}

		public void Warning(string msg, Exception e)
		{
			Logger.Log(Level.WARNING, msg, e);
		}

		public void Fine(string msg)
		{
			Logger.Log(Level.FINE, msg);
		}

		public void Finer(string msg)
		{
			Logger.Log(Level.DEBUG, msg);
		}

		public void Finest(string msg)
		{
			Logger.Log(Level.DEBUG_LOW, msg);
		}
	}
}
