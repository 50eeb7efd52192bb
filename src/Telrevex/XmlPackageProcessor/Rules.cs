using System;
using System.Collections;
using System.Xml;

namespace Telrevex.XmlPackageProcessor
{
	public enum RuleType
	{
		LogicalEnclosure, RuleTypeBoolean, RuleTypeDetectionMethod
	}

	/// <summary>
	/// An element of a descriptor, known by its XML name.
	/// </summary>
	public interface IElement
	{
		string ElementName { get; }
	}

	public interface IRule : IElement
	{
		RuleType RuleType { get; }
	}

	public interface ILogicalEnclosure : IRule
	{
		RuleList Rules { get; }
	}

	[Serializable]
	public class RuleList : IEnumerable
	{
		private ArrayList rules= new ArrayList();

		/// <summary>
		/// The rules among the child elements of parent.
		/// </summary>
		public RuleList(XmlElement parent)
		{
			foreach(XmlElement child in Xml.Children(parent, null))
				rules.Add(Rules.Read(child));
		}

		public int Count { get{return rules.Count;} }

		public IEnumerator GetEnumerator()
		{
			return rules.GetEnumerator();
		}
	}

	/// <summary>
	/// Reads rule elements: And, Or and Not hold rules, _Coreq names a co-requisite, and any other
	/// element is a detection method.
	/// </summary>
	public class Rules
	{
		public static IRule Read(XmlElement e)
		{
			switch(e.Name)
			{
				case "And":
					return new AndElement(e);
				case "Or":
					return new OrElement(e);
				case "Not":
					return new NotElement(e);
				case "_Coreq":
					return new _CoreqElement(e);
				default:
					return new DetectionMethodElement(e);
			}
		}

		/// <summary>
		/// The one rule inside a section, or null when it is empty.
		/// </summary>
		public static IRule First(XmlElement section)
		{
			ArrayList children= Xml.Children(section, null);
			return children.Count == 0 ? null : Read((XmlElement)children[0]);
		}
	}

	[Serializable]
	public abstract class BooleanElement : ILogicalEnclosure
	{
		private string elementName;
		private RuleList rules;

		protected BooleanElement(XmlElement e)
		{
			elementName= e.Name;
			rules= new RuleList(e);
		}

		public string ElementName { get{return elementName;} }
		public RuleType RuleType { get{return RuleType.RuleTypeBoolean;} }
		public RuleList Rules { get{return rules;} }
	}

	[Serializable]
	public class AndElement : BooleanElement
	{
		public AndElement(XmlElement e) : base(e) {}
	}

	[Serializable]
	public class OrElement : BooleanElement
	{
		public OrElement(XmlElement e) : base(e) {}
	}

	[Serializable]
	public class NotElement : BooleanElement
	{
		public NotElement(XmlElement e) : base(e) {}
	}

	/// <summary>
	/// A detection method: its attributes and the texts of its child elements (such as Key,
	/// KeyName, Value, File, Version, Level, Pattern), or its own text.
	/// </summary>
	[Serializable]
	public class DetectionMethodElement : IRule
	{
		private string elementName;
		private string text;
		private Hashtable attributes= new Hashtable();
		private ArrayList names= new ArrayList();
		private ArrayList values= new ArrayList();

		public DetectionMethodElement(XmlElement e)
		{
			elementName= e.Name;
			foreach(XmlAttribute attribute in e.Attributes)
				attributes[attribute.Name]= attribute.Value;
			foreach(XmlElement child in Xml.Children(e, null))
			{
				names.Add(child.Name);
				values.Add(child.InnerText.Trim());
			}
			if(names.Count == 0)
				text= e.InnerText.Trim();
		}

		public string ElementName { get{return elementName;} }
		public RuleType RuleType { get{return RuleType.RuleTypeDetectionMethod;} }
		public string Text { get{return text;} }

		/// <summary>
		/// The attribute of that name, else the text of the first child of that name, else null.
		/// </summary>
		public string Get(string name)
		{
			if(attributes.ContainsKey(name))
				return (string)attributes[name];
			int i= names.IndexOf(name);
			return i < 0 ? null : (string)values[i];
		}

		/// <summary>
		/// The texts of all children of that name.
		/// </summary>
		public string[] GetAll(string name)
		{
			ArrayList all= new ArrayList();
			for(int i= 0; i < names.Count; i++)
				if((string)names[i] == name)
					all.Add(values[i]);
			return (string[])all.ToArray(typeof(string));
		}

		/// <summary>
		/// Its attributes and children as "name=text" pairs, or its own text.
		/// </summary>
		public override string ToString()
		{
			string description= text ?? "";
			foreach(DictionaryEntry attribute in attributes)
				description += " " + attribute.Key + "=" + attribute.Value;
			for(int i= 0; i < names.Count; i++)
				description += " " + names[i] + "=" + values[i];
			return description.Trim();
		}
	}

	/// <summary>
	/// A co-requisite: the package of that name, at a Version or a Level.
	/// </summary>
	[Serializable]
	public class _CoreqElement : DetectionMethodElement
	{
		public _CoreqElement(XmlElement e) : base(e) {}

		public string Name { get{return Get("name");} }
	}

	[Serializable]
	public class DetectInstallElement : IElement
	{
		private IRule rule;

		public DetectInstallElement(XmlElement e)
		{
			rule= Rules.First(e);
		}

		public string ElementName { get{return "DetectInstall";} }
		public IRule Rule { get{return rule;} }
	}

	/// <summary>
	/// A package without Dependencies depends on nothing: its rule is null.
	/// </summary>
	[Serializable]
	public class DependenciesElement : IElement
	{
		private IRule rule;

		public DependenciesElement(XmlElement e)
		{
			rule= Rules.First(e);
		}

		public string ElementName { get{return "Dependencies";} }
		public IRule Rule { get{return rule;} }
	}

	/// <summary>
	/// The severity a package takes when its rule holds.
	/// </summary>
	[Serializable]
	public class SeverityOverrideElement : IElement
	{
		private IRule rule;
		private SeverityType type;

		public SeverityOverrideElement(XmlElement e)
		{
			rule= Rules.First(e);
			type= Xml.Enum(Xml.Attribute(e, "type"), SeverityType.CRITICAL);
		}

		public string ElementName { get{return "SeverityOverride";} }
		public IRule Rule { get{return rule;} }
		public SeverityType Type { get{return type;} }
	}
}
