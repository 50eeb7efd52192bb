namespace Telrevex.Util.Log
{
	/// <summary>
	/// Severity of a log message, from the most detailed to the most severe.
	/// </summary>
	public enum Level
	{
		DEBUG_LOW, DEBUG, FINE, INFO, WARNING, ERROR, SEVERE, FATAL
	}
}
