using System;

namespace Rendavan.Gur
{
	/// <summary>
	/// A GUR2 could not be created for a package.
	/// </summary>
	public class GurException : Exception
	{
		public GurException(string message) : base(message)
		{
		}
	}
}
