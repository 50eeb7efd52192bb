using System;

namespace Rendavan.Egather.Exceptions
{
	/// <summary>
	/// The gatherer could not open or write its output file.
	/// </summary>
	public class EgatherIOException : Exception
	{
		public EgatherIOException(string message) : base(message) {}
	}

	/// <summary>
	/// The gatherer could not be run.
	/// </summary>
	public class EgatherRuntimeException : Exception
	{
		public EgatherRuntimeException(string message) : base(message) {}
	}

	/// <summary>
	/// The gatherer ended with an internal error.
	/// </summary>
	public class EgatherGeneralException : Exception
	{
		public EgatherGeneralException(string message) : base(message) {}
	}
}
