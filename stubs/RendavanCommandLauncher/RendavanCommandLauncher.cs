// Stand-in for RendavanCommandLauncher.exe, the launcher of the product's Windows service
// "SUService": "RendavanCommandLauncher.exe /execute CMD /arguments ARGS /directory DIR /type TYPE".
// COMMAND runs CMD with ARGS in DIR and exits with its exit code; SHELL does the same through
// /bin/sh, the association of scripts here. INF and INF_BY_COMPATIBLE_ID stand for the driver
// install: they exit with 1 (installed) when the INF file CMD lists the hardware id ARGS and the
// machine has that device, 0 otherwise. The machine's devices are the hardware ids listed in
// devices.txt beside this program, one a line ('#' starts a comment). Windows paths (backslashes)
// are read as this system's.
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
		{
			string devices= Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt");
			bool present= File.Exists(devices) && Array.Exists(File.ReadAllLines(devices), line => string.Equals(line.Split('#')[0].Trim(), arguments, StringComparison.OrdinalIgnoreCase));
			return present && File.ReadAllText(command).IndexOf(arguments, StringComparison.OrdinalIgnoreCase) >= 0 ? 1 : 0;
		}

		// Mono splits the arguments as a shell would, so their backslashes are kept by doubling them.
		arguments= arguments.Replace(@"\", @"\\");
		ProcessStartInfo start= m.Groups[4].Value == "SHELL" ? new ProcessStartInfo("/bin/sh", "\"" + command + "\" " + arguments) : new ProcessStartInfo(command, arguments);
		start.WorkingDirectory= directory;
		start.UseShellExecute= false;
		Process process= Process.Start(start);
		process.WaitForExit();
		return process.ExitCode;
	}
}
