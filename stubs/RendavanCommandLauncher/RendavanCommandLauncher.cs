// Stand-in for RendavanCommandLauncher.exe, the launcher of the product's Windows service
// "SUService": "RendavanCommandLauncher.exe /execute CMD /arguments ARGS /directory DIR /type TYPE".
// COMMAND and SHELL run CMD with ARGS in DIR and exit with its exit code; INF and
// INF_BY_COMPATIBLE_ID check that the INF file CMD lists the hardware id ARGS, and exit with 1 when
// it does (installed), 0 when it does not. Windows paths (backslashes) are read as this system's.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

class RendavanCommandLauncher
{
	static int Main(string[] args)
	{
		// Mono hands the command line on split and stripped of its quotes, so it is joined again.
		Match m= Regex.Match(string.Join(" ", args), @"^/execute (.*?) /arguments(.*?) /directory (.*?) ?/type (COMMAND|SHELL|INF|INF_BY_COMPATIBLE_ID)$");
		if(!m.Success)
		{
			Console.Error.WriteLine("usage: RendavanCommandLauncher /execute CMD /arguments ARGS /directory DIR /type COMMAND|SHELL|INF|INF_BY_COMPATIBLE_ID");
			return -1;
		}
		string command= m.Groups[1].Value.Replace('\\', '/');
		string arguments= m.Groups[2].Value.Trim();
		string directory= m.Groups[3].Value.Replace('\\', '/');
		if(File.Exists(Path.Combine(directory, command)))
			command= Path.Combine(directory, command);
		if(m.Groups[4].Value.StartsWith("INF"))
			return File.ReadAllText(command).IndexOf(arguments, StringComparison.OrdinalIgnoreCase) >= 0 ? 1 : 0;

		// Mono splits the arguments as a shell would, so their backslashes are kept by doubling them.
		ProcessStartInfo start= new ProcessStartInfo(command, arguments.Replace(@"\", @"\\"));
		start.WorkingDirectory= directory;
		start.UseShellExecute= m.Groups[4].Value == "SHELL";
		Process process= Process.Start(start);
		process.WaitForExit();
		return process.ExitCode;
	}
}
