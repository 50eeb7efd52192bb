/*
 * Exception with an optional message and inner cause, adding nothing to Exception; adding an
 * update throws it when the update's status is not CANDIDATE.
 */
using System;

namespace Rendavan.Engine.DataBaseExceptions
{
	/// <summary>
	/// Summary description for UpdateStatusNotSupportedException.
	/// </summary>
	public class UpdateStatusNotSupportedException:Exception
	{
		public UpdateStatusNotSupportedException():base() {}

		public UpdateStatusNotSupportedException(String msg) : base(msg){}

		public UpdateStatusNotSupportedException(String msg,Exception inner) : base(msg,inner){}

	}
}
