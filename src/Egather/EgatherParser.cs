using System;
using System.IO;
using System.Xml;

namespace Rendavan.Egather
{
	/// <summary>
	/// The facts of this machine from the gatherer's XML file:
	/// &lt;SystemInformation&gt; with MTM, OS, OSLanguage, OSServiceLevel, SystemVendor and
	/// AddRemovePrograms/ProductCode elements.
	/// </summary>
	public class EgatherParser
	{
		private XmlElement facts;

		public EgatherParser(string xmlFile)
		{
			XmlDocument document= new XmlDocument();
			using(FileStream stream= File.OpenRead(xmlFile))
				document.Load(stream);
			facts= document.DocumentElement;
		}

		private string Fact(string name)
		{
			XmlElement fact= facts[name];
			return fact == null ? null : fact.InnerText;
		}

		/// <summary>The machine type and model.</summary>
		public string MTM { get{return Fact("MTM");} }
		public string OS { get{return Fact("OS");} }
		public string OSLanguage { get{return Fact("OSLanguage");} }
		public string OSServiceLevel { get{return Fact("OSServiceLevel");} }
		public string SystemVendor { get{return Fact("SystemVendor");} }

		public string[] AddRemoveProgramsProductCodes
		{
			get
			{
				XmlNodeList codes= facts.SelectNodes("AddRemovePrograms/ProductCode");
				string[] productCodes= new string[codes.Count];
				for(int i= 0; i < codes.Count; i++)
					productCodes[i]= codes[i].InnerText;
				return productCodes;
			}
		}
	}
}
