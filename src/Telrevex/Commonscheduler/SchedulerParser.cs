using System;
using Microsoft.Win32;
using Telrevex.Util.Log;

namespace Telrevex.Commonscheduler
{
	/// <summary>
	/// Writes an application's schedule into the Common Scheduler's registry area,
	/// HKEY_LOCAL_MACHINE\Software\Evritra\Scheduler\&lt;application&gt;, where the Common Scheduler
	/// reads the task it runs and when.
	/// </summary>
	public class SchedulerParser
	{
		private const string SCHEDULER_KEY= @"Software\Evritra\Scheduler\";
		private static Logger logger;
		private string applicationName;

		public SchedulerParser(string applicationName)
		{
			this.applicationName= applicationName;
		}

		/// <summary>
		/// The log the parser writes to; none when null.
		/// </summary>
		public static Logger Logger
		{
			set { logger= value; }
		}

		/// <summary>
		/// Writes one value of the application's schedule.
		/// </summary>
		public void RegistryWrite(string name, string value)
		{
			using(RegistryKey key= Registry.LocalMachine.CreateSubKey(SCHEDULER_KEY + applicationName))
				key.SetValue(name, value);
			if(logger != null)
				logger.Log(Level.DEBUG, "Scheduler value " + applicationName + "\\" + name + " = " + value);
		}

		/// <summary>
		/// Writes the whole schedule of the application.
		/// </summary>
		public void SetValues(string mode, string dayOfTheMonth, string dayOfTheWeek, string hour, string minute, string numMinutes, string wakeFromSuspendHibernate, string pre, string preParameters, string preShow, string post, string postParameters, string postShow, string task, string taskParameters, string taskShow, string cPUPriority, string minDaysBetweenExecution, string lastRunTimeHigh, string lastRunTimeLow, string nextRunTimeHigh, string nextRunTimeLow, string preRunAsUser, string runAsUser, string postRunAsUser, string schedulerAbility, string schedulerPath)
		{
			string[] names= { "Mode", "DayOfTheMonth", "DayOfTheWeek", "Hour", "Minute", "NumMinutes", "WakeFromSuspendHibernate", "Pre", "PreParameters", "PreShow", "Post", "PostParameters", "PostShow", "Task", "TaskParameters", "TaskShow", "CPUPriority", "MinDaysBetweenExecution", "LastRunTimeHigh", "LastRunTimeLow", "NextRunTimeHigh", "NextRunTimeLow", "PreRunAsUser", "RunAsUser", "PostRunAsUser", "SchedulerAbility", "SchedulerPath" };
			string[] values= { mode, dayOfTheMonth, dayOfTheWeek, hour, minute, numMinutes, wakeFromSuspendHibernate, pre, preParameters, preShow, post, postParameters, postShow, task, taskParameters, taskShow, cPUPriority, minDaysBetweenExecution, lastRunTimeHigh, lastRunTimeLow, nextRunTimeHigh, nextRunTimeLow, preRunAsUser, runAsUser, postRunAsUser, schedulerAbility, schedulerPath };
			for(int i= 0; i < names.Length; i++)
				RegistryWrite(names[i], values[i] == null ? "" : values[i]);
		}
	}
}
