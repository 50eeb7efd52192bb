using System;
using System.IO;
using Microsoft.Win32;
using Rendavan.Environment;
using Rendavan.Util.Log;
using Telrevex.Commonscheduler;

namespace Rendavan.Commonscheduler
{

	/// <summary>
	/// Summary description for SchedulerManager.
	/// </summary>
	public class SchedulerManager
	{
		/// <summary>
		/// Name under which the schedule is stored by SchedulerParser.
		/// </summary>
		private const string APPLICATION_NAME = "System Update";
		private const string EXECUTABLE = "rendavan.exe";
		/// <summary>
		/// Combined with the chosen search mode and action, this gives for example "/CM -search R
		/// -action LIST -scheduler".
		/// </summary>
		private const string SEARCH_PARAMETER = "/CM -search ";
		private const string ACTION_PARAMETER = " -action ";

		//Validation of the extremes
		private const int MIN_HOUR_VALUE   = 0;
		private const int MAX_HOUR_VALUE   = 23;
		private const int MIN_MINUTE_VALUE = 0;
		private const int MAX_MINUTE_VALUE = 60;
		private const int MIN_DAY_VALUE    = 1;
		/// <summary>
		/// Days above 28 are rejected, so a monthly run falls on a date that exists in every month.
		/// </summary>
		private const int MAX_DAY_VALUE    = 28;
		private const int MIN_DAY_OF_WEEK_VALUE = 0;
		private const int MAX_DAY_OF_WEEK_VALUE = 6;

		private const string TASK = "Task";

		//Instances
		private RendavanLogger logger = RendavanLogger.Instance;
		private EnvironmentManager em = EnvironmentManager.Instance;

		//Variable Declaration
        private string task = "";
        private string taskParameters = "";
        private string mode = "";
        private string dayOfTheMonth = "";
        private string dayOfTheWeek = "";
        private string hour = "";
        private string minute = "0";
        private string numMinutes = "1";
        private string wakeFromSuspendHibernate = "0"; 
        private string pre = "";
        private string preParameters = "";
        private string preShow = "1";
        private string post = "";
        private string postParameters = "";
        private string postShow = "1";
        private string taskShow = "1";
        private string cPUPriority = "3";
        private string minDaysBetweenExecution = "0";
        private string lastRunTimeHigh = "0";
        private string lastRunTimeLow = "0";
        private string nextRunTimeHigh = "0";
        private string nextRunTimeLow = "0";
        private string preRunAsUser = "0";
        private string runAsUser = "1"; 
        private string postRunAsUser = "0"; 
        private string schedulerPath = "";
        private string schedulerAbility = "";

		//Singleton pattern Initialization
		private static SchedulerManager instance = null;

		//Enums
		private enum daysOfTheWeek : int
			{
				SUNDAY = 0,
				MONDAY = 1,
				TUESDAY = 2,
				WEDNESDAY = 3,
				THURSDAY = 4,
				FRIDAY = 5,
				SATURDAY = 6
			}

		private enum modeValues : int
			{
				/// <summary>
				/// Numeric codes written for the schedule mode; the names are compared against the
				/// upper-cased setting.
				/// </summary>
				WEEKLY = 4,
				MONTHLY = 8
			}
		//End of enums

		/// <summary>
		/// Constructor of SchedulerManager.cs
		/// </summary>
		private SchedulerManager()
		{
			this.SchedulerPathAndParameters();
		}

		/// <summary>
		/// Builds the executable path and its arguments from the environment. Throws
		/// SchedulerException for any search mode or notify option not listed, so constructing the
		/// singleton can fail.
		/// </summary>
		private void SchedulerPathAndParameters()
		{
			string path = Rendavan.Environment.EnvironmentManager.InstallDirectory;
			// The install directory is joined with no separator, so it must already end with one.
			task = path + EXECUTABLE;
			string searchMode = "";
			string action = "";

            if (em.SchedulerSearchMode.Equals("RECOMMENDED"))
                searchMode = "R";
            else if (em.SchedulerSearchMode.Equals("CRITICAL"))
                searchMode = "C";
            else
                throw new SchedulerException("Error saving Scheduler values!");

			if(em.SchedulerNotifyOptions.Equals("NOTIFY"))
				action = "LIST";
			else if(em.SchedulerNotifyOptions.Equals("DOWNLOAD"))
				action = "DOWNLOAD";
			else if(em.SchedulerNotifyOptions.Equals("DOWNLOADANDINSTALL"))
				action = "INSTALL";
			else
                throw new SchedulerException("Error saving Scheduler values!");

			taskParameters = SEARCH_PARAMETER + searchMode + ACTION_PARAMETER + action + " -scheduler";
		}

		#region Properties
		/// <summary>
		/// Get the instance
		/// </summary>
		public static SchedulerManager Instance 
		{
			get
			{
				if (instance == null)
				{
					//Generates a new instance of the singleton pattern
					instance = new SchedulerManager();
				}
				return instance;
			}
		}
		#endregion

		/// <summary>
		/// Method ValidateMode
		/// This method will validate if the value sent to the 'mode' variable is valid.
		/// </summary>
		private void ValidateMode()
		{
			// A fixed en-US culture makes upper-casing behave the same under every system
			// language.
			if(mode.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(modeValues.WEEKLY.ToString()))
			{
				mode = ((int)modeValues.WEEKLY).ToString();
			}
			else if(mode.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(modeValues.MONTHLY.ToString()))
			{
				mode = ((int)modeValues.MONTHLY).ToString();
			}
			else
			{
                logger.Severe("Scheduler Invalid Value! - ValidateMode");
				throw new FormatException("Scheduler Invalid Value! - " + mode + " is not a valid value");
			}
		}

		/// <summary>
		/// Method ConvertDayOfWeek
		/// This method will validate if the value sent to the 'dayOfTheWeek' variable is valid.
		/// </summary>
		private void ConvertDayOfWeek()
		{
			if(dayOfTheWeek.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(daysOfTheWeek.SUNDAY.ToString()))
			{
				dayOfTheWeek = ((int)daysOfTheWeek.SUNDAY).ToString();
			}
			else if(dayOfTheWeek.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(daysOfTheWeek.MONDAY.ToString()))
			{
				dayOfTheWeek = ((int)daysOfTheWeek.MONDAY).ToString();
			}
			else if(dayOfTheWeek.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(daysOfTheWeek.TUESDAY.ToString()))
			{
				dayOfTheWeek = ((int)daysOfTheWeek.TUESDAY).ToString();
			}
			else if(dayOfTheWeek.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(daysOfTheWeek.WEDNESDAY.ToString()))
			{
				dayOfTheWeek = ((int)daysOfTheWeek.WEDNESDAY).ToString();
			}
			else if(dayOfTheWeek.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(daysOfTheWeek.THURSDAY.ToString()))
			{
				dayOfTheWeek = ((int)daysOfTheWeek.THURSDAY).ToString();
			}
			else if(dayOfTheWeek.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(daysOfTheWeek.FRIDAY.ToString()))
			{
				dayOfTheWeek = ((int)daysOfTheWeek.FRIDAY).ToString();
			}
			else if(dayOfTheWeek.ToUpper(new System.Globalization.CultureInfo("en-US", false)).Equals(daysOfTheWeek.SATURDAY.ToString()))
			{
				dayOfTheWeek = ((int)daysOfTheWeek.SATURDAY).ToString();
			}
			else
			{
                logger.Severe("Scheduler Invalid Value! - ConvertDayOfWeek");
				throw new FormatException("Scheduler Invalid Value! - " + dayOfTheWeek + " is not a valid value");
			}
		}

		/// <summary>
		/// Method ValidateRange
		/// This method will validate if a variable is on a certain range determinated by min and max.
		/// </summary>
		/// <param name="val">Value</param>
		/// <param name="min">Min Limit</param>
		/// <param name="max">Max Limit</param>
		/// <returns></returns>
		private bool ValidateRange(string val, int min, int max)
		{
			int temp = 0;
			
			try
			{
				temp = Int32.Parse(val);
				if(temp < min || temp > max)
					return false;
			}
			catch(Exception)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Method DetermineWeekOrMonth
		/// This method will determinate the user selection between Month and Week.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		private bool DetermineWeekOrMonth(string val)
		{
			//Called from conditional to determinate Week or Month
			int temp = 0;

			try
			{
				temp = Int32.Parse(val);
			}
			catch(Exception)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Method Validate
		/// This method controlls the process of validation.
		/// </summary>
		private void Validate()
		{
			this.ValidateMode();
			
			//Determines if selection is week or month
			if(this.DetermineWeekOrMonth(dayOfTheMonth))
			{
				if(!this.ValidateRange(dayOfTheMonth, MIN_DAY_VALUE, MAX_DAY_VALUE))
                {
                    logger.Severe("Scheduler Invalid Value!");
					throw new FormatException("Scheduler Invalid Value! - " + dayOfTheMonth + " is not in the range of " + MIN_DAY_VALUE + " and " + MAX_DAY_VALUE);
                }

				//dayOfTheWeek is set to default on 0 (Sunday) so it is never empty
				dayOfTheWeek = "0";
			}
			else
			{
				dayOfTheMonth = "0";
				
				this.ConvertDayOfWeek();
				if(!this.ValidateRange(dayOfTheWeek, MIN_DAY_OF_WEEK_VALUE, MAX_DAY_OF_WEEK_VALUE))
                {
                    logger.Severe("Scheduler Invalid Value!");
					throw new FormatException("Scheduler Invalid Value! - " + dayOfTheWeek + " is not in the range of " + MIN_DAY_OF_WEEK_VALUE + " and " + MAX_DAY_OF_WEEK_VALUE);
                }
			}

			//Validates the Run At Hour time.
			if(!this.ValidateRange(hour, MIN_HOUR_VALUE, MAX_HOUR_VALUE))
            {
                logger.Severe("Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - " + hour + " is not in the range of " + MIN_HOUR_VALUE + " and " + MAX_HOUR_VALUE);
            }
		}

        /// <summary>
        /// In case the save() fails, the scheduler is deactivated with the previous values
        /// </summary>
        public void SaveFirst()
        {
            try
            {
                this.Save();
            }
            catch (Exception)
            {
                this.em.SchedulerAbility = "NO";
                    
                logger.Info("The scheduler values in RENDAVAN's registry keys are invalid. The scheduler will be disabled");
                    
                try
                {
                    SchedulerParser sp = new SchedulerParser(APPLICATION_NAME);
                    sp.RegistryWrite(TASK, "");
                }                    
                catch (Exception)
                {
                    logger.Severe("WARNING - The scheduler was disabled but Common Scheduler still has the old values.");
                }
            }
        }
		
        /// <summary>
		/// Method Save()
		/// This method send all values to the SchedulerParser and sends them to the registry
		/// using the api.
        /// </summary>
		public void Save()
		{
            logger.Info("Scheduler Manager Starts...");
			
            logger.Info("Obtaining information from the Enviroment Manager...");
			mode = em.SchedulerFrecuency;
			dayOfTheMonth = em.SchedulerRunOn;
			dayOfTheWeek = em.SchedulerRunOn;
			hour = em.SchedulerRunAt;
            schedulerAbility = em.SchedulerAbility;
            schedulerPath = em.Path;
			
            try
			{
                // When disabled, the task is blanked and the argument strings are not rebuilt, so
                // the earlier taskParameters are still sent.
                if (schedulerAbility.Equals("NO"))
                    task = "";
                else
                    this.SchedulerPathAndParameters();
				
                //Log for the scheduler parser
                SchedulerParser.Logger = RendavanLogger.Instance.Logger;
				
                //Validation of the data using the extremes
                logger.Info("Validating Starts...");
                this.Validate();
                logger.Info("Validating Ends...");
				
				//Creates and instance of the SchedulerParser Class
				SchedulerParser sp = new SchedulerParser(APPLICATION_NAME);
				
                //Send the values to the SchedulerParser Class
				logger.Info("Sending Values to the SchedulerParser...");
                sp.SetValues(mode, dayOfTheMonth, dayOfTheWeek, hour, minute, numMinutes, wakeFromSuspendHibernate, pre, preParameters, preShow,
		            post, postParameters, postShow, task, taskParameters, taskShow, cPUPriority, 
		            minDaysBetweenExecution, lastRunTimeHigh, lastRunTimeLow, nextRunTimeHigh, nextRunTimeLow, preRunAsUser, 
		            runAsUser, postRunAsUser, schedulerAbility, schedulerPath);
				
                logger.Info("All values sent to SchedulerParser...");
                logger.Info("Scheduler Manager ends...");
            }
			catch(Exception)
			{
				throw new SchedulerException("Error saving Scheduler values!");
			}
        }
	}
}
