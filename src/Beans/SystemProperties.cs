/*
 * Plain holder for three system values (Os, OsLanguage and Mtm), each null until assigned, with no
 * behaviour beyond get and set.
 */
namespace Rendavan.Beans
{
	using System;


	using Telrevex.XmlPackageProcessor;
	using Telrevex.FileDownloader;
	using Rendavan.Environment;
	using Rendavan.Gur;

	public class SystemProperties {
		private String os = null;
		private String osLanguage = null;
		private String mtm = null;
	
		public SystemProperties() {
		}



		public String Os {
			get {
				return os;
			}
			set {
				this.os = value;
			}
		}

		public String OsLanguage {
			get {
				return osLanguage;
			}
			set {
				this.osLanguage = value;
			}
		}

		public String Mtm {
			get {
				return mtm;
			}
			set {
				this.mtm = value;
			}
		}
	}
}
