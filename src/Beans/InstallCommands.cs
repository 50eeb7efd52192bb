/*
 * Carries the install instructions resolved for one package: the install type, an optional extract
 * command, the local folder and an expected return code. It also holds either INF settings (file,
 * manufacturer, device descriptors) or a command line with its user-context flag.
 * Update.GetInstallCommands fills only the group that matches the type, so fields of the other
 * group keep their defaults.
 */
namespace Rendavan.Beans {
	using System;


	using Telrevex.XmlPackageProcessor;
	using Telrevex.FileDownloader;
	using Rendavan.Environment;
	using Rendavan.Gur;


	public class InstallCommands {
		/// <summary>
		/// Defaults to command-line install until Type is assigned.
		/// </summary>
		private InstallType type = InstallType.CMD_LINE;
		private string extractCommand = null;
		/// <summary>
		/// -1 until a return code is copied in from the package's install element.
		/// </summary>
		private int rc = -1;
		private string localPath = null;
		private string installCommand = null;
		private bool userContext = false;
		private string infFile = null;
		private string mfg = null;
		/// <summary>
		/// Set only for INF_CMD installs; null otherwise.
		/// </summary>
		private string[] deviceDesc = null;

		public InstallCommands() {
		}

		public string LocalPath {
			get {
				return localPath;
			}
			set {
				localPath = value;
			}
		}

		public string[] DeviceDescriptors {
			get {
				return deviceDesc;
			}
			set {
				deviceDesc = value;
			}
		}

		public string Manufacturer {
			get {
				return mfg;
			}
			set {
				mfg = value;
			}
		}

		public string InfFile {
			get {
				return infFile;
			}
			set {
				infFile = value;
			}
		}

		public string InstallCommand {
			get {
				return installCommand;
			}
			set {
				installCommand = value;
			}
		}

		public int RC {
			get {
				return rc;
			}
			set {
				rc = value;
			}
		}

		public bool UserContext {
			get {
				return userContext;
			}
			set {
				userContext = value;
			}
		}

		public InstallType Type {
			get {
				return type;
			}
			set {
				type = value;
			}
		}

		public string ExtractCommand {
			get {
				return extractCommand;
			}
			set {
				extractCommand = value;
			}
		}
	}
}
