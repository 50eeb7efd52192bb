/*
 * Runs ia.exe from the egather folder of the install directory with either a complete or a minimal
 * argument set, and returns an EgatherParser over the XML file it writes. The program is started
 * through RendavanCommandLauncher.exe, whose exit code is checked and turned into a typed
 * exception before any parser is built.
 */
using System;
using System.Diagnostics;
using System.IO;
using Rendavan.Util.Log;
using Rendavan.Egather.Exceptions;
using Rendavan.Environment;

namespace Rendavan.Egather
{
	public class EgatherExecutor
	{
		private static string installDirectory= Rendavan.Environment.EnvironmentManager.InstallDirectory;
		private static string egatherPath= installDirectory + "egather\\";

		private const string EGATHERFILE= "ia.exe";
		private const string EGATHERFILECOMPLETE= "sysreco";
		private const string EGATHERFILEMIN= "sysrecomin";
		private const string commandLauncher= "RendavanCommandLauncher.exe";

		/// <summary>
		/// Each argument string names the output file without an extension. ExecuteEgatherComplete
		/// and ExecuteEgatherMinimal add .XML to the same base when building the parser, so the
		/// names must stay in step.
		/// </summary>
		private static string egatherCompleteArgs= "-filename\"" + egatherPath + EGATHERFILECOMPLETE + "\" -silent -local -p device_manager enable_hardwareid";
		private static string egatherMinimalArgs= "-filename\"" + egatherPath + EGATHERFILEMIN + "\" -silent -probes REGIONAL_SETTINGS GATHERER_INFORMATION SYSTEM_SUMMARY -local";

		private Rendavan.Util.Log.RendavanLogger rendavanLogger= Rendavan.Util.Log.RendavanLogger.Instance;
		

		private const string ACTION_PARAM= " /execute ";
		private const string DIRECTORY_PARAM= " /directory ";
		private const string INSTALL_TYPE_PARAM= " /type COMMAND";
		private const string ARGS_PARAM= " /arguments ";
		/// <summary>
		/// Executes the command as a command line windows service.
		/// the reason we need it as a windows service is that we need to catch the exit code coming from egather.
		/// </summary>
		private int RunAsWindowsService(String directory, String command, String arguments)
		{
			int exitCode = 9;
			try
			{

				// Each double quote in the three values becomes three double quotes before they
				// are joined into the launcher's command line.
				directory= directory.Replace("\"", "\"\"\"");
				command= command.Replace("\"", "\"\"\"");
				arguments= arguments.Replace("\"", "\"\"\"");

				Process myProcess = new Process();
				// The launcher receives the /execute, /arguments, /directory and /type COMMAND
				// switches; each constant carries its own surrounding spaces, so plain
				// concatenation separates them.
				string[] cmdLine= {ACTION_PARAM, command, ARGS_PARAM, arguments, DIRECTORY_PARAM, directory, INSTALL_TYPE_PARAM};
				ProcessStartInfo myProcessStartInfo= new ProcessStartInfo(installDirectory + commandLauncher, String.Concat(cmdLine));
				myProcessStartInfo.WindowStyle= ProcessWindowStyle.Hidden;
				myProcess.StartInfo= myProcessStartInfo; 
				rendavanLogger.Info("FileName Path: " + myProcess.StartInfo.FileName);
				myProcess.Start();

				while (!myProcess.HasExited)
					myProcess.WaitForExit();

				exitCode= myProcess.ExitCode;
				myProcess.Close();
			}
			catch (System.Exception e)
			{
				this.rendavanLogger.Severe("Error executing command.", e);
				// -1 marks a failure to start or wait on the launcher; ExecuteEgather turns it
				// into EgatherRuntimeException.
				return -1;
			}
			return exitCode;
		}

		/// <summary>
		/// Executes the command as a regular process.
		/// </summary>
		private int RunCmd(String cmd, String sArgs)
		{
			int exitCode = 9;
			try
			{
				Process process = new Process();
				ProcessStartInfo myProcessStartInfo;
				if((sArgs == null) || (sArgs == ""))
					myProcessStartInfo= new ProcessStartInfo(cmd);
				else
					myProcessStartInfo= new ProcessStartInfo(cmd, sArgs);
				 
				myProcessStartInfo.WindowStyle= ProcessWindowStyle.Normal;
				process.StartInfo= myProcessStartInfo; 
				rendavanLogger.Info("\nFileName Path: {0}\n" + process.StartInfo.FileName);
				process.Start();

				while (!process.HasExited)
					process.WaitForExit();

				exitCode= process.ExitCode;
				process.Close();
			}
			catch (System.Exception e)
			{
				rendavanLogger.Warning("eGatherer recognition proccess was interrupted");
				rendavanLogger.Warning("Exception: {0}", e);
				return exitCode;
			}
			return exitCode;

		}


		private EgatherParser ExecuteEgather(String fileOutput, string args)
		{
			// Exit code 0 is the only success. A code of 1 raises EgatherIOException, -1 raises
			// EgatherRuntimeException and any other non-zero value raises EgatherGeneralException,
			// so a parser is created only after success.
			int iReturnedValue= RunAsWindowsService(egatherPath, EGATHERFILE, args);
			rendavanLogger.Info("RC eGatherer: " + iReturnedValue);

			if (iReturnedValue != 0)
			{
				if (iReturnedValue == 1)
				{
					rendavanLogger.Severe("Failed to open or write the output file -> " + args);
					throw new EgatherIOException("Failed to open or write the output file");
				}
				else if (iReturnedValue == -1)
				{
					rendavanLogger.Severe("Failed to execute TVIA program.");
					throw new EgatherRuntimeException("Failed to execute TVIA program");
				}
				else
				{
					rendavanLogger.Severe("Internal error " + iReturnedValue + ", program abort.");
					throw new EgatherGeneralException("internal error " + iReturnedValue + ", program abort()");
				}
			}
			return new EgatherParser(fileOutput);
		}

		public EgatherParser ExecuteEgatherComplete()
		{
			return ExecuteEgather(egatherPath + EGATHERFILECOMPLETE + ".XML", egatherCompleteArgs);
		}

		public EgatherParser ExecuteEgatherMinimal()
		{
			return ExecuteEgather(egatherPath + EGATHERFILEMIN + ".XML", egatherMinimalArgs);
		}
	}
}
