using System.Diagnostics;

namespace Telrevex.Util
{
	/// <summary>
	/// Process helpers.
	/// </summary>
	public class ProcessRunningUtil
	{
		/// <summary>
		/// True when a process of that name (without extension) runs on this machine.
		/// </summary>
		public static bool IsProcessRunning(string processName)
		{
			return Process.GetProcessesByName(processName).Length > 0;
		}
	}
}
