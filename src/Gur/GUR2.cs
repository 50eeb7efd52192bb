using System;
using System.Collections;
using System.IO;

using Rendavan.Beans;
using Rendavan.Egather;
using Rendavan.Environment;
using Rendavan.Util.Log;
using Telrevex.Util.Log;
using Telrevex.XmlPackageProcessor;

namespace Rendavan.Gur
{
	public class GUR2
	{
		/// <summary>
		/// Logger.
		/// </summary>
		private static RendavanLogger logger = RendavanLogger.Instance;

		private EgatherParser egatherParser;  // Server facts for egatherer
		private PackageProcessor processor = new PackageProcessor();  // XmlPackageProcessor
		private PackageElement package;  // parsed PackageProcessor
		private string applicationID;  // Application id for filtering
		private CoreqID[] coreqIDs;  // installed pkgs
		private EnvironmentManager em = null;
		private GurDebugger debugger;
		private Hashtable parentCoreqs = new Hashtable();
		/// <summary>
		/// Default constructor.
		/// </summary>
		public GUR2()
		{
			// Starts empty so the rule evaluator never receives a null co-requisite array.
			coreqIDs = new CoreqID[0];
			em = EnvironmentManager.Instance;
			// The debugger is built while egatherParser is still null; each evaluation assigns the
			// current parser to it before tracing.
			if (em.DebugEnable.Equals("YES")) debugger = new GurDebugger(GetEgatherParser());
		}
		/// <summary>
		/// Sets the GUR's Egather parser pointer.This parser will contain 
		/// bindings for the specific GUR instance
		/// </summary>
		/// <param name="parser"> the egather parser</param>
		public void SetEGathererParser(EgatherParser parser)
		{
			// Null is rejected here because every RuleEvaluator is built from this parser.
			if (parser == null)
				throw new NullReferenceException("Parser cannot be null");
			egatherParser = parser;
		}
		/// <summary>
		/// Gets the EGather parser pointer.  This parser will contain 
		/// bindings for the specific GUR instance
		/// </summary>
		/// <returns> the EGather parser</returns>
		public EgatherParser GetEgatherParser()
		{
			return egatherParser;
		}
		/// <summary>
		/// Sets the XML desciptor for the GUR.
		/// </summary>
		/// <param name="ud">the descriptor</param>
		public void SetXmlDescriptor(Update ud)
		{
			processor.File = ud.FileName ;
			processor.LoadFromFile();
			package = processor.Package;

			// Start the debugger
			if (em.DebugEnable.Equals("YES")) debugger.Start(ud.FileName);
		}
		/// <summary>
		/// Sets the applicaton ID for filtering
		/// </summary>
		/// <param name="applicationID">string representing EServer 
		/// application id</param>
		public void SetApplicationID(string applicationID)
		{
			this.applicationID = applicationID;
		}
		/// <summary>
		/// Get applicaton ID
		/// </summary>
		/// <returns>string representing EServer application id</returns>
		public string GetApplicationID()
		{
			return applicationID;
		}
		/// <summary>
		/// Returns whether this GUR is applicable to the current 
		/// applicatonID or not .  If the applicationID is 
		/// null or equal to options in TargetApps Element
		/// then true is returned.  
		/// </summary>
		/// <returns> true if filtering isnt on or if the filter applies</returns>
		private bool IsApplicableApplicationId() 
		{
			bool isApplicable = false;
			// A null application ID turns filtering off, so every package applies.
			if (applicationID != null) 
			{
				logger.Logger.Log(Level.DEBUG, "Application ID filter is on. App id: " + applicationID);
				try
				{
					// Matching is exact and case-sensitive; the first equal name stops the search.
					foreach (string s in package.TargetApps.Names)
					{
						isApplicable = s.Equals(applicationID);
						if (isApplicable) break;
					}
				}
				catch
				{
					// Any failure reading the target apps, such as a missing TargetApps element,
					// makes the package not applicable.
					isApplicable = false;
				}
			}
			else 
			{
				logger.Logger.Log(Level.DEBUG, "Application ID filter is off. ");
				isApplicable = true;
			}
			return isApplicable;
		}
		/// <summary>
		/// Sets coreqIDs that are currently installed.. if 
		/// null, no coreqs exist
		/// </summary>
		/// <param name="coreqIDs">array of coreqIDs</param>
		public void SetCoreqIDs(CoreqID[] coreqIDs) 
		{
			// Null is normalised to an empty array, keeping the "no co-requisites" case uniform.
			this.coreqIDs = (coreqIDs == null) ? new CoreqID[0] : coreqIDs;
		}
		/// <summary>
		/// Gets coreqids representing the installed PTFs
		/// </summary>
		/// <returns> array of coreqs</returns>
		public CoreqID[] GetCoreqIDs() 
		{
			return coreqIDs;
		}
		/// <summary>
		/// Evaluates the "detectInstall" section of the XML update descriptor
		/// </summary>
		/// <returns>true iff the rules specified in detect install are met.</returns>
		public bool EvaluateDetectInstall()
		{
			logger.Logger.Log(Level.DEBUG, "Evaluating rule");
			// Parent co-requisites are cleared on every evaluation, so GetParentUpdates reflects
			// only the most recent call and is empty after DetectInstall or SeverityOverride.
			parentCoreqs.Clear();
			bool result = false;
			// A package not aimed at this application reports true here, while SeverityOverride
			// and Dependencies report false in the same case.
			if (!IsApplicableApplicationId()) {
		result = true;
			}
			else
			{
				try
				{
					RuleEvaluator ev = new RuleEvaluator(egatherParser, coreqIDs, false);
					// DetectInstall is not null-checked; a missing section throws and the catch
					// below makes the result false.
					DetectInstallElement detectInst = package.DetectInstall;
					// If no detectInstall rules, the result is false
					bool hasDetectInstallRules = false;
					// An enclosure with zero child rules counts as no rules, and the result is
					// then false rather than evaluated.
					if (detectInst.Rule.RuleType == RuleType.LogicalEnclosure) {
						ILogicalEnclosure le = (ILogicalEnclosure) detectInst.Rule;
						hasDetectInstallRules = !le.Rules.Count.Equals(0);
					}
					else
						hasDetectInstallRules = !detectInst.Rule.Equals(null);
					if (hasDetectInstallRules)
						result = ev.EvaluateRule(detectInst);
					else
						result = false;
				}
				catch (Exception e)
				{
					logger.Logger.Log(Level.SEVERE, "Error evaluating rule", e);
					result = false;
				}
			}
			logger.Logger.Log(Level.DEBUG, "Rule result: " + result);
			if (em.DebugEnable.Equals("YES")) {
				debugger.Parser = GetEgatherParser();
				// Each child node has its own try so a failing trace of one node does not stop the
				// others or change the returned result.
				for (int i=0; i<debugger.root.GetSons().Length;i++) {
					try
					{
						if(debugger.root.GetSons()[i].Id.Equals("DetectInstall")) {
							debugger.EvaluateNode(debugger.root.GetSons()[i]);
							debugger.root.GetSons()[i].Status = result;
							debugger.root.GetSons()[i].Eval = result.ToString();
							string s = System.Environment.NewLine+"-" +debugger.root.Id+
								System.Environment.NewLine + debugger.root.GetSons()[i].SonsString(1,2);
							debugger.LogIt(s);
						}
					} catch (Exception ex) {
						logger.Severe("GurDebugger DetectInstall Exception!!!\n" + ex.Message + "\n" + ex.StackTrace);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Evaluates the "SeverityOverride" section of the XML update descriptor
		/// </summary>
		/// <returns>true iff the rules specified in SeverityOverride are met.</returns>
		public bool EvaluateSeverityOverride()
		{
			logger.Logger.Log(Level.DEBUG, "Evaluating rule");
			
			parentCoreqs.Clear();
			
			bool result = false;
			if (!IsApplicableApplicationId()) {
				result = false;
			}
			else
			{
				try
				{
					RuleEvaluator ev = new RuleEvaluator(egatherParser, coreqIDs, false);
					SeverityOverrideElement severityOverride = package.SeverityOverride;
					// If no SeverityOverride section, nothing needs to be done
					bool hasSeverityOverrideRules = false;
					// SeverityOverride is optional in the package; a missing section yields false.
					if (severityOverride == null) 
						hasSeverityOverrideRules =false;
					else {
						if (severityOverride.Rule.RuleType == 
							RuleType.LogicalEnclosure) {
							ILogicalEnclosure le = (ILogicalEnclosure)
								severityOverride.Rule;
							hasSeverityOverrideRules = !le.Rules.Count.Equals(0);
						}
						else
							hasSeverityOverrideRules = !severityOverride.Rule.Equals(null);
					}
					if (!hasSeverityOverrideRules)
					{
						logger.Logger.Log(Level.DEBUG, "There is no SeverityOverride rule");
						result = false;
					}
					else
						result = ev.EvaluateRule(severityOverride);
				}
				catch (Exception e)
				{
					logger.Logger.Log(Level.SEVERE, "Error evaluating rule", e);
					result = false;
				}
			}
			logger.Logger.Log(Level.DEBUG, "Rule result: " + result);
			if (em.DebugEnable.Equals("YES")) {
				debugger.Parser = GetEgatherParser();
				for (int i=0; i<debugger.root.GetSons().Length;i++) {
					try
					{
						if(debugger.root.GetSons()[i].Id.Equals("SeverityOverride")) {
							debugger.EvaluateNode(debugger.root.GetSons()[i]);
							debugger.root.GetSons()[i].Status = result;
							debugger.root.GetSons()[i].Eval = result.ToString();
							string s = System.Environment.NewLine+"-" +debugger.root.Id+
								System.Environment.NewLine + debugger.root.GetSons()[i].SonsString(1,2);
							debugger.LogIt(s);
						}
					} catch (Exception ex) {
						logger.Severe("GurDebugger SeverityOverride Exception!!!\n" + ex.Message + "\n" + ex.StackTrace);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Evaluates the "Dependencies" section of the XML update descriptor
		/// </summary>
		/// <returns>true iff the rules specified in Dependencies are met.</returns>
		public bool EvaluateDependencies(bool useCoreqs)
		{
			logger.Logger.Log(Level.DEBUG, "Evaluating rule");
			parentCoreqs.Clear();
			bool result = false;

			if (!IsApplicableApplicationId()) {
				result = false;
			}
			else
			{
				try
				{
					// Only the dependency evaluation honours useCoreqs; the other two always pass
					// false.
					RuleEvaluator ev = new RuleEvaluator(egatherParser, coreqIDs, useCoreqs); 
					DependenciesElement dependencies = package.Dependencies;
					result = ev.EvaluateRule(dependencies);
					// The parent list is copied before being enumerated into the table.
					ArrayList list = new ArrayList(ev.GetParentCoreqs());
					IEnumerator ie = list.GetEnumerator();
					while (ie.MoveNext())
						parentCoreqs.Add((CoreqID) ie.Current, null);
				}
				catch (Exception e)
				{
					logger.Logger.Log(Level.SEVERE, "Error evaluating rule", e);
					result = false;
				}
			}
			logger.Logger.Log(Level.DEBUG, "Rule result: " + result);
			// debugger stuff
			if (em.DebugEnable.Equals("YES")) {
				debugger.Parser = GetEgatherParser();
				try
				{
					// The guard sits after debugger.Parser is already assigned, so a null debugger
					// throws there and ends in the catch below.
					if(debugger != null) {
						for (int i=0; i<debugger.root.GetSons().Length;i++) {
							if(debugger.root.GetSons()[i].Id.Equals("Dependencies")) {
								debugger.EvaluateNode(debugger.root.GetSons()[i]);
								debugger.root.GetSons()[i].Status = result;
								debugger.root.GetSons()[i].Eval = result.ToString();
								string s = System.Environment.NewLine+"-" +debugger.root.Id+
									System.Environment.NewLine + debugger.root.GetSons()[i].SonsString(1,2);
								debugger.LogIt(s);
							}
						}
					}
				} catch (Exception ex) {
					logger.Severe("GurDebugger Dependecies Exception!!!\n" + ex.Message + "\n" + ex.StackTrace);
				}
			}
			return result;
		}
		/// <summary>
		/// after evaluating dependencies, return the parent coreqs
		/// 
		/// </summary>
		/// <returns></returns>
		public CoreqID[] GetParentUpdates()
		{
			// Keys are the CoreqIDs; values are always null.
			IDictionaryEnumerator e = parentCoreqs.GetEnumerator();
			CoreqID[] parents = new CoreqID[parentCoreqs.Count];
			// Hashtable order is unspecified, so callers get parents in no particular order.
			for (int i = 0; e.MoveNext(); i++)
				parents[i] = (CoreqID) e.Key;
            
			
			return parents; 
		}

		/// <summary>
		/// create a new gur 
		/// </summary>
		/// <param name="update">the update desciptor</param>
		/// <param name="applicationID">application id of this server</param>
		/// <returns>the new gru sans any transacion</returns>
		/// <remarks>
		/// I suggest that the program evaluate timestamp 
		/// dates before creatng the GUR Handle this exception.
		/// The only time this exception will be thrown is when
		/// 1.the GUR is created with invalidated regular 
		/// expressions in the xml descriptor.
		/// 2.There is an error in the egather resolution(binding) process.
		/// This is should only be thrown if the user attempts to 
		/// 'force' the install(disable timestamp analysis)
		/// </remarks>
		public static GUR2 CreateGur(Update update, 
			string applicationID,
			CoreqID[] coreqs)
		{
			GUR2 newGUR = new GUR2();
			try 
			{
				newGUR.SetApplicationID(applicationID);
				// The package is loaded directly rather than through SetXmlDescriptor, so the
				// debugger start below is repeated here.
				newGUR.processor.File = update.FileName;
				newGUR.processor.LoadFromFile();
				newGUR.package = newGUR.processor.Package;
				if(coreqs == null) coreqs = new CoreqID[0];
				newGUR.SetCoreqIDs(coreqs);
				// Facts come from the shared EgatherManager parser, so every GUR created here
				// evaluates against the same gathered data.
				newGUR.SetEGathererParser(EgatherManager.Egather);
				if (newGUR.em.DebugEnable.Equals("YES")) newGUR.debugger.Start(update.FileName);
			}
			catch (Exception e)
			{
				logger.Logger.Log(Level.SEVERE, "There was a problem creating the GUR2 object");
				// Only the inner stack trace is carried in the new exception; its message and type
				// are not.
				throw new GurException(e.StackTrace);
			}
			return newGUR;
		}
		/// <summary>
		/// To test it!
		/// </summary>
		/// <param name="args"></param>
		public static void Main(string[] args)
		{
			Update up = new Update("D:\\Test\\9d1z06us\\9d1z06usa_2_.xml");
			up.LocalPath = "D:\\Test\\9d1z06us\\9d1z06usa_2_.xml";
			CoreqID[] cids = new CoreqID[0];
			GUR2 gur = CreateGur(up, up.Id, cids);
			Console.WriteLine("Detect Install: " + gur.EvaluateDetectInstall());
			Console.WriteLine("Dependencies: " + gur.EvaluateDependencies(false));
			Console.WriteLine("Severity Override: " + gur.EvaluateSeverityOverride());
		}
	}
}
