// Stand-in for the system-information gatherer egather\ia.exe: "ia.exe -filenamePATH [options]"
// writes PATH.XML with this machine's own facts: model (MTM), operating system, its language and
// service level, vendor, and the installed products' codes. Exits with 0, or 1 when the file
// cannot be written.
using System;
using System.Globalization;
using System.IO;
using System.Xml;

class ia
{
	static string Read(string file, string otherwise)
	{
		try
		{
			string text= File.ReadAllText(file).Trim();
			return text == "" ? otherwise : text;
		}
		catch(Exception)
		{
			return otherwise;
		}
	}

	/// <summary>
	/// The value of NAME="value" in /etc/os-release.
	/// </summary>
	static string OsRelease(string name)
	{
		foreach(string line in Read("/etc/os-release", "").Split('\n'))
			if(line.StartsWith(name + "="))
				return line.Substring(name.Length + 1).Trim('"');
		return "";
	}

	static int Main(string[] args)
	{
		string file= null;
		foreach(string arg in args)
			if(arg.StartsWith("-filename"))
				file= arg.Substring(9).Trim('"').Replace('\\', '/') + ".XML";
		if(file == null)
			return 1;

		string language= (System.Environment.GetEnvironmentVariable("LANG") ?? "").Split('_', '.')[0];
		if(language == "" || language == "C" || language == "POSIX")
			language= "en";
		XmlDocument document= new XmlDocument();
		XmlElement facts= document.CreateElement("SystemInformation");
		document.AppendChild(facts);
		string[,] values= {
			{ "MTM", Read("/sys/class/dmi/id/product_name", "UNKNOWN") },
			{ "OS", OsRelease("NAME") + " " + OsRelease("VERSION_ID") },
			{ "OSLanguage", language.ToUpper(CultureInfo.InvariantCulture) },
			{ "OSServiceLevel", System.Environment.OSVersion.Version.ToString() },
			{ "SystemVendor", Read("/sys/class/dmi/id/sys_vendor", "UNKNOWN") } };
		for(int i= 0; i < values.GetLength(0); i++)
			facts.AppendChild(document.CreateElement(values[i, 0])).InnerText= values[i, 1];
		XmlElement programs= (XmlElement)facts.AppendChild(document.CreateElement("AddRemovePrograms"));
		foreach(string line in Read("/var/lib/dpkg/status", "").Split('\n'))
			if(line.StartsWith("Package: "))
				programs.AppendChild(document.CreateElement("ProductCode")).InnerText= line.Substring(9).Trim();
		try
		{
			document.Save(file);
		}
		catch(Exception e)
		{
			Console.Error.WriteLine(e.Message);
			return 1;
		}
		return 0;
	}
}
