using System;

namespace Telrevex.Commonscheduler
{
	/// <summary>
	/// The schedule of an application could not be saved.
	/// </summary>
	public class SchedulerException : Exception
	{
		public SchedulerException(string message) : base(message)
		{
		}
	}
}
