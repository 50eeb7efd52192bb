using System;
using Microsoft.Win32;

namespace Rendavan.Environment
{
	/// <summary>
	/// Summary description for UserSettings.
	/// </summary>
	public class UserSettings : Settings
	{
	}
}
