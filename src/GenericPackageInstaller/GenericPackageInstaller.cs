using System;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Permissions;
using Microsoft.Win32;
using Rendavan.Util.Log;
using Telrevex.Util.Log;
using Rendavan.Beans;
using Rendavan.Gur;
using Telrevex.XmlPackageProcessor;

using Rendavan.Engine;
using Rendavan.Environment;

namespace Rendavan.GenericPackageInstaller
{
/// <summary>
///  This File contains all the logic to package installation
/// </summary>

    public class InstallationException : ApplicationException
    {

        /// <summary>
        /// Parameterless form with the default message.
        /// </summary>
        public InstallationException(): base()
        {
        }


        public InstallationException(string exception): base(exception)
        {

        }

        
    }
    /// <summary>
    /// Generic Package Installer class is an abstract class that defines
    /// the brief outline of a real installer. This class should be overriden when
    /// creating a new update installer class.
    /// </summary>
    public abstract class GenericPackageInstaller : IUpdateInstaller
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards.
        /// </summary>
        protected Update update = null;
        protected RendavanLogger logger = RendavanLogger.Instance;

        /// <summary>
        /// Always false, so assigning it marks a missing file as a failed install.
        /// </summary>
        protected bool FILE_NOT_FOUND = false;
        protected String cmd = "";
        protected String args = "";
        protected bool isAdministrator = false;
        protected int progress = 0;

        /// <summary>
        /// Installs the update given in the constructor
        /// </summary>
        /// <returns>true if installation was succesfull, false in other cases.</returns>
        public abstract bool InstallUpdate();

        /// <summary>
        /// Installer constructor assing a new update to the installer
        /// and validates if the user is administratos
        /// </summary>
        /// <param name="update">update</param>
        public GenericPackageInstaller(Update update)
        {
            // Progress moves 25, 50, 75, 100 through constructor, extraction, install and
            // completion.
            progress = 25;
            if (update == null)
                throw new NullReferenceException("Null parameter passed to Generic Package Installer Constructor");
            this.update = update;
            logger.Logger.Log(Level.DEBUG, 
                              String.Format("Update Local Directory: {0}", update.LocalPath));
            // Checked once here; the installers refuse user-context installs when this is false.
            isAdministrator = IsAdministrator();
        }

        /// <summary>
        /// It check if the given file exist
        /// </summary>
        /// <param name="fileName">file to be checked</param>
        public static bool FileExist(String fileName)
        {
            return File.Exists(fileName);
        }

        /// <summary>
        /// Execute the package extract command
        /// </summary>
        /// <param name="extractCommand">extract command.</param>
        protected void ExtractFiles(String extractCommand)
        {
           progress = 50;
           // A missing extract command is not an error; the step is skipped.
           if ((extractCommand == null)||(extractCommand.Length == 0))
              logger.Logger.Log(Level.DEBUG, 
                                String.Format("Extract command {0} do not exist", extractCommand));
           else
           {
              String args = "";
              String cmd  = "";
              try
              {
                 GetCmdArgs(extractCommand, ref cmd, ref args);
                 // A missing extractor, or one that exits with an error, stops the install: the
                 // catch below passes the failure on to the installer.
                 if (!FileExist(cmd))
                 {
                    logger.Logger.Log(Level.WARNING,  
                                      String.Format("File {0} not found", cmd));
                    throw new FileNotFoundException("File not found");
                 }

                 if (WindowsServiceInstaller.ExecuteCommand(update.LocalPath, cmd, args) != 0)
                    throw new ExtractCommandExecutionExeption(String.Format("{0} failed", extractCommand));
                 logger.Logger.Log(Level.DEBUG, 
                                   String.Format("{0} Extract command was executed sucessfully in {1} update", 
                                                 extractCommand, 
                                                 update.Title));
              }
              catch (Exception e)
              {
                 logger.Logger.Log(Level.ERROR, 
                                   String.Format("An error ocurred extracting {0} command", 
                                                 extractCommand));
                 throw new ExtractCommandExecutionExeption(extractCommand, e);
              }
           }
        }

        /// <summary>
        /// It analyzes and returns the command and the parameters of the given command line.
        /// </summary>
        /// <param name="cmdLine">Command and parameters.</param>
        /// <param name="cmd">Command.</param>
        /// <param name="args">Parameters.</param>
        public static void GetCmdArgs(String cmdLine, ref String cmd, ref String args)
        {
            // Splits on single spaces and rebuilds the command word by word until the prefix names
            // an existing file, so a path with spaces such as "C:\Program Files\x.exe /s" resolves
            // to the whole path.
            char[] seps = {' '};
            String[] items = cmdLine.Split(seps);
            String itemCmd = "";
            foreach(String item in items)
            {
                itemCmd += item;
                String fileWithExe = String.Format("{0}.exe",itemCmd);
                String fileWithCom = String.Format("{0}.com",itemCmd);

                // The bare name, the name with .exe or .com, or the same in any environment
                // variable directory counts as found.
                if ((File.Exists(itemCmd))||
                    (File.Exists(fileWithExe)) ||
                    (File.Exists(fileWithCom)) ||
                    ExistsInEnvironment(itemCmd))
                {
                    break;
                }
                else
                    itemCmd += " ";
            }

            // If nothing matched, cmd is the whole line plus a trailing space, and args becomes
            // null.
            cmd = itemCmd;
            if (itemCmd.Length >= cmdLine.Length)
              args = null;
            else
              args = cmdLine.Substring(itemCmd.Length);
        }
        
        /// <summary>
        /// It validates if the current user has administrator permissions
        /// </summary>
        /// <returns>trun if the user is a local administrator, false in othe cases.</returns>
        protected bool IsAdministrator()
        {
            bool isAdmin = false;
            try
            {
                // Without this policy Thread.CurrentPrincipal is not a WindowsPrincipal and the
                // cast below throws.
                AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;

                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);

            }
            catch (Exception)
            {
                logger.Logger.Log(Level.WARNING, "Error ocurred in IsAdminstrator method, isAdmin is set to false");
            }

            return isAdmin;
        }
        
        /// <summary>
        /// Gets the Intaller's progress (0-100).
        /// </summary>
        public int Progress
        {
            get
            {
                return progress;
            }
        }
        /// <summary>
        /// Read once when the class loads, so later environment changes are not seen.
        /// </summary>
        private static System.Collections.ICollection environmentValues = 
            System.Environment.GetEnvironmentVariables().Values;

        private static bool ExistsInEnvironment(string command)
        {
            bool exist = false;

            // Every environment variable value is searched, not only PATH, split on semicolons.
            foreach(String path in environmentValues)
            {
                String expandedPath = System.Environment.ExpandEnvironmentVariables(path);
                String[] dirs = expandedPath.Split(new char[]{';'});
                foreach(String dir in dirs)
                {
                    String fullFileName = dir+"\\"+command;
                    try
                    {
                        Console.WriteLine("Searching for: "+fullFileName);
                        if (File.Exists(fullFileName)||
                            File.Exists(fullFileName+".exe")||
                            File.Exists(fullFileName+".com"))
                        {
                            Console.WriteLine("Command found at: "+fullFileName);
                            exist = true;
                            return exist;
                        }
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine("An error ocurred while accesing "+fullFileName+". Error->"+ex.Message);
                    }
                }
            }

            return exist;
        }

        static void Main()
        {
            String cmd = "RunDll32";
            Console.WriteLine("Exists "+cmd+"? -> "+ExistsInEnvironment(cmd));
        }

    
    }
}
