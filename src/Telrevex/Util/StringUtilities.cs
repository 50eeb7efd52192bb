namespace Telrevex.Util
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public class StringUtilities
	{
		/// <summary>
		/// True when both strings are equal, or both null.
		/// </summary>
		public static bool Compare(string a, string b, bool ignoreCase)
		{
			return string.Compare(a, b, ignoreCase) == 0;
		}
	}
}
