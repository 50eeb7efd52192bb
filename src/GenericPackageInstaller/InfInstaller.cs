using System;
using System.IO;
using System.Security.Principal;
using System.Runtime.InteropServices;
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
/// InfInstaller class.
/// </summary>
   public class InfInstaller:GenericPackageInstaller
   {
       /// <summary>
       /// Prefixed to the INF file name and expanded by PathExpander.getExpandedPath to form the
       /// first path tried for the INF file.
       /// </summary>
       const string PACKAGEPATH = "%PACKAGEPATH%";
       [MarshalAs(UnmanagedType.LPStr)]
       private string infFilePath;
       
       /// <summary>
       /// InfInstaller constructor
       /// InfInstaller is is class that take care of inf files
       /// It installs the local update through the windows service installer
       /// </summary>
       /// <param name="update">An update to be install</param>
       public InfInstaller(Update update):base(update)
       {
       }

       /// <summary>
       /// installs an update on a package type INF
       /// </summary>
       /// <returns> true if installation was succesfull, false in other cases.</returns>
       public override bool InstallUpdate()
       {
          // The parser returns hardware IDs as one comma-separated string. For example, "A,B"
          // becomes the two IDs "A" and "B", tried in that order.
          char[] seps = {','};
          bool installationStatus = false;
          InstallCommands installationCommands = null;
          String[] hardwareIDs =null;
          
          try
          {
              installationCommands = update.GetInstallCommands;

              // A user-context install needs administrator rights. Returning here still runs the
              // finally block, so progress reads 100.
              if (installationCommands.UserContext && !isAdministrator)
              {
                  logger.Severe("The installation will be set to failed: you can't install under the 'User Context' if the user belongs to a non-administrator group");
                  return false;
              }

              // ExtractFiles throws when the extractor is missing or fails. The catch below turns
              // that into a false result.
              ExtractFiles(installationCommands.ExtractCommand);

              progress = 75;
              // Prefers the INF file found under the expanded package path and stores that full
              // path back into InfFile, so the existence check, the parser and the service calls
              // all use it. Otherwise InfFile is used as given.
              if (FileExist(PathExpander.getExpandedPath(PACKAGEPATH + "\\"+ installationCommands.InfFile)))
              {
                  infFilePath = PathExpander.getExpandedPath(PACKAGEPATH + "\\"+ installationCommands.InfFile);
                  installationCommands.InfFile = PathExpander.getExpandedPath(PACKAGEPATH + "\\"+ installationCommands.InfFile);
              }
              else
                  infFilePath = installationCommands.InfFile;

              // FILE_NOT_FOUND is false, so a missing INF file makes the install fail.
              if (!FileExist(installationCommands.InfFile))
              {
                 logger.Logger.Log(Level.DEBUG, 
                                   String.Format("File {0} do not exist", 
                                                 installationCommands.InfFile));
                 installationStatus = FILE_NOT_FOUND;
              }
              else
              {
                  // The parser reads the INF file and returns the hardware IDs for the package's
                  // manufacturer and device descriptors.
                  INFParser infParser = new INFParser(installationCommands.InfFile, 
                                                      installationCommands.Manufacturer, 
                                                      installationCommands.DeviceDescriptors);
                  hardwareIDs = infParser.HardwareID.Split(seps);
                  foreach(string hardwareID in hardwareIDs)
                  {
                     logger.Info(String.Format("Installing {0} update with hardware id: {1}", 
                                 update.Title, hardwareID));

                     logger.Logger.Log(Level.INFO, 
                                       "Values to use for the INF installation (the windows service is required)-> INF path: " + installationCommands.InfFile + ", HardwareID: "+hardwareID);
                     int result =  WindowsServiceInstaller.ExecuteInf(EnvironmentManager.InstallDirectory,installationCommands.InfFile, hardwareID);

                     // A nonzero result from the service call counts as success. The first ID that
                     // succeeds ends the loop, and later IDs are not tried.
                     if (result != 0)
                     {
                        installationStatus = true;
                        logger.Logger.Log(Level.DEBUG, 
                                          String.Format("{0}update with hardware ID {1} was installed succesfully under windows service", 
                                                        update.Title, hardwareID));
                        break;
                     }
                     else
                        logger.Logger.Log(Level.WARNING, 
                                          String.Format("{0} update installation failed with hardware id {1}", 
                                                        update.Title, hardwareID));
                           
                  }
                  // The second pass runs only if no hardware ID succeeded. It offers the same ID
                  // list to the service as compatible IDs, with the same nonzero-means-success
                  // rule.
                  if (!installationStatus)
                  {
                    foreach(string hardwareID in hardwareIDs)
                    {
                        logger.Info(String.Format("Installing {0} update with compatible id: {1}", 
                                                   update.Title, hardwareID));
                        int result =  WindowsServiceInstaller.ExecuteInfByCompatibleID(EnvironmentManager.InstallDirectory,installationCommands.InfFile, hardwareID);
                        
                        if (result != 0)
                        {
                            installationStatus = true;
                            logger.Logger.Log(Level.DEBUG, 
                                              String.Format("{0}update with compatible hardware ID {1} was installed succesfully under windows service", 
                                                            update.Title, hardwareID));
                            break;
                        }
                        else
                            logger.Logger.Log(Level.WARNING, 
                                              String.Format("{0} update installation failed with hardware id {1}", 
                                                            update.Title, hardwareID));
                    }
                  }
                        
              }
          }
          catch (Exception)
          {
             // Any exception is logged and not rethrown. The method then returns the status
             // reached so far, which is false unless an ID had already succeeded.
             logger.Logger.Log(Level.WARNING, 
                               String.Format("An error ocurred trying to install {0} update", 
                                             update.Title));
          }
          finally
          {
             progress = 100;
          }
          
          // Returns true only when the service accepted one of the IDs in either pass.
          return installationStatus;
          
       }
   }
}
