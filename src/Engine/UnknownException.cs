/*
 * Exception with an optional message and inner cause, adding no members of its own to Exception.
 */
using System;

namespace Rendavan.Engine
{
	/// <summary>
	/// Summary description for UnknownException.
	/// </summary>
	public class UnknownException : Exception
	{
		public UnknownException() : base() {}

		public UnknownException(String msg) : base(msg){}

		public UnknownException(String msg,Exception inner) : base(msg,inner){}
	}
}
