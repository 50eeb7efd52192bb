/*
 * Evaluates detection rules against the local machine, with each public static method returning
 * true or false. The rules are: run an external command and compare its exit code, match a file's
 * last-write day, compare a file's version string, check whether any of several files exists, and
 * find a co-requisite package by name plus version or level. Path arguments first go through
 * PathExpander.getExpandedPath, so %NAME% tokens are resolved before the file system is touched.
 * Version and level rules are handed to LevelVersionParser, and outcomes are logged at DEBUG_LOW
 * through the one shared static logger. Most methods return false for a null or empty path or name
 * instead of throwing.
 */
using System;
using System.IO;
using Telrevex.Util.Log;

namespace Rendavan.Gur
{
	public class NoEgatherDetectionMethods
	{
        /// <summary>
        /// Single logger instance shared by all methods; it is the only static field, so no other
        /// state carries over between evaluations.
        /// </summary>
        private static Rendavan.Util.Log.RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;

		// Method to evaluate an exe external detection method
		public static bool evalExternalDetection(string exeFile, int expectedReturnCode)
		{
            // The argument is a whole command line, not only a path: it is expanded, then split
            // into program and arguments by GetCmdArgs, and run with the current working
            // directory.
            if (exeFile == null)    return false;

            if (exeFile.Equals("")) return false;
            exeFile = PathExpander.getExpandedPath(exeFile);
            string cmd = "";
            string args = "";
            GetCmdArgs(exeFile, ref cmd, ref args);

			int returnCode = 0;
            // resultToReturn is only set inside the try, so when execution throws the method
            // returns false even if expectedReturnCode is 0, while the debug line still reports a
            // return code of 0.
            bool resultToReturn = false;
			try
			{
				// args arrives here as null when GetCmdArgs found nothing after the program;
				// otherwise it still begins with the space that separated it from the program.
				returnCode = Rendavan.Engine.WindowsServiceInstaller.ExecuteCommand(System.Environment.CurrentDirectory, cmd, args);
                resultToReturn = (returnCode == expectedReturnCode);
			}
			catch (Exception e)
			{
                logger.Logger.Log(Level.ERROR, "Problem executing external detection file", e);
			}

            logger.Logger.Log(Level.DEBUG_LOW, "ReturnCode: " + returnCode + " ExpectedReturnCodes: " + expectedReturnCode + " Result: " + resultToReturn);
            return resultToReturn;
		}

        /// <summary>
        /// Finds the shortest space-separated prefix of cmdLine that names an existing file, tried
        /// as given and with .exe and .com appended, so program paths containing spaces need no
        /// quotes. For C:\My Tools\run.exe /q, the prefix C:\My is tried and fails, then C:\My
        /// Tools\run.exe exists, so cmd becomes that text and args becomes " /q" with its leading
        /// space.
        /// </summary>
        private static void GetCmdArgs(string cmdLine, ref string cmd, ref string args)
        {
            char[] separator = new char[1];
            separator[0] = ' ';

            //Split the command line
            string[] aux = cmdLine.Split(separator);

            // cmd is rebuilt token by token; the space put back after each failed check restores
            // the original text, even for doubled spaces that split into empty tokens, so cmd
            // stays an exact prefix of cmdLine and its length can cut args off.
            cmd = "";
            foreach (string str in aux)
            {
                cmd += str;
                //Validate
                string possibleExe = string.Format("{0}.exe", cmd);
                string possibleCom = string.Format("{0}.com", cmd);
                System.Console.WriteLine("ComandLine: " + cmd);
                System.Console.WriteLine("Exe: " + possibleExe);
                System.Console.WriteLine("Com: " + possibleCom);
                // Relative names are checked against the current directory, so a bare program name
                // that is found only through the search path never matches here.
                if (File.Exists(cmd) || File.Exists(possibleExe) || File.Exists(possibleCom))
                {
                    break;
                }
                cmd += " ";
            }

            // When no prefix matched, cmd holds every token plus a trailing space, one character
            // longer than cmdLine, and args is null. When the match used the last token, the
            // lengths are equal and args is null as well.
            if (cmd.Length >= cmdLine.Length)
            {
                args = null;
            }
            else
            {
                args = cmdLine.Substring(cmd.Length);
            }
        }

        /// <summary>
        /// Starts cmd with a hidden window, blocks until it exits and returns its exit code. An
        /// exception from Start reaches the caller. An exception while waiting or reading the code
        /// is printed and 0 is returned, the same value as a real exit code of 0.
        /// </summary>
        private static int runCmd(string cmd, string sArgs)
        {           
            System.Diagnostics.Process process=new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo;
            // Null or empty arguments use the single-argument constructor so that no argument
            // string is passed at all.
            if (sArgs == null||sArgs=="")
                startInfo=new System.Diagnostics.ProcessStartInfo(cmd);
            else
                startInfo=new System.Diagnostics.ProcessStartInfo(cmd,sArgs);
			
            startInfo.WindowStyle=System.Diagnostics.ProcessWindowStyle.Hidden;
						
            process.StartInfo = startInfo;
			
      	    Console.WriteLine("\n\nFileName Path: {0}\n\n",process.StartInfo.FileName);

            process.Start();
            int extExitCode=0;
            
            try
            {
                // Wait for Exit
                while(!process.HasExited) 
                    process.WaitForExit();
                extExitCode = process.ExitCode;
                process.Close();
            }
            catch(Exception e)
            {
                Console.WriteLine("Exception: {0}",e.ToString());						
            }
            
            return extExitCode;
        }

		// Method to evaluate a File Date Validation
		public static bool evalFileDate(string filePath, string date, int timeZone)
		{
            // Returns false for a null or empty path or date, and when date splits into fewer than
            // three '-' parts, taken as year, month and day; parts after the third are ignored. A
            // non-numeric part or an impossible day makes Convert.ToInt32 or the DateTime
            // constructor throw, and that exception is not caught here.
            if (filePath == null)   return false;
            if (filePath.Equals("")) return false;
            if (date == null)       return false;
            if (date.Equals(""))    return false;

            FileInfo file = new FileInfo(PathExpander.getExpandedPath(filePath));			
			string[] dateParts = date.Split('-');
			int year = 0;
			int month = 0;
			int day = 0;

			bool resultToReturn = false;			

			if (dateParts.Length > 2)
			{
				year = Convert.ToInt32(dateParts[0]);
				month = Convert.ToInt32(dateParts[1]);
				day = Convert.ToInt32(dateParts[2]);
				DateTime compareDate = new DateTime(year, month, day);

				// timeZone is a whole-hour offset added to the UTC last-write time. A write at
				// 23:30 UTC with timeZone 2 becomes 01:30 of the next day and so matches the
				// following calendar date, while timeZone -6 gives 17:30 of the same day.
				TimeSpan compareTime = new TimeSpan(timeZone, 0, 0);
				DateTime fileDate = file.LastWriteTimeUtc.Add(compareTime);

				// Only the calendar day of the last-write time in the given time zone (hours from
				// UTC) is compared, never the time of day.
				if ((fileDate.Year == compareDate.Year) &&
                    (fileDate.Month == compareDate.Month) &&
                    (fileDate.Day == compareDate.Day))
					resultToReturn = true;

                // The logged file date is taken from the local-time LastWriteTime, not from the
                // offset value being compared, so it can show a different day than the one that
                // decided the result.
                logger.Logger.Log(Level.DEBUG_LOW, "\nFile Date:     " + file.LastWriteTime.Year + "-" +
                                          file.LastWriteTime.Month + "-" +
                                          file.LastWriteTime.Day + "\nCompare Date:  " +
                                          compareDate.Year + "-" + compareDate.Month + "-" + compareDate.Day +
                                          "\nResult: " + resultToReturn);
			}

			return resultToReturn;
		}

        //Method to evaluate fileVersion by version
        //@param file: file to get the version info
        //@param version: version to be compared with the file info
        //returns true or false depending on result of version comparison
        public static bool evalFileVersionByVersion(string file, string version)
        {
            // The expanded file must exist; otherwise the result is false and no version resource
            // is read. The rule itself is LevelVersionParser.parseVersion, given the expected
            // version first and the file's FileVersion second.
            if (file == null)   return false;
            if (file.Equals("")) return false;
            file = PathExpander.getExpandedPath(file);
            FileInfo fileInfo = new FileInfo(file);
            bool resultToReturn;

            if (fileInfo.Exists) {
                System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);

                //Print out File Version
                logger.Info("FileVersion: " + myFileVersionInfo.FileVersion);

                string fileVersion = myFileVersionInfo.FileVersion;
                resultToReturn = LevelVersionParser.parseVersion(version, fileVersion);
                logger.Logger.Log(Level.DEBUG_LOW, "File Version: " + fileVersion + ", Validate Version: " + version + "Result: " + resultToReturn);
            } else {
                resultToReturn=false;
                logger.Logger.Log(Level.DEBUG_LOW, "evalFileVersionByVersion is false because the file doesn't exist!!!");
            }    

            return resultToReturn;
        }

        //Method to evaluate file version by level
        //@param file: file to get the version info
        //@param version: version to be compared with the file info
        //returns true or false depending on result of level comparison
        public static bool evalFileVersionByLevel(string file, string version)
        {
            // Same flow as evalFileVersionByVersion, but the comparison goes through
            // LevelVersionParser.parseLevel; the value logged under the ProductVersion label, and
            // compared, is the FileVersion string.
            if (file == null) return false;
            if (file.Equals("")) return false;
            file = PathExpander.getExpandedPath(file);
            FileInfo fileInfo = new FileInfo(file);
            bool resultToReturn;
            
            if (fileInfo.Exists) {
                System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);
                
                //Print out product version
                logger.Info("ProductVersion: " + myFileVersionInfo.FileVersion);

                string fileVersion = myFileVersionInfo.FileVersion;
                resultToReturn = LevelVersionParser.parseLevel(version, fileVersion);
                logger.Logger.Log(Level.DEBUG_LOW, "File Version: " + fileVersion + ", Validate Version: " + version + ", Result: " + resultToReturn);
            } else {
                resultToReturn=false;
                logger.Logger.Log(Level.DEBUG_LOW, "evalFileVersionByLevel is false because the file doesn't exist!!!");
            }    

            return resultToReturn;
        }

        /// <summary>
        /// Returns true as soon as any listed file exists, so the entries act as alternatives, and
        /// an empty array returns false. The caller's array is changed in place: null entries
        /// become empty strings and are skipped by the check, and every other entry is replaced by
        /// its expanded path.
        /// </summary>
        public static bool evalFileExists(string[] files)
        {
            int i = 0;
            for (; i < files.Length; i++)
            {
                if (files[i] == null)
                    files[i] = "";
                else
                    files[i] = PathExpander.getExpandedPath(files[i]);
            }

            bool result = false;
            int existingFileCount = 0;
            FileInfo fileInfo;
            for (i = 0; i < files.Length; i++){
                if (!files[i].Equals("")){
                    fileInfo = new FileInfo(files[i]);

                    if (fileInfo.Exists)
                    {
                        existingFileCount++;
                        result = true;
                        logger.Logger.Log(Level.DEBUG_LOW, "File Exist?: " + files[i] + ", Result: " + true);
                        // Both setting i to the length and the break end the loop, so entries
                        // after the first existing file are neither checked nor logged.
                        i = files.Length; // To exit faster --- Optimization
                        break;
                    }
                    else
                    {
                        logger.Logger.Log(Level.DEBUG_LOW, "File Exist?: " + files[i] + ", Result: " + false);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Quotes each element and follows it with a comma and a newline, all inside braces: an
        /// array of a and b gives an opening brace, "a", a comma-newline, "b", a comma-newline and
        /// a closing brace. A null array gives the text null.
        /// </summary>
        private static string arrayTostring(object[] array){
            if (array == null)
                return "null";
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append("{");
            for (int i = 0; i < array.Length; i++){
                result.Append("\"" + array[i] + "\", \n");
            }
            result.Append("}");

            return result + "";
        }

        //Method to evaluate coreq by version
        //@param coreqName: name of the coreq to check
        //@param coreqVersion: version of the coreq to check
        //@param availableCoreqs: array of available coreqs in the computer
        //returns true or false depending on result of version comparison
        public static bool evalCoreqByVersion(string coreqName, string coreqVersion, Rendavan.Beans.CoreqID[] availableCoreqs)
        {
            // A match needs an entry whose PackageId equals coreqName exactly, case included, and
            // whose PackageVersion satisfies coreqVersion under parseVersion. The first such entry
            // ends the search, so among duplicate ids any one satisfying the version is enough. A
            // null list returns false, and a null element in it throws.
            bool result = false;
            string coreqString = "";

            if (coreqName == null) return false;
            if (coreqName.Equals("")) return false;

            if (availableCoreqs == null)
                return result;

            bool coreqNamesEqual;
            bool coreqVersionsEqual;
            
            int i = 0;
            for (; i < availableCoreqs.Length; i++){
                coreqNamesEqual = coreqName.Equals(availableCoreqs[i].PackageId);
                // parseVersion runs for every entry visited, including entries whose name does not
                // match, because it is called before the name is tested.
                coreqVersionsEqual = LevelVersionParser.parseVersion(coreqVersion, availableCoreqs[i].PackageVersion);
                if (coreqNamesEqual){
                    if (coreqVersionsEqual){
                        result = true;
                        // coreqString only ever holds the matched id, so the log shows an empty
                        // list of available coreqs whenever nothing matched.
                        coreqString = availableCoreqs[i].PackageId + "\n";
                        break;
                    }
                }
            }

            logger.Logger.Log(Level.DEBUG_LOW, "Evaluating coreq (By version). coreqName: " + coreqName + " coreqVersion " + coreqVersion
                + " \nAvailable coreqs: " + coreqString
                + "\n\n Coreq evaluation result: " + result);

            return result;
        }

        //Method to evaluate coreq by level
        //@param coreqName: name of the coreq to check
        //@param coreqLevel: level of the coreq to check
        //@param availableCoreqs: array of available coreqs in the computer
        //returns true or false depending on result of level comparison
        public static bool evalCoreqByLevel(string coreqName, string coreqLevel, Rendavan.Beans.CoreqID[] availableCoreqs)
        {
            // Same search as evalCoreqByVersion with LevelVersionParser.parseLevel as the
            // comparison; the level is written to the log under the coreqVersion label.
            bool result = false;
            string coreqString = "";

            if (coreqName == null) return false;
            if (coreqName.Equals("")) return false;

            if (availableCoreqs == null)
                return result;

            bool coreqNamesEqual;
            bool coreqVersionsEqual;

            int i = 0;
            for (; i < availableCoreqs.Length; i++){
                coreqNamesEqual = coreqName.Equals(availableCoreqs[i].PackageId);
                coreqVersionsEqual = LevelVersionParser.parseLevel(coreqLevel, availableCoreqs[i].PackageVersion);
                if (coreqNamesEqual){
                    if (coreqVersionsEqual){
                        result = true;
                        coreqString = availableCoreqs[i].PackageId + "\n";
                        break;
                    }
                }
            }

            logger.Logger.Log(Level.DEBUG_LOW, "Evaluating coreq (By level). coreqName: " + coreqName + " coreqVersion " + coreqLevel
                + " \nAvailable coreqs: " + coreqString
                + "\n\n Coreq evaluation result: " + result);

            return result;
        }
	}
}
