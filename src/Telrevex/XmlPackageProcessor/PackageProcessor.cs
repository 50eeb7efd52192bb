using System.IO;
using System.Xml;

namespace Telrevex.XmlPackageProcessor
{
	/// <summary>
	/// Reads a package descriptor XML file into a PackageElement.
	/// </summary>
	public class PackageProcessor
	{
		private string file;
		private string schema;
		private PackageElement package;

		public string File
		{
			set{file= value;}
		}

		/// <summary>
		/// The schema of the descriptor's version; it is kept, not validated against.
		/// </summary>
		public string Schema
		{
			set{schema= value;}
		}

		public PackageElement Package
		{
			get{return package;}
		}

		public void LoadFromFile()
		{
			XmlDocument document= new XmlDocument();
			using(FileStream stream= System.IO.File.OpenRead(file))
				document.Load(stream);
			package= new PackageElement(document.DocumentElement);
		}
	}
}
