using System;

namespace Telrevex
{
	/// <summary>
	/// A server could not be connected to: its login was refused or cancelled.
	/// </summary>
	public class ConnectException : Exception
	{
		public ConnectException(string message) : base(message)
		{
		}
	}
}
