namespace Rendavan.Sdk.Event
{
	/// <summary>
	/// The progress of a task: its overall percentage and the event of its current process.
	/// </summary>
	public class TaskEvent
	{
		private int progress;
		private ProcessEvent processEvent;

		public TaskEvent()
		{
		}

		public int Progress
		{
			get{ return this.progress; }
			set{ this.progress = value; }
		}

		public ProcessEvent Event
		{
			get{ return this.processEvent; }
			set{ this.processEvent = value; }
		}
	}
}
