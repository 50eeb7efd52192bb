/*
 * Appends one line per message to a file: the timestamp, the level name, the text and any
 * exception. Messages below the minimum level are skipped.
 */
using System;
using System.IO;

namespace Telrevex.Util.Log
{
	/// <summary>
	/// Writes timestamped messages of a minimum level to a log file.
	/// </summary>
	public class Logger
	{
		private string file;
		private Level minimum;

		public Logger(string file, Level minimum)
		{
			this.file= file;
			this.minimum= minimum;
		}

		public void Log(Level level, string message)
		{
			Log(level, message, null);
		}

		public void Log(Level level, string message, Exception e)
		{
			// Levels compare by their declaration order, so with minimum INFO a DEBUG message is
			// dropped and a WARNING is written; a null file turns logging off.
			if(level < minimum || file == null)
				return;
			string line= DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + message;
			if(e != null)
				line += System.Environment.NewLine + e;
			lock(this)
			{
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.AppendAllText(file, line + System.Environment.NewLine);
				}
				catch(Exception)
				{
				}
			}
		}
	}
}
