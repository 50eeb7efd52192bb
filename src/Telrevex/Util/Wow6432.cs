namespace Telrevex.Util
{
	/// <summary>
	/// Tells the address width of the operating system.
	/// </summary>
	public class Wow6432
	{
		/// <returns> "64" on a 64-bit operating system, "32" otherwise </returns>
		public static string detect3264()
		{
			return System.Environment.Is64BitOperatingSystem ? "64" : "32";
		}
	}
}
