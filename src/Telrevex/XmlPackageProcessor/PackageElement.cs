/*
 * Turns a package descriptor element and its children into a tree of serializable objects rooted
 * at PackageElement, whose constructor reads each part and hands child elements to the smaller
 * element classes. All reading goes through the Xml helpers, which give null or an empty array for
 * an absent element or attribute, so a sparse descriptor still loads. Optional parts stay null
 * while others get defaults; badly formed values, such as a non-numeric size or an unknown enum
 * name, throw. Language wraps the descriptor's language ids and compares them exactly.
 */
using System;
using System.Collections;
using System.Xml;

namespace Telrevex.XmlPackageProcessor
{
	/// <summary>
	/// Which list in FilesElement a FileList was read from: Installers are REQUIRED, Externals
	/// EXTERNAL, Readmes README and Licenses LICENSE.
	/// </summary>
	public enum FileListType
	{
		REQUIRED, EXTERNAL, README, LICENSE
	}

	/// <summary>
	/// CMD_LINE and INF_CMD are the full names of CMD and INF.
	/// </summary>
	public enum InstallType
	{
		/// <summary>
		/// CMD and INF hold the same values as CMD_LINE and INF_CMD, so Xml.Enum reading "cmd"
		/// gives CMD_LINE; the text is matched ignoring case.
		/// </summary>
		CMD_LINE, INF_CMD, SHELL, CMD= CMD_LINE, INF= INF_CMD
	}

	/// <summary>
	/// A lower value is more severe.
	/// </summary>
	public enum SeverityType
	{
		CRITICAL= 1, RECOMMENDED= 2, OPTIONAL= 3, OPTION= 4, EXTRA= 9
	}

	public enum RebootType
	{
		NoReboot, Reserved, RebootImmediately, RebootRequired, CannotQuiesce
	}

	/// <summary>
	/// A language id of a descriptor, such as "EN", or "*" for any language.
	/// </summary>
	[Serializable]
	public struct Language
	{
		/// <summary>
		/// Null when the attribute was absent; default(Language) and new Language(null) compare
		/// equal.
		/// </summary>
		private string id;

		public Language(string id)
		{
			this.id= id;
		}

		public static bool operator ==(Language a, Language b)
		{
			// Ordinal, case-sensitive comparison of the ids: "EN" equals "EN" but not "en", and
			// two null ids are equal.
			return a.id == b.id;
		}

		public static bool operator !=(Language a, Language b)
		{
			return a.id != b.id;
		}

		public override bool Equals(object o)
		{
			// Only a boxed Language can be equal; the check then uses the id comparison above.
			return o is Language && (Language)o == this;
		}

		public override int GetHashCode()
		{
			// Agrees with ==: equal ids give equal hashes, and a null id hashes to 0.
			return id == null ? 0 : id.GetHashCode();
		}

		public override string ToString()
		{
			return id;
		}
	}

	/// <summary>
	/// Reads the parts of a descriptor element.
	/// </summary>
	internal class Xml
	{
		public static XmlElement Child(XmlElement parent, string name)
		{
			// The indexer yields the first direct child element with that name, or null; a null
			// parent also gives null, so lookups can chain over absent elements.
			return parent == null ? null : parent[name];
		}

		public static string Attribute(XmlElement element, string name)
		{
			// Tells a missing attribute (null) from an empty one, since GetAttribute alone returns
			// "" for both.
			return element != null && element.HasAttribute(name) ? element.GetAttribute(name) : null;
		}

		public static string Text(XmlElement parent, string name)
		{
			XmlElement child= Child(parent, name);
			// Trimmed text of the first matching child, including text nested deeper inside it;
			// null when the child is absent.
			return child == null ? null : child.InnerText.Trim();
		}

		public static ArrayList Children(XmlElement parent, string name)
		{
			ArrayList children= new ArrayList();
			// Only direct element children count; comments and text nodes are skipped, and a null
			// name accepts every element.
			if(parent != null)
				foreach(XmlNode node in parent.ChildNodes)
					if(node is XmlElement && (name == null || node.Name == name))
						children.Add(node);
			return children;
		}

		/// <summary>
		/// Applies read to each matching child in document order; an absent parent gives an empty
		/// array, not null.
		/// </summary>
		public static T[] All<T>(XmlElement parent, string name, Func<XmlElement, T> read)
		{
			ArrayList children= Children(parent, name);
			T[] all= new T[children.Count];
			for(int i= 0; i < all.Length; i++)
				all[i]= read((XmlElement)children[i]);
			return all;
		}

		public static T Enum<T>(string value, T otherwise)
		{
			// A null value gives otherwise; any other text must name a member, ignoring case, or
			// Enum.Parse throws, so an empty attribute fails rather than defaulting.
			return value == null ? otherwise : (T)System.Enum.Parse(typeof(T), value, true);
		}
	}

	[Serializable]
	public class PackageElement
	{
		private string id, name, version, pcdDescriptorVersion;
		private FilesElement files;
		private DescriptionElement title, url, summary;
		private ExtractCommandElement extractCommand;
		private InstallElement install;
		private RebootElement reboot;
		private SeverityElement severity;
		private SeverityOverrideElement severityOverride;
		private DetectInstallElement detectInstall;
		private DependenciesElement dependencies;
		private TargetAppsElement targetApps;
		private DiskSpaceNeededElement diskSpaceNeeded;
		private VendorElement vendor;

		/// <summary>
		/// An absent Title, Url, Summary, ExtractCommand, Reboot or SeverityOverride leaves that
		/// field null. Files, Install, Severity, DetectInstall, Dependencies, TargetApps,
		/// DiskSpaceNeeded and Vendor are always built, from defaults when their element is absent.
		/// </summary>
		public PackageElement(XmlElement e)
		{
			id= Xml.Attribute(e, "id");
			name= Xml.Attribute(e, "name");
			version= Xml.Attribute(e, "version");
			// Unlike id, name and version, a missing PCDDescriptorVersion becomes an empty string
			// rather than null.
			pcdDescriptorVersion= Xml.Attribute(e, "PCDDescriptorVersion") ?? "";
			files= new FilesElement(Xml.Child(e, "Files"));
			title= DescriptionElement.Read(Xml.Child(e, "Title"));
			url= DescriptionElement.Read(Xml.Child(e, "Url"));
			summary= DescriptionElement.Read(Xml.Child(e, "Summary"));
			if(Xml.Child(e, "ExtractCommand") != null)
				extractCommand= new ExtractCommandElement(Xml.Text(e, "ExtractCommand"));
			install= new InstallElement(Xml.Child(e, "Install"));
			if(Xml.Child(e, "Reboot") != null)
				reboot= new RebootElement(Xml.Enum(Xml.Attribute(Xml.Child(e, "Reboot"), "type"), RebootType.NoReboot));
			// Severity is always set: a missing element or type attribute gives OPTIONAL.
			severity= new SeverityElement(Xml.Enum(Xml.Attribute(Xml.Child(e, "Severity"), "type"), SeverityType.OPTIONAL));
			if(Xml.Child(e, "SeverityOverride") != null)
				severityOverride= new SeverityOverrideElement(Xml.Child(e, "SeverityOverride"));
			detectInstall= new DetectInstallElement(Xml.Child(e, "DetectInstall"));
			dependencies= new DependenciesElement(Xml.Child(e, "Dependencies"));
			targetApps= new TargetAppsElement(Xml.Child(e, "TargetApps"));
			// The trimmed text must be a whole number; absent gives 0 bytes, while text such as
			// "1.5" or "10 MB" makes Convert.ToInt64 throw.
			diskSpaceNeeded= new DiskSpaceNeededElement(Convert.ToInt64(Xml.Text(e, "DiskSpaceNeeded") ?? "0"));
			vendor= new VendorElement(Xml.Text(e, "Vendor"));
		}

		public string Id { get{return id;} }
		public string Name { get{return name;} }
		public string Version { get{return version;} }
		public string PCDDescriptorVersion { get{return pcdDescriptorVersion;} }
		public FilesElement Files { get{return files;} }
		public DescriptionElement Title { get{return title;} }
		public DescriptionElement Url { get{return url;} }
		public DescriptionElement Summary { get{return summary;} }
		public ExtractCommandElement ExtractCommand { get{return extractCommand;} }
		public InstallElement Install { get{return install;} }
		/// <summary>Null when the package names no reboot.</summary>
		public RebootElement Reboot { get{return reboot;} }
		/// <summary>
		/// The setter lets the parsed severity be replaced after reading.
		/// </summary>
		public SeverityElement Severity { get{return severity;} set{severity= value;} }
		/// <summary>Null when the package has no severity override.</summary>
		public SeverityOverrideElement SeverityOverride { get{return severityOverride;} }
		public DetectInstallElement DetectInstall { get{return detectInstall;} }
		public DependenciesElement Dependencies { get{return dependencies;} }
		public TargetAppsElement TargetApps { get{return targetApps;} }
		public DiskSpaceNeededElement DiskSpaceNeeded { get{return diskSpaceNeeded;} }
		public VendorElement Vendor { get{return vendor;} }
	}

	/// <summary>
	/// The files of a package: Installers, Externals, Readmes and Licenses; a list it lacks is null.
	/// </summary>
	[Serializable]
	public class FilesElement
	{
		private FileList installers, externals, readmes, licenses;

		public FilesElement(XmlElement e)
		{
			installers= FileList.Read(Xml.Child(e, "Installers"), FileListType.REQUIRED);
			externals= FileList.Read(Xml.Child(e, "Externals"), FileListType.EXTERNAL);
			readmes= FileList.Read(Xml.Child(e, "Readmes"), FileListType.README);
			licenses= FileList.Read(Xml.Child(e, "Licenses"), FileListType.LICENSE);
		}

		public FileList Installers { get{return installers;} }
		public FileList Externals { get{return externals;} }
		public FileList Readmes { get{return readmes;} }
		public FileList Licenses { get{return licenses;} }
	}

	[Serializable]
	public class FileList
	{
		private FileListType type;
		private Language dflt;
		/// <summary>
		/// FileElement entries in document order, reached through this[int].
		/// </summary>
		private ArrayList files= new ArrayList();

		public static FileList Read(XmlElement e, FileListType type)
		{
			// An absent list element gives null rather than an empty list, so callers check for
			// null before using Count.
			if(e == null)
				return null;
			FileList list= new FileList();
			list.type= type;
			// The list's default attribute; its id is null when the attribute is missing.
			list.dflt= new Language(Xml.Attribute(e, "default"));
			// Only direct File children are read.
			foreach(XmlElement file in Xml.Children(e, "File"))
				list.files.Add(new FileElement(file));
			return list;
		}

		public FileListType Type { get{return type;} }
		public int Count { get{return files.Count;} }
		public FileElement this[int index] { get{return (FileElement)files[index];} }
		public Language Default { get{return dflt;} }
	}

	[Serializable]
	public class FileElement
	{
		private string name, crc;
		private long size;
		private Language id;

		public FileElement(XmlElement e)
		{
			name= Xml.Attribute(e, "name");
			crc= Xml.Attribute(e, "crc");
			// A missing size reads as 0 bytes; non-numeric text makes Convert.ToInt64 throw.
			size= Convert.ToInt64(Xml.Attribute(e, "size") ?? "0");
			id= new Language(Xml.Attribute(e, "id"));
		}

		public string Name { get{return name;} }
		public string CRC { get{return crc;} }
		public long Size { get{return size;} }
		public Language Id { get{return id;} }
	}

	/// <summary>
	/// A text in several languages: &lt;Desc id="EN"&gt;text&lt;/Desc&gt; entries and the default language.
	/// </summary>
	[Serializable]
	public class DescriptionElement
	{
		private DescElement[] descs;
		private Language dflt;

		public static DescriptionElement Read(XmlElement e)
		{
			if(e == null)
				return null;
			DescriptionElement description= new DescriptionElement();
			description.dflt= new Language(Xml.Attribute(e, "default"));
			// Each direct Desc child becomes one entry, in document order; none gives an empty
			// array.
			description.descs= Xml.All(e, "Desc", d => new DescElement(d));
			return description;
		}

		public DescElement[] Descs { get{return descs;} }
		public Language Default { get{return dflt;} }
	}

	[Serializable]
	public class DescElement
	{
		private Language id;
		private string text;

		public DescElement(XmlElement e)
		{
			id= new Language(Xml.Attribute(e, "id"));
			// The text is trimmed; Value and Desc both return it.
			text= e.InnerText.Trim();
		}

		public Language Id { get{return id;} }
		public string Value { get{return text;} }
		public string Desc { get{return text;} }
	}

	[Serializable]
	public class ExtractCommandElement
	{
		private string command;

		public ExtractCommandElement(string command)
		{
			this.command= command;
		}

		public string Command { get{return command;} }
	}

	[Serializable]
	public class InstallElement
	{
		private InstallType type;
		private int rc;
		private Language dflt;
		private CmdlineElement[] cmdline;
		private INFCmdElement[] infCmd;

		public InstallElement(XmlElement e)
		{
			// Without a type attribute, or without an Install element, the install is CMD_LINE
			// with success code 0 and no commands.
			type= Xml.Enum(Xml.Attribute(e, "type"), InstallType.CMD_LINE);
			rc= Convert.ToInt32(Xml.Attribute(e, "rc") ?? "0");
			dflt= new Language(Xml.Attribute(e, "default"));
			// Cmdline and INFCmd entries are both read whatever the type, so either array may be
			// empty.
			cmdline= Xml.All(e, "Cmdline", c => new CmdlineElement(c));
			infCmd= Xml.All(e, "INFCmd", c => new INFCmdElement(c));
		}

		public InstallType Type { get{return type;} }
		/// <summary>The exit code of a successful install.</summary>
		public int RC { get{return rc;} }
		public Language Default { get{return dflt;} }
		public CmdlineElement[] Cmdline { get{return cmdline;} }
		public INFCmdElement[] INFCmd { get{return infCmd;} }
	}

	[Serializable]
	public class CmdlineElement
	{
		private Language id;
		private string command;
		private bool userContext;

		public CmdlineElement(XmlElement e)
		{
			id= new Language(Xml.Attribute(e, "id"));
			command= e.InnerText.Trim();
			// Only the exact text "true" sets it; "True" or "1" leave it false.
			userContext= Xml.Attribute(e, "userContext") == "true";
		}

		public Language Id { get{return id;} }
		public string Commad { get{return command;} }
		public bool UserContext { get{return userContext;} }
	}

	[Serializable]
	public class INFCmdElement
	{
		private Language id;
		private string infFile, mfg;
		private string[] deviceDesc;

		public INFCmdElement(XmlElement e)
		{
			id= new Language(Xml.Attribute(e, "id"));
			// Attribute names are matched case-sensitively, so INFfile and MFG must be spelled as
			// here.
			infFile= Xml.Attribute(e, "INFfile");
			mfg= Xml.Attribute(e, "MFG");
			// One trimmed text per direct DeviceDesc child.
			deviceDesc= Xml.All(e, "DeviceDesc", d => d.InnerText.Trim());
		}

		public Language Id { get{return id;} }
		public string INFfile { get{return infFile;} }
		public string MFG { get{return mfg;} }
		public string[] DeviceDesc { get{return deviceDesc;} }
	}

	[Serializable]
	public class RebootElement
	{
		private RebootType type;

		public RebootElement(RebootType type)
		{
			this.type= type;
		}

		public RebootType Type { get{return type;} }
	}

	[Serializable]
	public class SeverityElement
	{
		private SeverityType type;

		public SeverityElement(SeverityType type)
		{
			this.type= type;
		}

		public SeverityType Type { get{return type;} set{type= value;} }
	}

	[Serializable]
	public class TargetAppsElement
	{
		private string[] names;

		public TargetAppsElement(XmlElement e)
		{
			// One trimmed name per direct Name child; an absent TargetApps element gives an empty
			// array.
			names= Xml.All(e, "Name", n => n.InnerText.Trim());
		}

		public string[] Names { get{return names;} }
	}

	[Serializable]
	public class DiskSpaceNeededElement
	{
		private long space;

		public DiskSpaceNeededElement(long space)
		{
			this.space= space;
		}

		/// <summary>Bytes.</summary>
		public long Space { get{return space;} }
	}

	[Serializable]
	public class VendorElement
	{
		private string vendorValue;

		public VendorElement(string vendorValue)
		{
			// Null when the package has no Vendor element.
			this.vendorValue= vendorValue;
		}

		public string VendorValue { get{return vendorValue;} }
	}
}
