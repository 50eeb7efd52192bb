/*
 * Exception with an optional message and inner cause, adding nothing to Exception; the update
 * lookup throws it when neither store holds the update.
 */
using System;

namespace Rendavan.Engine.DataBaseExceptions
{
	/// <summary>
	/// Summary description for UpdateNotFoundException.
	/// </summary>
	public class UpdateNotFoundException : Exception
	{
		public UpdateNotFoundException() : base() {}

		public UpdateNotFoundException(String msg) : base(msg){}

		public UpdateNotFoundException(String msg,Exception inner) : base(msg,inner){}

	}
}
