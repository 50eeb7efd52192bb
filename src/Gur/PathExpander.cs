/*
 * Expands %NAME% tokens in a path or command line into folder paths. getExpandedPath pairs '%'
 * signs from left to right, passes each %...% span to substitute, and joins the resolved parts
 * with the literal text between them, then collapses repeated backslashes. substitute maps a fixed
 * set of names to special folders, the temp path, the Windows directory, a fixed drive path, the
 * working directory and the install directory, each with a trailing backslash. Any other name is
 * looked up first as a process environment variable and then as a machine-wide variable in the
 * registry. Main prints expansions of sample inputs for manual checking.
 */
using System;
using System.IO;
using Telrevex.Util;

namespace Rendavan.Gur
{
	public class PathExpander
	{
		/// <summary>
		/// Token texts compared exactly, both '%' signs and letter case included, by the switch in
		/// substitute; the same name in another case falls through to the environment-variable
		/// lookup.
		/// </summary>
		private	const string DESKTOP = "%DESKTOP%";
		private	const string MYDOCUMENTS = "%MYDOCUMENTS%";
		private	const string PROGRAMS = "%PROGRAMS%";
		private const string PROGRAM_FILES = "%PROGRAMFILES%";
		private	const string STARTUP = "%STARTUP%";
		private	const string TEMP = "%TEMP%";
		private	const string WINDOWS = "%WINDOWS%";
		private const string SYSTEM = "%SYSTEM%";
		private	const string ALLUSERS = "%ALLUSERS%";
		private const string IBMTOOLS = "%IBMTOOLS%";

        private const string PACKAGEPATH = "%PACKAGEPATH%";

        private const string SWDISTAPP = "%SWDISTAPP%";

        /// <summary>
        /// Registry key under HKEY_LOCAL_MACHINE holding machine-wide environment variables, read
        /// only when the process environment gives no value.
        /// </summary>
        private const string SYSTEM_VARIABLES_REGISTRY_PATH = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment";

		/// <summary>
		/// Translate a path using a Variable code.
		/// i.e.: %TEMP%\temp.exe  -->  C:\temp\temp.exe
		/// </summary>
		/// <param name="path">Path to translate</param>
		/// <returns>string (translatedPath)</returns>
        public static string getExpandedPath(string path)
        {
            // Trim also removes trailing line breaks such as \n or \n\r, and a null path throws
            // here before anything else runs.
            path = path.Trim();

            // The received path and the returned path are both written to the console on every
            // call.
            Console.WriteLine("\nReceived Path: {0}", path);

			int varCount = 0;
			// The first pass only counts '%' signs, to size indices. An odd last '%' pairs with
			// none and stays in the text.
			for (int i = 0; i < path.ToCharArray().Length; i++) 
			{
			 	if (path.ToCharArray()[i].Equals('%')) 
			 	{
			 		varCount++;
			 	}
			}

			// Because the second loop keeps only the first indices.Length positions, pairing is by
			// position, not by name. In 50% off %TEMP%, the '%' signs at 2, 8 and 13 give indices
			// 2 and 8. The token is then "% off %" and TEMP% stays literal text.
			int[] indices = new int[varCount - varCount % 2];
			varCount = 0;
			
			for (int i = 0; i < path.ToCharArray().Length; i++) 
			{
			 	if (path.ToCharArray()[i] == '%' && varCount < indices.Length) 
			 	{
			 		indices[varCount] = i;
			 		varCount++;
			 	}
			}

			// One slot per recorded '%' plus one: room for a prefix, each token and the text after
			// each token. When the path starts with a token, no prefix is stored, so the last slot
			// stays empty and is left out of the join below.
			string[] splittedPath = new string[varCount + 1];
			if (varCount == 0)
			{
				splittedPath[0] = path;
			}

			bool first = true;
			int counter = 0;
			
			// Trace for x %A%y: the '%' signs sit at 2 and 4, giving three slots. Slot 0 gets x
			// and a space, slot 1 the resolved %A%, and slot 2 the text after index 4, which is y.
			for (int i = 0; i < indices.Length; i++) 
			{
				// Text before the first '%' is stored once, in slot 0, and only when the path does
				// not begin with a token. first stays true otherwise, which later tells the join
				// to skip the empty last slot.
				if (indices[0] > 0) 
				{
					if (first) 
					{
						splittedPath[0]=path.Substring(0,indices[i]);
						counter ++;
						first = false;
					}
				}

				// The token includes both '%' signs, since substitute matches the full "%NAME%"
				// form.
				splittedPath[counter] = path.Substring(indices[i],indices[1+i]-indices[i]+1);
				splittedPath[counter] = substitute( splittedPath[counter] );

                // If the resolution returned null or "null", translate to an empty string.
                if ((splittedPath[counter] == null) ||
                    (splittedPath[counter].Equals("null")))
                    splittedPath[counter] = "";

				// i is advanced once here and once by the loop header, so each pass consumes one
				// opening and one closing '%'.
				counter++;
				i++;


				// Between two tokens, the literal is the text from just after this closing '%' up
				// to the next opening one, which is empty for adjacent tokens such as %A%%B%.
				// After the last token it is the rest of the path, which can also be empty.
				if(counter<splittedPath.Length && i+1<indices.Length)
				{
					splittedPath[counter] = path.Substring(indices[i]+1,indices[1+i]-indices[i]-1);
					counter++;
				}
				else
				{
					splittedPath[counter] = path.Substring(indices[i]+1);
					counter++;
				}
			}

            // If the path contained a token, stick the resolved parts together
            if (varCount > 0)
            {
                // A network path keeps its leading double backslash.
                bool unc = path.StartsWith("\\\\");
                path = "";

                // origlen limits the join to the slots that were filled, in the order prefix,
                // token, literal, token and so on.
                int origlen = splittedPath.Length;
                if (first) origlen--;

                for (int x = 0; x < origlen; x++) path += splittedPath[x];

                while (path.IndexOf("\\\\") != -1) path = path.Replace("\\\\", "\\");
                // One extra backslash restores the two-backslash network prefix that the collapse
                // reduced to one; unc was read from the trimmed input before path was cleared.
                if (unc) path = "\\" + path;
            }

            Console.WriteLine("Return Path: \"" + path + "\"");

			return path;
		}

		//Method Created to validate a string with %WINDOWS% Variables in a substitute way
		//@param subPath: path with '%WINDOWS%\TAPI.DLL'
		//returns correct path
		private static string substitute(string subPath)
		{
            // Registry variables are checked only if nothing else gets matched.
            //Method to check and substitute
            string envVar;

            // subPath arrives as the full token with both '%' signs. Each named case returns its
            // folder with one backslash appended; the temp path already ends with a separator, and
            // getExpandedPath collapses the resulting double backslash.
            switch (subPath)
            {
                case DESKTOP:
                    subPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\";
                    break;
                case MYDOCUMENTS:
                    subPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\";
                    break;
                case PROGRAMS:
                    subPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\";
                    break;
                case PROGRAM_FILES:
                    subPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\";
                    break;
                case STARTUP:
                    subPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup) + "\\";
                    break;
                case TEMP:
                    subPath = System.IO.Path.GetTempPath() + "\\";
                    break;
                case WINDOWS:
                    subPath = System.Environment.GetEnvironmentVariable("windir") + "\\";
                    break;
                case SYSTEM:
                    subPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\";
                    break;
                case ALLUSERS:
                    try
                    {
                        // Uses the parent of the common application data folder: its text up to
                        // the last backslash, plus a new backslash. If that folder has no
                        // backslash, Substring throws and subPath keeps the unmodified folder
                        // path. If GetFolderPath throws, the token text itself is returned.
                        subPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                        subPath = subPath.Substring(0, subPath.LastIndexOf('\\')) + "\\";
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                    break;
                case IBMTOOLS:
                    // A fixed drive path, the same on every machine regardless of folder settings.
                    subPath = "C:\\IBMTOOLS\\";
                    break;
                case PACKAGEPATH:
                    // Read at call time, so it follows the process's current directory, the same
                    // directory evalExternalDetection uses for running commands.
                    subPath = System.Environment.CurrentDirectory + "\\";
                    break;
                case SWDISTAPP:
                    subPath = Rendavan.Environment.EnvironmentManager.InstallDirectory + "\\";
                    break;
                default:
                    // Strips the two '%' signs to get the variable name. An unset variable gives
                    // null, and null plus a backslash is just the backslash, so a length of 1 or
                    // less means unset or empty and the registry is consulted. That result gets no
                    // backslash appended and is empty when nothing is found.
                    envVar = subPath.Substring(1,subPath.Length-2);
                    subPath = System.Environment.GetEnvironmentVariable(envVar) + "\\";
                    if (subPath.Length <= 1)
                        subPath = GetRegistryEnvironmentVariableValue (envVar);
                    break;
            }
            return subPath;
		}

        private static string GetRegistryEnvironmentVariableValue(string variableName)
        {
            string returnValue = string.Empty;

            try
            {
                // Reads the named value as a string from the machine-wide environment key. A
                // missing value or any error, which is only printed, leaves an empty string, so
                // this method never returns null.
                returnValue = RegistryUtilities.ReadSZ(RegistryUtilities.REGUTIL_KEYS.HKEY_LOCAL_MACHINE, SYSTEM_VARIABLES_REGISTRY_PATH, variableName);
                if (returnValue == null)
                    returnValue = string.Empty;
            }
            catch (Exception exc)
            {
                Console.WriteLine("Error: " + exc.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// This method is used for testing only.
        /// </summary>
        /// <param name="args">not used</param>
        public static void Main(string[] args)
        {
            // Manual test run. It prints the expansion of each sample: unknown names, known tokens
            // at the start and in the middle of text, two or three tokens per line, tokens with
            // and without a following backslash, and adjacent tokens.
            Console.WriteLine(getExpandedPath(@"%COCONUT%\hola.txt"));
            Console.WriteLine(getExpandedPath(@"%PEACH%\hola.txt"));
            Console.WriteLine(getExpandedPath(@"%grape%\hola.txt"));
            Console.WriteLine(getExpandedPath(@"%Orange%\hola.txt"));

            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-All Variables at the Begining-o-o-o-o-o-o-o-o-\n");
            Console.WriteLine(getExpandedPath(@"%WINDOWS%\TAPI.DLL"));
            Console.WriteLine(getExpandedPath(@"%MYDOCUMENTS%\desktop"));
            Console.WriteLine(getExpandedPath(@"%IBMTOOLS%\DRIVERS\UTILITY\W98UTILS"));
            Console.WriteLine(getExpandedPath(@"%ALLUSERS%\Just Do It!!!"));
            Console.WriteLine(getExpandedPath(@"%SYSTEM%\It's Working =)"));
            Console.WriteLine(getExpandedPath(@"%TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"%PACKAGEPATH%\Funciona!!! ;)"));
            Console.WriteLine(getExpandedPath(@"%DESKTOP%\Funciona!!! ;)"));
            Console.WriteLine(getExpandedPath(@"%PROGRAM_FILES%\Funciona!!! ;)"));
            Console.WriteLine(getExpandedPath(@"%PROGRAMS%\Funciona!!! ;)"));
            Console.WriteLine(getExpandedPath(@"%SWDISTAPP%\Funciona!!! ;)"));
            Console.WriteLine(getExpandedPath(@"%STARTUP%\Funciona!!! ;)"));
            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-All Variables at the Begining-o-o-o-o-o-o-o-o-\n");
            
            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-Variables in the Middle-o-o-o-o-o-o-o-o-\n");
            Console.WriteLine(getExpandedPath(@"Hola checando la Funcion -> %WINDOWS%\TAPI.DLL"));
            Console.WriteLine(getExpandedPath(@"Hola checando la Funcion -> %MYDOCUMENTS%\desktop"));
            Console.WriteLine(getExpandedPath(@"Hola checando la Funcion -> %IBMTOOLS%\DRIVERS\UTILITY\W98UTILS"));
            Console.WriteLine(getExpandedPath(@"Hola checando la Funcion -> %ALLUSERS%\Just Do It!!!"));
            Console.WriteLine(getExpandedPath(@"Hola checando la Funcion -> %SYSTEM%\It's Working =)"));
            Console.WriteLine(getExpandedPath(@"Hola checando la Funcion -> %TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"Hola checando la Funcion -> %PACKAGEPATH%\Funciona!!! ;)"));
            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-Variables in the Middle-o-o-o-o-o-o-o-o-\n");
            
            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-2 Variables-o-o-o-o-o-o-o-o-\n");
            // The trailing newline is removed by Trim inside getExpandedPath, so it does not
            // appear in the returned path.
            Console.WriteLine(getExpandedPath("%WINDOWS%\\TAPI.DLL  ->  %MYDOCUMENTS%\\desktop\n"));
            Console.WriteLine(getExpandedPath(@"%ALLUSERS%\Just Do It!!! -> %MYDOCUMENTS%\desktop"));
            Console.WriteLine(getExpandedPath(@"%IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"%IBMTOOLSx%\DRIVERS\UTILITY\W98UTILS <-> %TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"%IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %TEMPe%\Si Jalo ;)"));
            // Adjacent tokens leave an empty literal between them, so their resolved values are
            // joined directly.
            Console.WriteLine(getExpandedPath(@"%IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %TEMPe%%TEMP%"));
            Console.WriteLine(getExpandedPath("Hola %WINDOWS%\\TAPI.DLL  ->  %MYDOCUMENTS%\\desktop\n"));
            Console.WriteLine(getExpandedPath(@"Hey %DC_HOME%\Just Do It!!! -> %MYDOCUMENTS%\desktop"));
            Console.WriteLine(getExpandedPath(@"Que onda %IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"Que pacho %PATH%\DRIVERS\UTILITY\W98UTILS <-> %TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"Si o no? %IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %TEMPe%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"Por que?%IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %ComSpec%%TEMP%"));
            Console.WriteLine(getExpandedPath(@"Ahi esta %PACKAGEPATH% <=> %SWDISTAPP%"));

            Console.WriteLine(getExpandedPath(@"hola campeon -a %PACKAGEPATH%"));
            Console.WriteLine(getExpandedPath(@"no que no campeon -una"));
            // A token that ends the input leaves an empty remainder after its closing '%'.
            Console.WriteLine(getExpandedPath(@"1yf115us.exe -s -ex -f%PACKAGEPATH%"));
            Console.WriteLine(getExpandedPath(@"pkgtest.exe -w -f -ex -s%PACKAGEPATH%"));

            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-2 Variables-o-o-o-o-o-o-o-o-\n");

            Console.WriteLine(getExpandedPath(@"%SWDISTAPP%\si se quito???"));
            Console.WriteLine(getExpandedPath(@"%SWDISTAPP%\sisisisi..."));


            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-3 Variables-o-o-o-o-o-o-o-o-\n");
            Console.WriteLine(getExpandedPath("y ahora que? %SWDISTAPP%\\si se quito??? Hola %WINDOWS%\\TAPI.DLL  ->  %MYDOCUMENTS%\\desktop\n"));
            Console.WriteLine(getExpandedPath(@"Hey %DC_HOME%\Just Do It!!! -> %MYDOCUMENTS%\desktop"));
            Console.WriteLine(getExpandedPath(@"Que onda %IBMTOOLS%\DRIVERS\Que onda %IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"Que onda %TEMP%\DRIVERS\Que pacho %PATH%\DRIVERS\UTILITY\W98UTILS <-> %TEMP%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"Si o %MYDOCUMENTS%\TAPI.DLL no? %IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %TEMPe%\Si Jalo ;)"));
            Console.WriteLine(getExpandedPath(@"%ALLUSERS%\TAPI.DLL Por que?%IBMTOOLS%\DRIVERS\UTILITY\W98UTILS <-> %ComSpec%%TEMP%"));
            Console.WriteLine(getExpandedPath(@"Si %WINDOWS%\TAPI.DLL Ahi esta %PACKAGEPATH% <=> %SWDISTAPP%"));
            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-3 Variables-o-o-o-o-o-o-o-o-\n");

            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-Per2 Changes Begin-o-o-o-o-o-o-o-o-\n");
            Console.WriteLine(getExpandedPath("y ahora que? %SWDISTAPP%si se quito??? Hola %WINDOWS%TAPI.DLL  ->  %MYDOCUMENTS%\\desktop\n") +
                              getExpandedPath("Hey %DC_HOME%\\Just Do It!!! -> %MYDOCUMENTS%desktop\n") +
                              getExpandedPath("Que onda %IBMTOOLS%DRIVERS\\Que onda %IBMTOOLS%\\DRIVERS\\UTILITY\\W98UTILS <-> %TEMP%\\Si Jalo ;)\n") +
                              getExpandedPath("Que onda %TEMP%DRIVERS\\Que pacho %PATH%\\DRIVERS\\UTILITY\\W98UTILS <-> %TEMP%\\Si Jalo )\n") +
                              getExpandedPath("Si o %MYDOCUMENTS%TAPI.DLL no? %IBMTOOLS%DRIVERS\\UTILITY\\W98UTILS <-> %TEMPe%\\Si Jalo ;)\n") +
                              getExpandedPath("%ALLUSERS%TAPI.DLL Por que?%IBMTOOLS%DRIVERS\\UTILITY\\W98UTILS <-> %ComSpec%%TEMP%\n") +
                              getExpandedPath("Si %WINDOWS%\\TAPI.DLL Ahi esta %PACKAGEPATH% <=> %SWDISTAPP%"));
            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-Per2 Changes Begin 2nd Check-o-o-o-o-o-o-o-o-\n");
            // Trim removes each \n\r suffix, so the returned strings are joined here without line
            // breaks, although getExpandedPath also prints each one on its own line.
            Console.WriteLine(getExpandedPath("%WINDOWS%\\TAPI.DLL\n\r") +
                              getExpandedPath("%WINDOWS%TAPI.DLL\n\r") +
                              getExpandedPath("%MYDOCUMENTS%\\desktop\n\r") +
                              getExpandedPath("%MYDOCUMENTS%desktop\n\r") +
                              getExpandedPath("%IBMTOOLS%\\DRIVERS\\UTILITY\\W98UTILS\n\r") +
                              getExpandedPath("%IBMTOOLS%DRIVERS\\UTILITY\\W98UTILS\n\r") +
                              getExpandedPath("%ALLUSERS%\\Just Do It!!!\n\r") +
                              getExpandedPath("%ALLUSERS%Just Do It!!!\n\r") +
                              getExpandedPath("%SYSTEM%\\It's Working =)\n\r") +
                              getExpandedPath("%SYSTEM%It's Working =)\n\r") +
                              getExpandedPath("%TEMP%\\Si Jalo ;)\n\r") +
                              getExpandedPath("%TEMP%Si Jalo ;)\n\r") +
                              getExpandedPath("%PACKAGEPATH%\\Funciona!!! ;)\n\r") +
                              getExpandedPath("%PACKAGEPATH%Funciona!!! ;)\n\r") +
                              getExpandedPath("%DESKTOP%\\Funciona!!! ;)\n\r") +
                              getExpandedPath("%DESKTOP%Funciona!!! ;)\n\r") +
                              getExpandedPath("%PROGRAMFILES%\\Funciona!!! ;)\n\r") +
                              getExpandedPath("%PROGRAMFILES%Funciona!!! ;)\n\r") +
                              getExpandedPath("%PROGRAMS%\\Funciona!!! ;)\n\r") +
                              getExpandedPath("%PROGRAMS%Funciona!!! ;)\n\r") +
                              getExpandedPath("%SWDISTAPP%\\Funciona!!! ;)\n\r") +
                              getExpandedPath("%SWDISTAPP%Funciona!!! ;)\n\r") +
                              getExpandedPath("%STARTUP%\\Funciona!!! ;)\n\r") +
                              getExpandedPath("%STARTUP%Funciona!!! ;)"));
            Console.WriteLine("\n-o-o-o-o-o-o-o-o-o-Per2 Changes End-o-o-o-o-o-o-o-o-\n");
            Console.WriteLine(getExpandedPath("Si %WINDOWS%\\TAPI.DLL Ahi esta %PACKAGEPATH%\\Doble <=> %SWDISTAPP%\\Doble"));

            // Keeps the console open until Enter is pressed.
            Console.ReadLine();
        }
	}
}
