namespace Rendavan.Environment
{
	/// <summary>
	/// Summary description for EnvManRebootException.
	/// This error occured When Restart
	/// </summary>
	public class EnvManRebootException: System.Exception
	{
		/// <summary>
		/// Adds no members; only the type distinguishes it from EnvManShutDownException.
		/// </summary>
		public EnvManRebootException() : base() {}
		public EnvManRebootException(string message) : base(message) {}
		public EnvManRebootException(string message, System.Exception cause) : base(message, cause) {}
	}
}
