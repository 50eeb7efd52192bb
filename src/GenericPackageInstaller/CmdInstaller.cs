using System;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Permissions;
using Microsoft.Win32;
using Rendavan.Gur;
using Rendavan.Util.Log;
using Telrevex.Util.Log;
using Rendavan.Beans;

using Rendavan.Engine;
using Rendavan.Environment;

namespace Rendavan.GenericPackageInstaller
{
/// <summary>
///  This File contains all the logic to package installation
/// </summary>
   
/// <summary>
/// CmdInstaller class
/// </summary>
   public class CmdInstaller:GenericPackageInstaller
   {
       private int output = int.MinValue;
       
       /// <summary>
       /// CmdInstaller constructor
       /// CmdInstaller is a console command installer class
       /// It can execute any console command such as msiexec.exe and
       /// service install commands
       /// </summary>
       /// <param name="update">an update class</param>
       public CmdInstaller(Update update):base(update)
       {
       }
       
       /// <summary>
       /// Installer the update given in the constructor
       /// </summary>
       /// <returns>true if installation was succesfull, false in other cases.</returns>
       public override bool InstallUpdate()
       {
           InstallCommands installationCommands = null;
           bool installationStatus = false;

           try
           {
              // Any exception after the commands are read leaves output at int.MinValue, which
              // is then compared with the expected code.
              installationCommands = update.GetInstallCommands;

              if (installationCommands.UserContext && !isAdministrator)
              {
                  logger.Severe("The installation will be set to failed: you can't install under the 'User Context' if the user belongs to a non-administrator group");
                  return false;
              }

              ExtractFiles(installationCommands.ExtractCommand);

              progress = 75;
              GetCmdArgs(PathExpander.getExpandedPath(installationCommands.InstallCommand),ref cmd, ref args);
              // The result set here is overwritten after the try, so a missing command still runs
              // and is judged by its return code.
              if (!FileExist(cmd))
                installationStatus = FILE_NOT_FOUND;

              logger.Logger.Log(Level.DEBUG, 
                                String.Format("Update {0} is being install using Windows Service", update.Title));
              output = Execute(update.LocalPath, cmd, args);
          }
          catch (Exception)
          {
             logger.Logger.Log(Level.WARNING, 
                               String.Format("An error ocurred trying to install {0} update", update.Title));
             if (installationCommands == null)
                return false;
          }
          finally
          {
             progress = 100;
          }

          // Success is an exact match with the package's expected return code.
          installationStatus = output == installationCommands.RC;

          logger.Logger.Log(Level.DEBUG, 
                            String.Format("Expected return code: {0}, Installation return code: {1}", 
                                                                                  installationCommands.RC, 
                                                                                  output));
          return installationStatus;
          
       }

       /// <summary>
       /// Runs the install command through the windows service.
       /// </summary>
       protected virtual int Execute(String directory, String command, String arguments)
       {
           return WindowsServiceInstaller.ExecuteCommand(directory, command, arguments);
       }
   }
}
