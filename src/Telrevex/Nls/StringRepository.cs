using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Telrevex.Nls
{
	/// <summary>
	/// The strings of a resource file, one "KEY=text" line each ('#' starts a comment line); a key
	/// it lacks is looked up in the fallback repository.
	/// </summary>
	public class StringRepository
	{
		private Hashtable strings= new Hashtable();
		private StringRepository fallback;

		public StringRepository(string file) : this(file, null)
		{
		}

		public StringRepository(string file, StringRepository fallback)
		{
			this.fallback= fallback;
			try
			{
				foreach(string line in File.ReadAllLines(file, Encoding.UTF8))
				{
					int separator= line.IndexOf('=');
					if(separator > 0 && !line.StartsWith("#"))
						strings[line.Substring(0, separator).Trim()]= line.Substring(separator + 1);
				}
			}
			catch(Exception e)
			{
				throw new ResourceNotLoadedException("The resource file " + file + " could not be loaded", e);
			}
		}

		/// <returns> the text of the key, or null when neither this nor the fallback holds it </returns>
		public string this[string key]
		{
			get
			{
				string text= (string)strings[key];
				if(text == null && fallback != null)
					return fallback[key];
				return text;
			}
		}

		public string GetString(string key)
		{
			return this[key];
		}
	}
}
