/*
 * Exception with an optional message and inner cause, adding no members of its own beyond
 * Exception.
 */
using System;

namespace Rendavan.Engine
{
	/// <summary>
	/// Summary description for UserCancelException.
	/// </summary>
	public class UserCancelException : Exception
	{
		public UserCancelException() : base() {}

		public UserCancelException(String msg) : base(msg){}

		public UserCancelException(String msg,Exception inner) : base(msg,inner){}
	}
}
