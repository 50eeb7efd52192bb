namespace Rendavan.Sdk.Event
{
	/// <summary>
	/// Summary description for CommonProcessEvent.
	/// </summary>
	public class CommonProcessEvent : AbstractEvent
	{
		public CommonProcessEvent(){
			
		}
	}
}
