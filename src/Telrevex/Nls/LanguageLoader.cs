using System.Globalization;
using System.IO;
using System.Xml;

namespace Telrevex.Nls
{
	/// <summary>
	/// Chooses the active language: the language override, else the operating system's language,
	/// else the default language; the first of them that has a folder of translated resources.
	/// The mapping file maps an operating system language ("en-US" or "en") to a language folder
	/// and to the language of update readme and licence files:
	/// &lt;Language os="en" folder="EN" package="EN" /&gt;.
	/// </summary>
	public class LanguageLoader
	{
		private string activeLanguage;
		private string languageForReadmeAndLicense;
		private string defaultLanguage;
		private string osLanguage;
		private string languageLoadedType;

		public LanguageLoader(string translatedDir, string mappingFile, string defaultLanguage)
			: this(translatedDir, mappingFile, defaultLanguage, null)
		{
		}

		public LanguageLoader(string translatedDir, string mappingFile, string defaultLanguage, string languageOverride)
		{
			this.defaultLanguage= defaultLanguage;
			XmlDocument mapping= new XmlDocument();
			try
			{
				using(FileStream stream= File.OpenRead(mappingFile))
					mapping.Load(stream);
			}
			catch(System.Exception e)
			{
				throw new LanguageNotFoundException("The language mapping file " + mappingFile + " could not be read", e);
			}
			CultureInfo culture= CultureInfo.CurrentUICulture;
			XmlElement os= Find(mapping, "os", culture.Name) ?? Find(mapping, "os", culture.TwoLetterISOLanguageName);
			if(os != null)
				osLanguage= os.GetAttribute("folder");

			string[] candidates= { languageOverride, osLanguage, defaultLanguage };
			string[] types= { "OVERRIDE", "OS", "DEFAULT" };
			for(int i= 0; i < candidates.Length && activeLanguage == null; i++)
			{
				if(candidates[i] != null && candidates[i] != "" && Directory.Exists(Path.Combine(translatedDir, candidates[i])))
				{
					activeLanguage= candidates[i];
					languageLoadedType= types[i];
				}
			}
			if(activeLanguage == null)
				throw new LanguageNotFoundException("No translated resources for " + languageOverride + ", " + osLanguage + " or " + defaultLanguage + " in " + translatedDir, null);

			XmlElement active= Find(mapping, "folder", activeLanguage);
			languageForReadmeAndLicense= active != null ? active.GetAttribute("package") : activeLanguage;
		}

		private static XmlElement Find(XmlDocument mapping, string attribute, string value)
		{
			foreach(XmlElement language in mapping.GetElementsByTagName("Language"))
				if(string.Compare(language.GetAttribute(attribute), value, true) == 0)
					return language;
			return null;
		}

		public string ActiveLanguage
		{
			get{return activeLanguage;}
		}

		public string LanguageForReadmeAndLicense
		{
			get{return languageForReadmeAndLicense;}
		}

		public string DefaultLanguage
		{
			get{return defaultLanguage;}
		}

		/// <summary>
		/// The language folder the operating system's language maps to; null when it maps to none.
		/// </summary>
		public string OSLanguage
		{
			get{return osLanguage;}
		}

		/// <summary>
		/// Which choice gave the active language: OVERRIDE, OS or DEFAULT.
		/// </summary>
		public string LanguageLoadedType
		{
			get{return languageLoadedType;}
		}
	}
}
