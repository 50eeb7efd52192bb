using System;
using System.Collections;
using System.IO;
using Rendavan.Egather;
using Rendavan.Environment;
using Telrevex.XmlPackageProcessor;

namespace Rendavan.Gur
{
	/// <summary>
	/// Traces the rules of a descriptor (DetectInstall, Dependencies and SeverityOverride) as a
	/// tree of nodes, each marked with its own result, into logs\ApplicabilityRulesTrace.txt.
	/// </summary>
	public class GurDebugger
	{
		private const string TRACE_FILE= @"logs\ApplicabilityRulesTrace.txt";

		private EgatherParser parser;
		private Node rootNode;
		private Hashtable rules= new Hashtable();

		public GurDebugger(EgatherParser parser)
		{
			this.parser= parser;
		}

		public EgatherParser Parser
		{
			set{parser= value;}
		}

		public Node root
		{
			get{return rootNode;}
		}

		/// <summary>
		/// Builds the tree of the descriptor's rules: a son of the root for each section.
		/// </summary>
		public void Start(string xmlFileName)
		{
			PackageProcessor processor= new PackageProcessor();
			processor.File= xmlFileName;
			processor.LoadFromFile();
			PackageElement package= processor.Package;
			rootNode= new Node(xmlFileName, "Package");
			rules.Clear();
			AddSection(package.DetectInstall.ElementName, package.DetectInstall.Rule);
			AddSection(package.Dependencies.ElementName, package.Dependencies.Rule);
			if(package.SeverityOverride != null)
				AddSection(package.SeverityOverride.ElementName, package.SeverityOverride.Rule);
		}

		private void AddSection(string name, IRule rule)
		{
			Node section= new Node(name, "Section");
			if(rule != null)
				section.AddSon(AddRule(rule));
			rootNode.AddSon(section);
		}

		private Node AddRule(IRule rule)
		{
			Node node= new Node(rule.ElementName, rule.RuleType.ToString());
			rules[node]= rule;
			if(rule is ILogicalEnclosure)
			{
				foreach(IRule son in ((ILogicalEnclosure)rule).Rules)
					node.AddSon(AddRule(son));
			}
			else
				node.NodeValue= rule.ToString();
			return node;
		}

		/// <summary>
		/// Evaluates each rule below the node on its own and marks it with the result.
		/// </summary>
		public void EvaluateNode(Node node)
		{
			foreach(Node son in node.GetSons())
			{
				bool result= new RuleEvaluator(parser, null, false).EvaluateRule((IRule)rules[son]);
				son.Status= result;
				son.Eval= result.ToString();
				EvaluateNode(son);
			}
		}

		public void LogIt(string text)
		{
			string file= EnvironmentManager.InstallDirectory + TRACE_FILE;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.AppendAllText(file, text);
		}
	}
}
