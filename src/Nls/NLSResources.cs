/*
 * Singleton that picks the UI language and loads its string tables. On first access it builds a
 * LanguageLoader from the translated resources folder, the mapping file and the default language,
 * plus the override when one is set. It stores the chosen language both here and in
 * EnvironmentManager, then loads the untranslated string table and, after that, the translated
 * table for that language. The path properties all build paths under resources\translated\<active
 * language>. License also replaces {name} placeholders with untranslated strings.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;
using Telrevex.Nls;
using Rendavan.Environment;
using Rendavan.Sdk;
using Rendavan.Util.Log;

namespace Rendavan.Nls
{
	/// <summary>
	/// Singleton pattern for NLS purpouse
	/// </summary>
	public class NlsResources
	{
		#region Instance of the class

		/// <summary>
		/// Created on the first read of Instance and reused by every later read.
		/// </summary>
		private static NlsResources instance = null;

		#endregion

		#region Variables

		private const string ENGLISH_CODE = "EN";

		private static readonly string translatedFolder = "translated";

        private static readonly string tsFile = "strings\\TranslatedResources.rpo";
        private static readonly string ntsFile = "strings\\NoTranslatedResources.rpo";
		private static readonly string licenseFile = "strings\\LicenseNotice.txt";
        private static readonly string welcomeFile = "strings\\welcome.rtf";
        private static readonly string welcomeNSFile = "strings\\welcomens.rtf";
		private static readonly string noTranslatedFolder = "noTranslated";
		
		/// <summary>
		/// Static readonly paths are computed once at type initialization, so InstallDirectory is
		/// read only once.
		/// </summary>
		private static readonly string resourcesDir = EnvironmentManager.InstallDirectory + "\\" + "resources";
		private static readonly string mpFile = EnvironmentManager.InstallDirectory + "\\" + "session" + "\\" + "system\\SSClientCommon\\MappingInterface.xml";
		
		private EnvironmentManager env = EnvironmentManager.Instance;
		private RendavanLogger rendavanLogger = RendavanLogger.Instance;

		private LanguageLoader langLoader = null;
		private StringRepository noTranslatedStrings = null;
		private StringRepository translatedStrings = null;

		private string activeLanguage = null;
		private string languageForReadmeAndLicense = "";
		
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		private NlsResources()
		{	
			rendavanLogger.Logger.Log(Telrevex.Util.Log.Level.DEBUG, "Starting the instance of NLS@Runtime");
			
			try
			{
				// A non-empty LanguageOverride selects the four-argument loader; otherwise only
				// the default language is given.
				if(env.LanguageOverride.Length != 0)
				{
					langLoader = new LanguageLoader(NlsResources.resourcesDir + "\\" +
						NlsResources.translatedFolder, NlsResources.mpFile, 
						env.DefaultLanguage, env.LanguageOverride);
				}
				else
				{
					langLoader = new LanguageLoader(NlsResources.resourcesDir + "\\" +
						NlsResources.translatedFolder, NlsResources.mpFile, 
						env.DefaultLanguage.ToString());
				}
				
				this.activeLanguage = langLoader.ActiveLanguage;
				// The choice is pushed into EnvironmentManager so other code sees the same active
				// language.
				env.ActiveLanguage = langLoader.ActiveLanguage;
				languageForReadmeAndLicense = langLoader.LanguageForReadmeAndLicense;
			
				// This must run after activeLanguage is set, because the translated table's path
				// contains it.
				this.loadResources();
			}
			catch(Exception e)
			{
				rendavanLogger.Logger.Log(Telrevex.Util.Log.Level.SEVERE, "Error loading NLS at runtime", e);

				// These two types propagate as they are; any other failure is wrapped in
				// LanguageNotFoundException with the original as inner exception.
				if ((e is Telrevex.Nls.LanguageNotFoundException) || (e is ResourceNotLoadedException))
					throw e;
				
				throw new LanguageNotFoundException("An error occured loading NLS", e);
			}

			rendavanLogger.Logger.Log(Telrevex.Util.Log.Level.DEBUG, "\nThe active language is: " + langLoader.ActiveLanguage + 
				"\nThe default language is: " + langLoader.DefaultLanguage + 
				"\nThe OS language is: " + langLoader.OSLanguage + 
				"\nThe language loaded type is: " + langLoader.LanguageLoadedType);
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Get the instance of the NLS
		/// </summary>
		public static NlsResources Instance 
		{
			get
			{
				if (instance == null)
				{
					instance = new NlsResources();
				}
				return instance;
			}
		}
		#endregion

		#region Properties

		public StringRepository TranslatedStrings 
		{
			get 
			{
				return translatedStrings;
			}
		}

		public StringRepository NoTranslatedStrings 
		{
			get 
			{
				return noTranslatedStrings;
			}
		}

		public string License 
		{
			get 
			{
				// The license file is re-read and re-processed on every access; nothing is cached.
				return loadLicense(resourcesDir + "\\" + translatedFolder + "\\" + activeLanguage + "\\" + licenseFile); 
			}
		}

		public string WelcomeText 
		{
			get 
			{
				return resourcesDir + "\\" + translatedFolder + "\\" + activeLanguage + "\\" + welcomeFile;
			}
		}

        public string WelcomeTextNoScheduler
        {
			get 
			{
				return resourcesDir + "\\" + translatedFolder + "\\" + activeLanguage + "\\" + welcomeNSFile;
			}		
		}

		public string Help 
		{
			get 
			{
				string path = resourcesDir + "\\" + translatedFolder + "\\" + activeLanguage + "\\" + "help\\" + env.HelpFileName;
				
				// A missing localized help file falls back to the English folder. The fallback
				// path is returned without checking that it exists.
				if(File.Exists(path))
					return path;
				else
					return resourcesDir + "\\" + translatedFolder + "\\" + ENGLISH_CODE + "\\" + "help\\" + env.HelpFileName;
			}
		}

		public string ActiveLanguage 
		{
			get 
			{
				return activeLanguage;
			}
		}

		public string LanguageForReadmeAndLicense
		{
			get
			{
				return languageForReadmeAndLicense;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Load Licence
		/// </summary>
		/// <param name="file">path to licence</param>
		/// <returns>license</returns>
		private string loadLicense(string file) 
		{
			StringBuilder sb = null;
			string result = null;
			try 
			{
				sb = new StringBuilder();
				StreamReader reader = new StreamReader(file, Encoding.Default);
				string line = "";
				int index;
				// Lines are joined without separators, a blank line becomes two newlines, and text
				// from '#' on is dropped. Example: "ab", "" and "cd # x" give "ab" + NewLine +
				// NewLine + "cd ".
				while ((line = reader.ReadLine()) != null) 
				{
					index = line.IndexOf("#");
					
					// If line is blank, add return
					if (line.Equals(""))
					{
						line = System.Environment.NewLine + System.Environment.NewLine;
					}
					
					if (index >= 0) 
					{
						line = line.Substring(0, index);
					}
					
					sb.Append(line);
				}
				reader.Close();

				string name = null;
				string placeholder = null;
				// \S* is greedy, so "{a}{b}" with no space between is one match, and it looks up
				// the name "a}{b".
				MatchCollection matches = Regex.Matches(sb.ToString(), "{\\S*}");

				result = sb.ToString();
				foreach(Match m in matches)
				{
					placeholder = m.Value;
					// name is not reset between matches. A "{}" placeholder reuses the previous
					// match's name, or null if it comes first.
					if((placeholder.Length - 2) > 0)
						name = placeholder.Substring(1, placeholder.Length -2);
					result = result.Replace(placeholder, this.NoTranslatedStrings[name]);
				}
			} 
			catch (Exception ex) 
			{
				// Errors are logged, not thrown. If reading fails, result stays null.
				rendavanLogger.Severe("Error loading license file", ex);
			}
			
			return result; 
		}

		/// <summary>
		/// Load resources (rpo file)
		/// </summary>
		private void loadResources() 
		{
			// load no translated resources 
			this.noTranslatedStrings = new StringRepository(resourcesDir + "\\" + noTranslatedFolder + "\\" + ntsFile);
			// load translated resources
			this.translatedStrings = new StringRepository(resourcesDir + "\\" + translatedFolder + "\\" + 
						activeLanguage + "\\" + tsFile, this.NoTranslatedStrings);
		}

		#endregion

		/// <summary>
		/// Creates the singleton, prints the active language and shows the processed license text
		/// in a message box.
		/// </summary>
		public static void Main()
		{
			NlsResources nls = NlsResources.Instance;
			Console.WriteLine(nls.env.ActiveLanguage);
			MessageBox.Show(nls.License);
		}
	}
			
}
