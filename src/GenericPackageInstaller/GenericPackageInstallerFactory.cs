/*
 * Picks the installer class for an update from the install type in its package. Command-line,
 * shell and INF types each get their own class. Any other type raises a plain Exception that names
 * the type.
 */
using System;
using Telrevex.XmlPackageProcessor;
using Rendavan.Beans;

namespace Rendavan.GenericPackageInstaller
{
/// <summary>
///  This File contains all the logic to package installation
/// </summary>
   
/// <summary>
/// GenericPackageInstallerFactory class
/// </summary>
   public class GenericPackageInstallerFactory
   {
      public static GenericPackageInstaller GetInstaller(Update update)
      {
         switch(update.Package.Install.Type)
         {
            case InstallType.CMD_LINE:
              return new CmdInstaller(update);
            case InstallType.SHELL:
              return new ShellInstaller(update);
            case InstallType.INF_CMD:
              return new InfInstaller(update);
            default:
              throw new Exception(String.Format("Intallation {0} type is not supported", update.Package.Install.Type));
         }
      }
   }
}
