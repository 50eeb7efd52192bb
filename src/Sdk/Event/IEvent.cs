using System;

namespace Rendavan.Sdk.Event
{
	/// <summary>
	/// any realtime changes within the processes should be using IEvent interface
	/// </summary>
	public interface IEvent
	{
		/// <summary>
		/// percentage of progress
		/// </summary>
		int Progress
		{
			// A percentage, so the expected range is 0 to 100, though the setter itself does not
			// enforce it.
			get;
			set;
		}
		string ProcessName
		{
			get;
			set;
		}
		string GroupProcessName
		{
			get;
			set;
		}
	}
}
