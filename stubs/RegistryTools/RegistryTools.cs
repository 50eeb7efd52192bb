// Stand-in for RegistryTools.exe, the product's registry tool: "RegistryTools.exe /add|/delete
// /path KEY /key NAME /value VALUE /type sz" writes the string value NAME=VALUE under KEY
// (HKEY_LOCAL_MACHINE\... or HKEY_CURRENT_USER\...), or deletes NAME. Exits with 0, or 1 on error.
using System;
using System.Text.RegularExpressions;
using Microsoft.Win32;

class RegistryTools
{
	static int Main(string[] args)
	{
		// Mono hands the command line on split, so it is joined again.
		Match m= Regex.Match(string.Join(" ", args), @"^/(add|delete) /path (\w+)\\(.*?)\\? /key (.*?) /value (.*?) /type sz$", RegexOptions.IgnoreCase);
		if(!m.Success)
		{
			Console.Error.WriteLine("usage: RegistryTools /add|/delete /path KEY /key NAME /value VALUE /type sz");
			return 1;
		}
		RegistryKey root= m.Groups[2].Value.ToUpper() == "HKEY_CURRENT_USER" ? Registry.CurrentUser : Registry.LocalMachine;
		using(RegistryKey key= root.CreateSubKey(m.Groups[3].Value))
		{
			if(m.Groups[1].Value.ToLower() == "add")
				key.SetValue(m.Groups[4].Value, m.Groups[5].Value);
			else
				key.DeleteValue(m.Groups[4].Value, false);
		}
		return 0;
	}
}
