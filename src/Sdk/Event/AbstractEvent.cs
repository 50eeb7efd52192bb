/*
 * Base for event objects, such as CommonProcessEvent, that keeps the progress value, process name
 * and group process name behind plain get/set properties. It does no checks, so progress takes any
 * int and the names may be null.
 */
using System;

namespace Rendavan.Sdk.Event
{
	/// <summary>
	/// Summary description for AbstractEvent.
	/// </summary>
	public abstract class AbstractEvent : IEvent
	{
		private int progress;
		private string processName;
		private string groupProcessName;

		protected AbstractEvent()
		{
		}

		#region Properties

		public int Progress
		{
			get{ return this.progress; }

			set{ this.progress = value; }
		}

		public string ProcessName
		{
			get
			{
				return this.processName;
			}

			set
			{
				this.processName = value;
			}
		}

		public string GroupProcessName
		{
			get
			{
				return this.groupProcessName;
			}

			set
			{
				this.groupProcessName = value;
			}
		}
		#endregion
	}
}
