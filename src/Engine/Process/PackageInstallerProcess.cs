using System;
using System.Collections;
using Rendavan.Beans;
using Rendavan.Egather;
using Rendavan.GenericPackageInstaller;
using Rendavan.Sdk.Event;
using Telrevex.XmlPackageProcessor;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Marks the session's deferred updates DEFERRED, and installs the requested ones in their
	/// order, each from its package folder: INSTALL_SUCCESSFUL, INSTALL_FAILED, or, when it needs
	/// a reboot, left INSTALL_PENDING for its DetectInstall to settle at the next start. After one
	/// that reboots at once the rest wait for the reboot (INSTALL_AFTER_REBOOT), where the Run
	/// entry continues them.
	/// </summary>
	public class PackageInstallerProcess : AbstractProcess
	{
		public PackageInstallerProcess() : base(new InstallProcessEvent(), "PackageInstallerProcess", "InstallGroup")
		{
		}

		private InstallProcessEvent Install
		{
			get { return (InstallProcessEvent)processEvent; }
		}

		private static Update[] ToArray(IList updates)
		{
			return updates == null ? new Update[0] : (Update[])new ArrayList(updates).ToArray(typeof(Update));
		}

		public override void Start()
		{
			DataBase db= DataBase.Instance;
			Update[] toInstall= ToArray(session.UpdateRequest), toDefer= ToArray(session.DeferredUpdates);
			db.ReloadUpdates(toInstall);
			db.ReloadUpdates(toDefer);
			foreach(Update update in toDefer)
			{
				update.DeferredDate= DateTime.Now.Ticks;
				db.ChangeStatus(update, UpdateStatus.DEFERRED);
				session.UpdateResponse.Add(update);
			}

			Install.TotalUpdatesToInstall= toInstall.Length;
			for(int i= 0; i < toInstall.Length && !cancel; i++)
			{
				Update update= toInstall[i];
				Install.CurrentDescriptionInstalling= update.Title;
				Install.CurrentUpdateInstalled= i + 1;
				db.ChangeStatus(update, UpdateStatus.INSTALL_PENDING);
				session.UpdateResponse.Add(update);
				if(!Installed(update))
					db.ChangeStatus(update, UpdateStatus.INSTALL_FAILED);
				else
				{
					update.InstallDate= DateTime.Now.Ticks;
					db.ChangeInstallDate(update);
					RebootType reboot= update.Package.Reboot == null ? RebootType.NoReboot : update.Package.Reboot.Type;
					if(reboot == RebootType.NoReboot || reboot == RebootType.Reserved)
						db.ChangeStatus(update, UpdateStatus.INSTALL_SUCCESSFUL);
					else if(reboot == RebootType.RebootImmediately || reboot == RebootType.CannotQuiesce)
					{
						for(int j= i + 1; j < toInstall.Length; j++)
						{
							db.ChangeStatus(toInstall[j], UpdateStatus.INSTALL_AFTER_REBOOT);
							session.UpdateResponse.Add(toInstall[j]);
						}
						string directory= System.Environment.CurrentDirectory;
						new ContinueAfterReboot().WriteInRegistry();
						System.Environment.CurrentDirectory= directory;
						break;
					}
				}
				Install.Progress= (i + 1) * 100 / toInstall.Length;
			}
			Install.Progress= 100;
		}

		/// <summary>
		/// Installs the update from its package folder with the installer of its type.
		/// </summary>
		private static bool Installed(Update update)
		{
			string directory= System.Environment.CurrentDirectory;
			try
			{
				System.Environment.CurrentDirectory= update.LocalPath;
				return GenericPackageInstallerFactory.GetInstaller(update).InstallUpdate();
			}
			catch(Exception e)
			{
				logger.Warning("The update " + update.Id + " could not be installed", e);
				return false;
			}
			finally
			{
				System.Environment.CurrentDirectory= directory;
			}
		}

		public override void PostProcess()
		{
			EgatherManager.InvalidateEgather();
		}
	}
}
