using Rendavan.Gur;
using System.Windows.Forms;

namespace Rendavan.Gur
{
	public enum RegType
	{
		/// <summary>
		/// The numeric values match the Windows registry value kinds, for example 4 for a DWORD, so
		/// they must not be renumbered.
		/// </summary>
		STRING = 1, //REG_SZ
		BYTEARRAY = 3, //REG_BINARY
		INT32 = 4, //REG_DWORD
		STRINGARRAY = 7, //REG_MULTI_SZ
		/// <summary>
		/// UNKNOWN sits at 1000, clear of the values above, so it marks any unrecognised kind.
		/// </summary>
		UNKNOWN = 1000 //unknown
	};

}
