/*
 * Holds a package id and version pair used as a value key: two instances are equal only when both
 * strings match exactly, the hash comes from the two strings joined, and the text form puts id and
 * version on separate lines.
 */
namespace Rendavan.Beans {
	using System;
	using System.Text;
	using System.Xml.Serialization;


	[Serializable]
	public class CoreqID {
		private string packageId;
		private string packageVersion; 
	
		public CoreqID() {}

		public string PackageId {
			get { return packageId; }
			set { packageId = value; }
		}

		public string PackageVersion {
			get { return packageVersion; }
			set { packageVersion = value; }
		}
		public override bool Equals(Object obj) {
			bool result = false;
			if (obj  is CoreqID) {
				CoreqID toCompare = (CoreqID) obj;
				result = String.Equals(toCompare.PackageId, this.PackageId) && String.Equals(toCompare.PackageVersion, this.PackageVersion);
			}

			return result;
		}

		public override int GetHashCode() {
			// Concatenation treats a null part as empty, so an instance with no id and no version
			// hashes without throwing.
			string stringToHash = this.PackageId + this.PackageVersion;
			return stringToHash.GetHashCode();
		}
		public override string ToString() {
			StringBuilder output = new StringBuilder();
			output.Append(packageId);
			output.Append(Environment.NewLine);
			output.Append(packageVersion);
			return output.ToString();
		}
	}
}
