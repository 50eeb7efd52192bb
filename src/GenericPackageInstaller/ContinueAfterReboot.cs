/*
 * Makes the program resume pending installs after a restart. It adds a Windows Run entry, using
 * RegistryTools.exe run through the Windows service, that launches "Rendavan.exe CONTINUEINSTALL"
 * from the install directory. StartAfterReboot first removes that entry, then installs the updates
 * marked INSTALL_AFTER_REBOOT through the SDK and shuts the application down. If any of those
 * steps throws, the entry is written again so the next start tries once more.
 */
using System;
using Rendavan.Gur;
using Rendavan.Engine;
using Rendavan.Beans;
using Rendavan.Sdk;
using Rendavan.Util.Log;

using Rendavan.Environment;

namespace Rendavan.GenericPackageInstaller
{
    /// <summary>
    /// Summary description for ContinueAfterReboot.
    /// </summary>
    public class ContinueAfterReboot
    {

        /// <summary>
        /// Filled by StartAfterReboot with the updates whose status is INSTALL_AFTER_REBOOT.
        /// </summary>
        Update [] updatesList = null;
        RendavanLogger rendavanLogger=null;
        /// <summary>
        /// The Run key, so the entry stays until CleanRegistry removes it.
        /// </summary>
        static readonly string RUN = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run\";
        static readonly String CONTINUE_AFTER_REBOOT = "ContinueAfterReboot";
        /// <summary>
        /// Appended directly to the install directory, with no separator added between them.
        /// </summary>
        static readonly String RENDAVAN = "Rendavan.exe CONTINUEINSTALL";

        public ContinueAfterReboot()
        {
            rendavanLogger = RendavanLogger.Instance;
            
        }
        
        /// <summary>
        /// Sets the working directory to the install directory before launching RegistryTools.exe
        /// from there. The tool's return code is kept in res but not checked.
        /// </summary>
        internal void WriteInRegistry()
        {
            
            
           System.Environment.CurrentDirectory = EnvironmentManager.InstallDirectory;
           
           rendavanLogger.Info("Writing in the registry the key necessary for start ConinueAfterReboot module");

           String dir = EnvironmentManager.InstallDirectory;
           String cmdName = "RegistryTools.exe";
           int res = WindowsServiceInstaller.ExecuteCommand(dir,
                                                
                                                cmdName, 
                                                "/add /path " + RUN 
                                                + " /key " + CONTINUE_AFTER_REBOOT 
                                                + " /value " + EnvironmentManager.InstallDirectory + RENDAVAN
                                                + " /type sz");
        }
        
        
        /// <summary>
        /// Passes the same path, key and value as WriteInRegistry, with /delete in place of /add.
        /// </summary>
        private void CleanRegistry()
        {
           
           System.Environment.CurrentDirectory = EnvironmentManager.InstallDirectory;
           
           rendavanLogger.Info("Cleaning the registry");

           String dir = EnvironmentManager.InstallDirectory;
           String cmdName = "RegistryTools.exe";
           int res = WindowsServiceInstaller.ExecuteCommand(dir, 
                                                
                                                cmdName, 
                                                "/delete /path " + RUN 
                                                + " /key " + CONTINUE_AFTER_REBOOT 
                                                + " /value " + EnvironmentManager.InstallDirectory + RENDAVAN
                                                + " /type sz");
        }

        public void StartAfterReboot(String [] arguments)
        {
            rendavanLogger.Info("Starting StartAfterReboot");
            try
            {
                
                // The entry is removed before installing so a successful run does not start again
                // at the next boot. The catch below restores it on failure.
                this.CleanRegistry();
                SuSdk rendavanSDK = SuSdk.Instance;
                updatesList = rendavanSDK.GetUpdatesByStatus(UpdateStatus.INSTALL_AFTER_REBOOT);
                rendavanSDK.InstallDeferredUpdates(updatesList);
                rendavanSDK.ShutDownApplication();
            }
            catch (Exception e)
            {
                // Rewrites the Run entry so the deferred installs are retried at the next start.
                this.WriteInRegistry();
                rendavanLogger.Severe("An error ocurred while ContinueInstallingAfterReboot was executed" + e.Message);
            }
            rendavanLogger.Info("StartAfterReboot is finished");
        }
        
        /// <summary>
        /// Exercises the registry calls by adding and removing the entry twice in a row.
        /// </summary>
        static void Main()
        {
            ContinueAfterReboot continueAux = new ContinueAfterReboot();
            continueAux.WriteInRegistry();
            continueAux.CleanRegistry();
            continueAux.WriteInRegistry();
            continueAux.CleanRegistry();
        }
    }
}
