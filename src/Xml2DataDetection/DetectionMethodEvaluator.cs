/*
 * Each detection-method rule is dispatched by its element name to a registry check, a file or
 * external-program check, a co-requisite check against the offered co-requisites, or a comparison
 * with a fact the parser gathered. Arguments come from DetectionMethodElement: Get prefers an
 * attribute over the first child of that name, and GetAll collects every child of that name. The
 * parser and the co-requisite list are set once in the constructor and shared by every evaluation.
 * A name that no case knows is logged as a warning and counts as false.
 */
using System;
using Rendavan.Beans;
using Rendavan.Egather;
using Rendavan.Gur;
using Rendavan.Util.Log;
using Telrevex.Util.Log;
using Telrevex.XmlPackageProcessor;

namespace Rendavan.Xml2DataDetection
{
	/// <summary>
	/// Evaluates one detection method of a rule against this machine: the registry, the files
	/// (from the current directory, the package folder), an external detection program, the
	/// co-requisites offered and the gathered facts.
	/// </summary>
	public class DetectionMethodEvaluator
	{
		private static RendavanLogger logger= RendavanLogger.Instance;
		private EgatherParser parser;
		private CoreqID[] availableCoreqs;
		private RegistryDetectionMethods registry= new RegistryDetectionMethods();

		public DetectionMethodEvaluator(EgatherParser parser, CoreqID[] availableCoreqs)
		{
			this.parser= parser;
			this.availableCoreqs= availableCoreqs;
		}

		public bool EvalDetectionMethod(IRule rule)
		{
			// The cast throws InvalidCastException for And, Or or Not, so callers must pass only
			// detection methods; _Coreq passes because _CoreqElement derives from
			// DetectionMethodElement.
			DetectionMethodElement method= (DetectionMethodElement)rule;
			switch(rule.ElementName)
			{
				case "_RegistryKey":
					return registry.EvalRegistryKey(method.GetAll("Key"));
				case "_RegistryKeyValue":
					return EvalRegistryKeyValue(method);
				case "_FileExists":
					return NoEgatherDetectionMethods.evalFileExists(method.GetAll("File"));
				case "_FileVersion":
					// When both Level and Version are given, Level wins.
					if(method.Get("Level") != null)
						return NoEgatherDetectionMethods.evalFileVersionByLevel(method.Get("File"), method.Get("Level"));
					return NoEgatherDetectionMethods.evalFileVersionByVersion(method.Get("File"), method.Get("Version"));
				case "_FileDate":
					// A missing TimeZone counts as "0"; a non-numeric one makes Convert.ToInt32
					// throw FormatException.
					return NoEgatherDetectionMethods.evalFileDate(method.Get("File"), method.Get("Date"), Convert.ToInt32(method.Get("TimeZone") ?? "0"));
				case "_ExternalDetection":
					// Text is set only when the element has no child elements, so the program line
					// must be the element's own text.
					return NoEgatherDetectionMethods.evalExternalDetection(method.Text, Convert.ToInt32(method.Get("rc") ?? "0"));
				case "_Coreq":
					if(method.Get("Level") != null)
						return NoEgatherDetectionMethods.evalCoreqByLevel(method.Get("name"), method.Get("Level"), availableCoreqs);
					return NoEgatherDetectionMethods.evalCoreqByVersion(method.Get("name"), method.Get("Version"), availableCoreqs);
				case "_SupportedSystem":
					// Returns true at the first Pattern that matches the model; with no Pattern
					// children the result is false.
					foreach(string pattern in method.GetAll("Pattern"))
						if(LevelVersionParser.parseSupportedSystems(pattern, parser.MTM))
							return true;
					return false;
				case "_OSLang":
					return LevelVersionParser.parseOsLang(method.Text, parser.OSLanguage);
				case "_OS":
					return LevelVersionParser.parseLevel(method.Text, parser.OS);
			}
			// Every case above returns, so only unknown element names reach this point.
			logger.Logger.Log(Level.WARNING, "Unknown detection method: " + rule.ElementName);
			return false;
		}

		/// <summary>
		/// A value of the registry (Key, KeyName), by Level or Version pattern, else equal to Value
		/// read as the type attribute says: REG_SZ, REG_MULTI_SZ (one Value each), REG_DWORD or
		/// REG_BINARY (hex bytes, "01,ff").
		/// </summary>
		private bool EvalRegistryKeyValue(DetectionMethodElement method)
		{
			string key= method.Get("Key");
			string keyName= method.Get("KeyName");
			// The checks are tried in this order: Level, then Version, then a comparison with
			// Value typed by the type attribute.
			if(method.Get("Level") != null)
				return registry.EvalRegistryValueByLevel(key, keyName, method.Get("Level"));
			if(method.Get("Version") != null)
				return registry.EvalRegistryValueByVersion(key, keyName, method.Get("Version"));
			// With no type attribute or child, Get returns null and the default REG_SZ string
			// comparison is used.
			switch(method.Get("type"))
			{
				case "REG_MULTI_SZ":
					return registry.EvalRegistryKeyValueByValue(key, keyName, method.GetAll("Value"));
				case "REG_DWORD":
					// A missing Value gives 0, because Convert.ToInt32(null) returns 0; "16" gives
					// 16, and a hex text such as "0x10" throws.
					return registry.EvalRegistryKeyValueByValue(key, keyName, Convert.ToInt32(method.Get("Value")));
				case "REG_BINARY":
					// For example, "01, ff" splits into "01" and " ff", which after trimming
					// become the bytes 0x01 and 0xFF. A missing Value throws
					// NullReferenceException here.
					string[] hex= method.Get("Value").Split(',');
					byte[] bytes= new byte[hex.Length];
					for(int i= 0; i < hex.Length; i++)
						bytes[i]= Convert.ToByte(hex[i].Trim(), 16);
					return registry.EvalRegistryKeyValueByValue(key, keyName, bytes);
				default:
					return registry.EvalRegistryKeyValueByValue(key, keyName, method.Get("Value"));
			}
		}
	}
}
