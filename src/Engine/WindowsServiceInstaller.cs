using System;
using System.ServiceProcess;
using System.Diagnostics;
using Rendavan.Util.Log;
using System.Runtime.CompilerServices;
using Rendavan.Environment;

namespace Rendavan.Engine
{
	/// <summary>
	/// Interacts with the installer Windows service to install updates.
	/// </summary>
	public class WindowsServiceInstaller
	{
        private const string commandLauncher = "RendavanCommandLauncher.exe";
		private static string rendavanDirectory = EnvironmentManager.InstallDirectory;			
		private static RendavanLogger logger = RendavanLogger.Instance;
        private const string ACTION_PARAM = " /execute ";
        private const string DIRECTORY_PARAM = " /directory ";
        private const string INSTALL_TYPE_PARAM = " /type ";
        private const string ARGS_PARAM = " /arguments ";

		private enum InstallationType
		{
			COMMAND, SHELL, INF, INF_BY_COMPATIBLE_ID
		}

		private WindowsServiceInstaller()
		{
		}

		/// <summary>
		/// Synchronized on a static method locks the type, so only one launcher runs at a time
		/// across all threads.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private static int CommonExecutor(string directory, string command, string arguments, InstallationType type)
		{
			// Int32.MinValue is the failure result for empty input or any exception. A real exit
			// code of that value cannot be told apart from it.
			int exitCode = System.Int32.MinValue;
			try
			{
				ServiceController sc = null;

				// Check the validity of the command
				if (directory == null || directory == "")
				{
					logger.Warning("The directory cannot be empty");
					return System.Int32.MinValue;
				}
                // Each double quote becomes three, e.g. a"b becomes a"""b.
                directory = directory.Replace("\"", "\"\"\"");

				if (command == null || command == "")
				{
					logger.Warning("The command or inf file cannot be empty");
					return System.Int32.MinValue;
				}
                command = command.Replace("\"", "\"\"\"");

                if (arguments != null)
                    arguments = arguments.Replace("\"", "\"\"\"");
                else
                    arguments = "";

				
				logger.Info("I recived this info:\nDirectory: " + directory + "\nCommand: " + command + "\nArguments: " + arguments + "\nInstall type: " + type.ToString());

				// The service is started if it is not already running. Start does not wait for it
				// to reach Running.
				sc = new ServiceController("SUService", ".");
				if (sc.Status.ToString() != "Running") sc.Start();				

				System.Diagnostics.Process p = new System.Diagnostics.Process();
				// Built as " /execute setup.exe /arguments -q /directory dir /type COMMAND", with
				// values inserted as given.
				p.StartInfo = new System.Diagnostics.ProcessStartInfo(
                    rendavanDirectory + commandLauncher, 
                    ACTION_PARAM + command + 
                    ARGS_PARAM + arguments +
                    DIRECTORY_PARAM + directory +
                    INSTALL_TYPE_PARAM + type.ToString());
				p.StartInfo.UseShellExecute = false;
				// Mono splits the arguments as a shell would: backslashes are kept by doubling them.
				if (Type.GetType("Mono.Runtime") != null)
					p.StartInfo.Arguments = p.StartInfo.Arguments.Replace("\\", "\\\\");

				logger.Info("File name path: " + p.StartInfo.FileName);
				logger.Info("Arguments: " + p.StartInfo.Arguments);
				// Start the process
				p.Start();

				// The exit code can be read only after the process has exited.
				while (!p.HasExited)
					p.WaitForExit();

				// Get the exit code
				exitCode = p.ExitCode;

				p.Close();
				sc.Close();
			}
			catch (Exception e)
			{
				logger.Severe("Error executing command: " + command, e);
				return System.Int32.MinValue;
			}

			return exitCode;
		}

		/// <summary>
		/// Run an executable file and wait for it to complete
		/// </summary>
		/// <param name="command"></param>
		public static int ExecuteCommand(string directory, string command, string arguments)
		{
			return CommonExecutor(directory, command, arguments, InstallationType.COMMAND);
		}

		/// <summary>
		/// Executes a file with association
		/// </summary>
		/// <param name="command"></param>
		public static int ExecuteShell(string directory, string command, string arguments)
		{
			int exitCode = System.Int32.MinValue;
			try
			{
				// CommonExecutor handles its own exceptions and returns Int32.MinValue for them.
				exitCode = CommonExecutor(directory, command, arguments, InstallationType.SHELL);
			}
			catch (Exception e)
			{
				logger.Warning("Error extracting the executable file name", e);
			}
			return exitCode;
		}

		/// <summary>
		/// Runs an inf file
		/// </summary>
		/// <param name="infFile"></param>
		public static int ExecuteInf(string directory, string infFile, string hardwareId)
		{
			// The hardware id travels in the /arguments slot.
			return CommonExecutor(directory, infFile, hardwareId, InstallationType.INF);
		}

		/// <summary>
		/// Runs an inf file using the hardware compatible id to "recommend" the compatible driver
		/// </summary>
		/// <param name="infFile"></param>
		/// <param name="hardwareId"></param>
		public static int ExecuteInfByCompatibleID(string directory, string infFile, string hardwareId)
		{
			return CommonExecutor(directory, infFile, hardwareId, InstallationType.INF_BY_COMPATIBLE_ID);
		}

        public static void Main()
        {
            int x = 1000;
            x = WindowsServiceInstaller.ExecuteShell(".", "\\calc.exe", "");
        }

	}
}
