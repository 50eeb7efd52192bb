/*
 * Wraps one package descriptor loaded from XML and turns it into download lists, localized text
 * and install commands. The path constructor loads the file, picks a schema from the descriptor
 * version and splits the path into LocalPath and FileName. Most getters read the stored
 * PackageElement and choose among language variants, preferring the current NLS language and
 * falling back to the descriptor's default. File lists become FileToDownloadBean entries that join
 * LocalPath and ServerURL with each file name.
 */
namespace Rendavan.Beans {
	using System;
	using System.Collections;
	using System.Text;

	using Microsoft.Win32;

	using Telrevex.XmlPackageProcessor;
	using Telrevex.FileDownloader;
	using Telrevex.Util;
	using Rendavan.Environment;
	using Rendavan.Gur;
	using Rendavan.Nls;


	[Serializable]
	public class Update {

		/// <summary>
		/// Joined to EnvironmentManager.InstallDirectory in the path constructor; the descriptor
		/// version selects which one.
		/// </summary>
		private const string SCHEMA229 = "PCDSchema2_29.xsd";
		private const string SCHEMA230 = "PCDSchema2_30.xsd";
		private const string SCHEMA230X = "PCDSchema2_30X.xsd";

		private UpdateStatus status;
		/// <summary>
		/// Skipped on serialization, so a deserialized Update keeps its PackageElement but has no
		/// processor.
		/// </summary>
		[NonSerialized]
		private PackageProcessor packageProcessor;
		private PackageElement packageElement;
		private long deferredDate;
		private String fileName;
		private String serverURL;
		private String localPath;
		/// <summary>
		/// Static, so one value is shared by every Update in the process.
		/// </summary>
		private static String language;
		private String title;
		/// <summary>
		/// Raw co-requisite strings kept beside the CoreqID pairs; this class only stores and
		/// returns both.
		/// </summary>
		private String[] _coreqId;
		private CoreqID[] coreqId;
		private long installDate;
		private long xMLFileSize = 0;

		/// <summary>
		/// Only the status is set; Package, paths and ServerURL must be assigned before the getters
		/// that read them.
		/// </summary>
		public Update() {
			Status = UpdateStatus.CANDIDATE;
		}
		
		/// <summary>
		/// The file is loaded before the schema is chosen because the choice reads the version from
		/// the loaded package.
		/// </summary>
		public Update(string path) {
			packageProcessor = new PackageProcessor();
			packageProcessor.File = path;
			packageProcessor.LoadFromFile();
			Status = UpdateStatus.CANDIDATE;

			// set the schema based upon the descriptor version
			String schemaFile;
			// ToUpper makes "230x" select the 230X schema; version 200 shares the 2.29 schema.
			switch(packageProcessor.Package.PCDDescriptorVersion.ToUpper()) {
				case "200":
				case "229":
					schemaFile = Update.SCHEMA229;
					break;

				case "230":
					schemaFile = Update.SCHEMA230;
					break;

				case "230X":
					schemaFile = Update.SCHEMA230X;
					break;

				default:
					// For an unknown version the schema path is the bare install directory.
					schemaFile = "";
					break;
			}

			packageProcessor.Schema = EnvironmentManager.InstallDirectory + schemaFile;
			Package = packageProcessor.Package;

			// Splits at the last backslash: "C:\pkgs\a.xml" gives LocalPath "C:\pkgs\" and
			// FileName "a.xml". With no backslash, LastIndexOf returns -1, so LocalPath is empty
			// and FileName is the whole path.
			LocalPath = path.Substring(0, path.LastIndexOf("\\")+1);
			FileName = path.Substring(path.LastIndexOf("\\")+1);
		}

		/// <summary>
		/// One-item list for the descriptor itself; ServerURL is joined to FileName with no
		/// separator, and Size is XMLFileSize, 0 unless set.
		/// </summary>
		public IList GetXmlDescriptorFile() {
			FileToDownloadBean file = new FileToDownloadBean();
			file.LocalPath = LocalPath + "\\" + FileName;
			file.ServerPath = ServerURL + FileName;
			file.Size = XMLFileSize;
			IList list = new ArrayList();
			list.Add(file);
			return list;
		}

		/**
		 * @return returns installer files
		 */
		public IList GetInstallerFiles() {
			return GetFiles(packageElement.Files.Installers);
		}

		/**
		 * @return returns external files
		 */
		public IList GetExternalFiles() {
			return GetFiles(packageElement.Files.Externals);
		}


		/// <summary>
		/// A null list yields an empty list, so callers can iterate without checks.
		/// </summary>
		private IList GetFiles(FileList fileType) {

			/** if the type did not exist in the file list */
			if (fileType == null)
				return new ArrayList();

			/** if it is required, then we do something different than if it is Internationalized */
			if (fileType.Type == FileListType.REQUIRED || fileType.Type == FileListType.EXTERNAL) {
				IList list = new ArrayList();
				for (int i = 0; i < fileType.Count; i++) {
					FileToDownloadBean file = new FileToDownloadBean();
					file.LocalPath = this.LocalPath + fileType[i].Name;
					file.ServerPath = this.serverURL + fileType[i].Name;
					file.CRC  = fileType[i].CRC;
					file.Size = fileType[i].Size;
					list.Add(file);
				}
				return list;
			}

			/** if it is Internationalized, we must search fileType.Files for the language matching file, Default if not there */
			if (fileType.Type == FileListType.README || fileType.Type == FileListType.LICENSE) {

				IList languageFiles = new ArrayList();
				IList defaultFiles = new ArrayList();

				// try and find matches in both
				for (int i = 0; i < fileType.Count; i++) {
					if (StringUtilities.Compare(NlsResources.Instance.LanguageForReadmeAndLicense, fileType[i].Id.ToString(), true)) {
						FileToDownloadBean file = new FileToDownloadBean();
						file.LocalPath = this.LocalPath + fileType[i].Name;
						file.ServerPath = this.serverURL + fileType[i].Name;
						file.CRC  = fileType[i].CRC;
						file.Size = fileType[i].Size;
						languageFiles.Add(file);
					} else if (StringUtilities.Compare(fileType[i].Id.ToString(), fileType.Default.ToString(), true)) {
						FileToDownloadBean file = new FileToDownloadBean();
						file.LocalPath = this.LocalPath + fileType[i].Name;
						file.ServerPath = this.serverURL + fileType[i].Name;
						file.CRC  = fileType[i].CRC;
						file.Size = fileType[i].Size;
						defaultFiles.Add(file);
					}
				}

				// Any language match wins: with entries EN (default) and ES, language ES returns
				// only the ES file, and FR returns only the EN file.
				if (languageFiles.Count > 0)
					return languageFiles;
				else      // otherwise return default, which may be empty, but thats ok
					return defaultFiles;
			}

			return new ArrayList();
		}

		/**
		 * @return returns internationalized readme files
		 */
		public IList GetReadmeFiles() {
			return GetFiles(packageElement.Files.Readmes);
		}

		/**
		 * @return returns internationalized license files
		 */
		public IList GetLicenseFiles() {
			return GetFiles(packageElement.Files.Licenses);
		}


		/// <summary>
		/// MemberwiseClone is shallow, so the copy shares PackageElement, processor and arrays with
		/// the original.
		/// </summary>
		public Update CloneUpdate() {
			return (Update) MemberwiseClone();
		}

		public override string ToString() {
			StringBuilder sBuf = new StringBuilder();
			sBuf.Append(this.FileName + Environment.NewLine);
			sBuf.Append(this.Id.ToString() + Environment.NewLine);
			sBuf.Append(this.LicenseAvailable.ToString() + Environment.NewLine);
			sBuf.Append(this.LocalPath + Environment.NewLine);
			sBuf.Append(this.ServerURL + Environment.NewLine);
			sBuf.Append(this.ServerURL + Environment.NewLine);
			sBuf.Append(this.Status.ToString() + Environment.NewLine);
			sBuf.Append(this.Title + Environment.NewLine);


			return sBuf.ToString();
		}

		public String Id {
			get {
				return packageElement.Id;
			}
		}

		public UpdateStatus Status {
			get {
				return status;
			}
			set {
				status = value;
			}
		}

		public PackageElement Package {
			get {
				return packageElement;
			}
			set {
				packageElement = value;
			}
		}

		public long DeferredDate {
			get {
				return deferredDate;
			}
			set {
				deferredDate = value;
			}
		}

		public string FileName {
			get {
				return fileName;
			}
			set {
				fileName = value;
			}
		}

		public string ServerURL {
			get {
				return serverURL;
			}
			set {
				serverURL = value;
			}
		}

		public string LocalPath {
			get {
				return localPath;
			}
			set {
				localPath = value;
			}
		}

		public static string Language {
			get {
				return language;
			}
			set {
				language = value;
			}
		}

		/// <summary>
		/// A description matching the NLS language is cached in title and returned at once. A
		/// default match is cached while the scan continues, so a later default overrides an
		/// earlier one. With no match, the earlier cached value is returned, null on a fresh
		/// instance.
		/// </summary>
		public String Title {
			get {
				for (int i = 0; i < Package.Title.Descs.Length; i++) {
					if (StringUtilities.Compare(NlsResources.Instance.LanguageForReadmeAndLicense, Package.Title.Descs[i].Id.ToString(), true))
						return title = Package.Title.Descs[i].Value;				
					else if (StringUtilities.Compare(Package.Title.Default.ToString(), Package.Title.Descs[i].Id.ToString(), true))
						title = Package.Title.Descs[i].Value;
				}
				return this.title;
			}
		}

		/// <summary>
		/// Builds a new InstallCommands on each read; the extract and install paths go through
		/// PathExpander.
		/// </summary>
		public InstallCommands GetInstallCommands {
			get {
				InstallCommands cmds = new InstallCommands();

				if (Package.ExtractCommand != null)
					cmds.ExtractCommand = PathExpander.getExpandedPath(Package.ExtractCommand.Command);
				cmds.LocalPath = this.LocalPath;

				// set type first
				cmds.Type = Package.Install.Type;
				
				cmds.RC = Package.Install.RC;

				if (Package.Install.Type == InstallType.INF_CMD) {
					INFCmdElement pe = InfLineElement;
					cmds.InfFile = PathExpander.getExpandedPath(pe.INFfile);
					cmds.Manufacturer = pe.MFG;
					cmds.DeviceDescriptors = pe.DeviceDesc;
				}else {
					CmdlineElement pe = CmdlineElement;
					cmds.InstallCommand = PathExpander.getExpandedPath(pe.Commad);
					cmds.UserContext = pe.UserContext;
				}

				return cmds;
			}
		}

		/// <summary>
		/// Returns the first entry whose Id text equals the NLS language, compared with == and so
		/// case-sensitive. Failing that, it returns the last entry equal to the install default, or
		/// null.
		/// </summary>
		private CmdlineElement CmdlineElement {
			get {
				CmdlineElement cmdline = null;
				Language dflt = packageElement.Install.Default;
				foreach (CmdlineElement cmdLineElement in packageElement.Install.Cmdline) {
					// if this one matches the language, return it!
					if (cmdLineElement.Id.ToString() == NlsResources.Instance.LanguageForReadmeAndLicense)
						return cmdLineElement;
					else if (cmdLineElement.Id == dflt)
					cmdline = cmdLineElement;
				}
				return cmdline;
			}
		}	
		
		/**
		 * Returns the INFCmdElement that matches the language, or the default, or null if there is none.
		 */
		private INFCmdElement InfLineElement {
			// Without INF commands the result is null before the array is read.
			get {
				if (packageElement.Install.INFCmd == null)
					return null;

				INFCmdElement[] lineElements = packageElement.Install.INFCmd;
				Language dflt = packageElement.Install.Default;
				INFCmdElement infLine = null;
				foreach (INFCmdElement infLineElement in lineElements) {
					// if this one matches the language, return it!
					if (infLineElement.Id.ToString() == NlsResources.Instance.LanguageForReadmeAndLicense)
						return infLineElement;
					else if (infLineElement.Id == dflt)  // if not, default it!
						infLine = infLineElement;
				}
				return infLine;
			}
		}
		
		/// <summary>
		/// Builds the whole localized license list just to count it.
		/// </summary>
		public bool LicenseAvailable {
			get {
				
				if(GetFiles(packageElement.Files.Licenses).Count>0) {
					return true;
				} else {
					return false;
				}
				
			}
		}

		public CoreqID[] CoreqId {
			get {
				return this.coreqId;																	   
			}
			set {
				this.coreqId = value;
			}
		}

		public string[] _CoreqId {
			get {
				return this._coreqId;																	   
			}
			set {
				this._coreqId = value;
			}
		}

		public long InstallDate {
			get {
				return installDate;
			}
			set {
				this.installDate = value;
			}
		}

		public long XMLFileSize {
			get {
				return xMLFileSize;
			}
			set {
				this.xMLFileSize = value;
			}
		}

		/// <summary>
		/// Matches each description's Id against the OS language through
		/// LevelVersionParser.parseOsLang and stops at the first match. Otherwise the last
		/// default-Id entry is used, and the result is empty when Url is absent or nothing matches.
		/// A matching but empty Desc also falls back, since only its length is tested.
		/// </summary>
		public string URL {
			get {
				if (Package.Url==null)
					return String.Empty;

				string specOsLangVersion = String.Empty;
				string defOsLangVersion  = String.Empty;
				for (int i = 0; i < Package.Url.Descs.Length; i++) {
					if (LevelVersionParser.parseOsLang(Package.Url.Descs[i].Id.ToString(), EnvironmentManager.Instance.NLSOSLang)) {
						specOsLangVersion = Package.Url.Descs[i].Desc;
						break;
					}
					else if (StringUtilities.Compare(Package.Url.Descs[i].Id.ToString(), Package.Url.Default.ToString(),true)) {
						defOsLangVersion = Package.Url.Descs[i].Desc;
					}
				}
				if (specOsLangVersion.Length>0) {
					return specOsLangVersion;
				} else {
					return defOsLangVersion;
				}
			}
		}

		/// <summary>
		/// Same selection as URL, applied to the summary descriptions.
		/// </summary>
		public string Summary {
			get {
				if (Package.Summary==null)
					return String.Empty;

				string specOsLangVersion = String.Empty;
				string defOsLangVersion  = String.Empty;
				for (int i = 0; i < Package.Summary.Descs.Length; i++) {
					if (LevelVersionParser.parseOsLang(Package.Summary.Descs[i].Id.ToString(), EnvironmentManager.Instance.NLSOSLang)) {
						specOsLangVersion = Package.Summary.Descs[i].Desc;
						break;
					}
					else if (StringUtilities.Compare(Package.Summary.Descs[i].Id.ToString(), Package.Summary.Default.ToString(),true)) {
						defOsLangVersion = Package.Summary.Descs[i].Desc;
					}
				}
				if (specOsLangVersion.Length>0) {
					return specOsLangVersion;
				} else {
					return defOsLangVersion;
				}
			}
		}



		//
		// Main
		//
		public static void Main() {
			Update update = new Update("C:\\coreq.xml");

			Update.Language = "ES";

			Console.WriteLine(update.CmdlineElement.Commad.ToString());
			Console.WriteLine(update.FileName);
			Console.WriteLine(update.Id.ToString());
			Console.WriteLine(update.InfLineElement);
			Console.WriteLine(update.LicenseAvailable.ToString());
			Console.WriteLine(update.LocalPath);
			Console.WriteLine(update.Package.ToString());
			Console.WriteLine(update.ServerURL);
			Console.WriteLine(update.Status.ToString());
			Console.WriteLine(update.Title.ToString());

			IList files = update.GetExternalFiles();
			foreach (FileToDownloadBean file in files)
				update.printFileToDownloadBean(file);

			files = update.GetInstallerFiles();
			foreach (FileToDownloadBean file in files)
				update.printFileToDownloadBean(file);

			files = update.GetLicenseFiles();
			foreach (FileToDownloadBean file in files)
				update.printFileToDownloadBean(file);

			files = update.GetReadmeFiles();
			foreach (FileToDownloadBean file in files)
				update.printFileToDownloadBean(file);

			files = update.GetXmlDescriptorFile();
			foreach (FileToDownloadBean file in files)
				update.printFileToDownloadBean(file);


		}

		/// <summary>
		/// Prints CRC, local path, server path, size and status, one per line.
		/// </summary>
		private void printFileToDownloadBean(FileToDownloadBean file) {
			Console.WriteLine(file.CRC);
			Console.WriteLine(file.LocalPath);
			Console.WriteLine(file.ServerPath);
			Console.WriteLine(file.Size);
			Console.WriteLine(file.Status);
		}
	}
}
