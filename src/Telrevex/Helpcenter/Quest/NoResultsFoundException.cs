using System;

namespace Telrevex.Helpcenter.Quest
{
	/// <summary>
	/// The update server offers no packages for this machine.
	/// </summary>
	public class NoResultsFoundException : Exception
	{
		public NoResultsFoundException(string message) : base(message)
		{
		}
	}
}
