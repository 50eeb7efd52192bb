/*
 * Defines an exception type whose three constructors pass their arguments unchanged to
 * System.Exception, adding no fields or behavior.
 */
namespace Rendavan.Environment
{

	/// <summary>
	/// Summary description for EnvManShutDownException.
	/// </summary>
	public class EnvManShutDownException: System.Exception
	{
		public EnvManShutDownException() : base() {}
		public EnvManShutDownException(string message) : base(message) {}
		/// <summary>
		/// The cause becomes InnerException, so the original failure stays visible to catchers.
		/// </summary>
		public EnvManShutDownException(string message, System.Exception cause) : base(message, cause) {}
	}
}
