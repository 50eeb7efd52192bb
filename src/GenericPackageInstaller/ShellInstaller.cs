using System;
using Rendavan.Beans;
using Rendavan.Engine;

namespace Rendavan.GenericPackageInstaller
{
/// <summary>
/// ShellInstaller class
/// </summary>
   public class ShellInstaller:CmdInstaller
   {
       /// <summary>
       /// ShellInstaller constructor
       /// ShellInstaller installs an update whose command is a file that runs by its association
       /// </summary>
       /// <param name="update">an update class</param>
       public ShellInstaller(Update update):base(update)
       {
       }

       /// <summary>
       /// Runs the install command by its association through the windows service.
       /// </summary>
       protected override int Execute(String directory, String command, String arguments)
       {
           return WindowsServiceInstaller.ExecuteShell(directory, command, arguments);
       }
   }
}
