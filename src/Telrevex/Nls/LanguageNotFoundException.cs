using System;

namespace Telrevex.Nls
{
	/// <summary>
	/// No language with translated resources could be chosen.
	/// </summary>
	public class LanguageNotFoundException : Exception
	{
		public LanguageNotFoundException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
