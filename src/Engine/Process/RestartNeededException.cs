/*
 * Declares four exception types, RestartNeededException, EgatherException, HelloProcessException
 * and MappingInterfaceException, that add no members of their own. Each type only passes its
 * arguments to the matching System.Exception constructor: none, a message, or a message with an
 * inner exception.
 */
using System;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Exception is thrown when e.g. the gup should be updated
	/// </summary>
	public class RestartNeededException : System.Exception
	{
		public RestartNeededException()
		{
		}
		
		public RestartNeededException(string msg)
			: base(msg) 
		{
		}

		/// <summary>
		/// Passing the caught exception as inner keeps it reachable through InnerException, so the
		/// first cause and its stack trace survive when callers wrap and rethrow.
		/// </summary>
		public RestartNeededException(string msg, System.Exception inner)
			: base(msg, inner)
		{
		}
	}

	public class EgatherException : System.Exception
	{
		public EgatherException()
		{
		}
		
		public EgatherException(string msg)
			: base(msg) 
		{
		}

		public EgatherException(string msg, System.Exception inner)
			: base(msg, inner)
		{
		}
	}

	public class HelloProcessException : System.Exception
	{
		public HelloProcessException()
		{
		}
		
		public HelloProcessException(string msg)
			: base(msg) 
		{
		}

		public HelloProcessException(string msg, System.Exception inner)
			: base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Exception type that indicates problems with the mapping interface.
	/// </summary>
	public class MappingInterfaceException : Exception
	{
		public MappingInterfaceException()
		{
		}
		
		public MappingInterfaceException(string msg)
			: base(msg) 
		{
		}

		public MappingInterfaceException(string msg, Exception inner)
			: base(msg, inner)
		{
		}
	}
}
