using System;

namespace Rendavan.Sdk.Exceptions
{
	/// <summary>
	/// Another instance of the application holds the SDK.
	/// </summary>
	public class AnotherInstanceRunningException : Exception
	{
		public AnotherInstanceRunningException(string message) : base(message)
		{
		}
	}
}
