/*
 * Raised when a package's extract command cannot be run or exits with an error; each constructor
 * only forwards to ApplicationException.
 */
using System;

namespace Rendavan.GenericPackageInstaller
{
	/// <summary>
	/// Summary description for ExtractCommandExecutionExeption.
	/// </summary>
	public class ExtractCommandExecutionExeption : ApplicationException
	{
		public ExtractCommandExecutionExeption() : base()
		{}

        public ExtractCommandExecutionExeption(string str ) : base(str)
		{}
		
		public ExtractCommandExecutionExeption(string str, Exception exc) : base(str, exc)
		{}
	}
}
