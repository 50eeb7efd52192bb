/*
 * Decides which updates end up installed and which deferred, applying licence acceptance and
 * corequisite rules. The constructor turns each update into a Coreq keyed by package name plus
 * version and indexes the full set by that key, so every list resolves entries through the index
 * into alldetails and allupdateslist. ProcessUpdates must run before InstallDetails or
 * DeferDetails is read, since both stay null until then: it filters the install list by licence,
 * pulls in corequisites, does the same for the deferred list, then maps the surviving keys back to
 * Update objects. The walking table is shared by all recursive walks to stop corequisite cycles
 * and is emptied as each call returns.
 */
using System;
using System.Collections;
using Rendavan.Beans;
using Rendavan.Environment;
using Telrevex.Util;

namespace Rendavan.Gui.Util
{
    /// <summary>
    /// Handles the licenses to be showed to the user according to the rules in the PRD.
    /// </summary>
    internal class LicenseHandling
    {
        //Arrays are LOAD from which the integration deliver the packages: FOR PICKLIST
	    private Update[] installdetails = null;
        /// <summary>
        /// Filled only by GenerateArrays; the constructor's parameters of the same names shadow
        /// these fields and never reach them.
        /// </summary>
        private Update[] deferdetails = null;
        private Update[] alldetails = null;

        /// <summary>
        /// Parallel to alldetails by position, so each licence is asked at most once even when
        /// several updates depend on the same package.
        /// </summary>
        private bool[] askedlicense = null;
        private bool[] acceptedlicense = null;

		//LISTS to be modified: FOR PICKLIST
        private ArrayList installupdateslist = null;
        private ArrayList deferupdateslist = null;
        private ArrayList allupdateslist = null;
		/// <summary>
		/// Maps a key such as "Foo" + "2.1" = "Foo2.1" to its position in alldetails, stored as a
		/// string and read back with Int32.Parse.
		/// </summary>
		private Hashtable index = null;
		/// <summary>
		/// The updates whose corequisites are being walked, so a corequisite cycle is walked once.
		/// </summary>
		private Hashtable walking = new Hashtable();

        private GUIController controller = null;
		private Rendavan.Util.Log.RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;

        public LicenseHandling(Update[] installdetails, Update[] deferdetails, Update[] alldetails, GUIController c)
        {
			controller = c;
			index = new Hashtable();

            // Only allupdateslist builds the index, so every key in the other lists must also
            // appear in alldetails or later lookups fail.
            installupdateslist = GetList(installdetails, false);
            // A null defer array becomes empty so GetList can read its Length.
            if(deferdetails==null) deferdetails=new Update[0];
            deferupdateslist = GetList(deferdetails, false);
            allupdateslist = GetList(alldetails, true);
            this.alldetails = alldetails;
            this.askedlicense = new bool[this.alldetails.Length];
            for (int i = 0; i < this.alldetails.Length; i++) this.askedlicense[i] = false;
            this.acceptedlicense = new bool[this.alldetails.Length];
            for (int i = 0; i < this.alldetails.Length; i++) this.acceptedlicense[i] = false;
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so two updates in alldetails with the same name
        /// and version make construction fail.
        /// </summary>
        private ArrayList GetList(Update[] details, bool makeindex)
        {
			ArrayList list = new ArrayList();
			for (int i = 0; i < details.Length; i++)
			{
				string id = details[i].Package.Name + details[i].Package.Version;
				list.Add(new Coreq(id, GetCorreqList(details[i].CoreqId)));
				if (makeindex) {
					logger.Info("Add key to Hashtable. Key: " + id + ", value: " + i);
					index.Add(id, i+"");
				}	
			}
			return list;
        }

        private Coreq[] GetCorreqList(CoreqID[] list)
        {
			Coreq[] res = new Coreq[list.Length];
			// These entries hold a null CoreqList; their corequisites are always looked up again
			// through the index in allupdateslist.
			for (int i = 0; i < list.Length; i++) res[i] = new Coreq(list[i].PackageId + list[i].PackageVersion, null);
			return res;
        }

        /// <summary>
		/// Get the updates that should be installed
		/// </summary>
        public Update[] InstallDetails
        {
            get { return installdetails; }
        }

        /// <summary>
        /// Get the updates to be defered
        /// </summary>
        public Update[] DeferDetails
        {
            get { return deferdetails; }
        }

        /// <summary>
        /// Main method to process the updates
        /// </summary>
        public void ProcessUpdates()
        {
            // The order matters: the deferred pass checks the install list, so install decisions
            // must be final first.
            ShowLicenses();
            AddCorequiredUpdates();

            ShowLicensesForDeferred();
            AddCorequiredUpdatesForDeferred();
           
            GenerateArrays();
        }

        /// <summary>
        /// It generates the arrays to return
        /// </summary>
        private void GenerateArrays()
        {
			installdetails = new Update[installupdateslist.Count];
			for (int i = 0; i < installdetails.Length; i++)
			{
				Coreq coreq = (Coreq)installupdateslist[i];
				// For example, key "Foo2.1" stored for position 3 gives p = 3 and alldetails[3].
				int p = Int32.Parse((string)index[coreq.Name]);
				installdetails[i] = alldetails[p];
			}

			deferdetails = new Update[deferupdateslist.Count];
			for (int i = 0; i < deferdetails.Length; i++)
			{
				Coreq coreq = (Coreq)deferupdateslist[i];
				int p = Int32.Parse((string)index[coreq.Name]);
				deferdetails[i] = alldetails[p];
			}
        }
		private void ShowLicensesForDeferred()
		{
			int i = 0;
			// The index advances only when an entry is kept, because RemoveAt shifts the next
			// entry into position i.
			while ( i < deferupdateslist.Count)
			{
				Coreq current = null;
				current = (Coreq)deferupdateslist[i];
				if (ConditionSatisfied(current))
					i++;
				else deferupdateslist.RemoveAt(i);
			}
		}
		private void AddCorequiredUpdatesForDeferred()
		{
			// Count is read on every pass, so corequisites appended during the loop are walked
			// too.
			for (int i = 0; i < deferupdateslist.Count; i++)
			{
				Coreq current = null;
				current = (Coreq)deferupdateslist[i];
				AddCorequiredUpdatesForDeferred(current);
			}
		}
		private void AddCorequiredUpdatesForDeferred(Coreq current)
		{
			// An update met again in its own corequisite chain is being walked already.
			if (walking.Contains(current.Name))
				return;
			walking.Add(current.Name, null);
			AddCoreqForDeferred(current);
			// The Coreq passed in may have a null CoreqList, so the full list comes from
			// allupdateslist.
			int p = Int32.Parse((string)index[current.Name]);
			Coreq[] clist = ((Coreq)allupdateslist[p]).CoreqList;
			if (clist.Length!=0)
			{
				for (int i = 0; i < clist.Length; i++)
				{
					AddCorequiredUpdatesForDeferred(clist[i]); 
				}
			}		   
			walking.Remove(current.Name);
		}
		/// <summary>
		/// A corequisite already bound for install stays there; otherwise it joins the deferred
		/// list once.
		/// </summary>
		private void AddCoreqForDeferred(Coreq current)
		{
			bool isadded = false;
			int j = installupdateslist.Count;
			int i = 0;
			while ( !isadded && i < j )
				if ( ((Coreq)installupdateslist[i]).Name.Equals(current.Name))
					isadded = true;
				else i++;
			
			if (!isadded)
			{			
				j = deferupdateslist.Count;
				i = 0;
				while ( !isadded && i < j )
					if ( ((Coreq)deferupdateslist[i]).Name.Equals(current.Name))
						isadded = true;
					else i++;
				if (!isadded)
					deferupdateslist.Add(current);
			}
		}
		private void ShowLicenses()
		{
			int i = 0;
			while ( i < installupdateslist.Count)
			{
				Coreq current = null;
				current = (Coreq)installupdateslist[i];
				if (ConditionSatisfied(current))
					i++;
				else installupdateslist.RemoveAt(i);
			}
		}
		private void AddCorequiredUpdates()
		{
			// Count is reread each pass, so newly added corequisites are walked for their own
			// corequisites.
			for (int i = 0; i < installupdateslist.Count; i++)
			{
				Coreq current = null;
				current = (Coreq)installupdateslist[i];
				AddCorequiredUpdates(current);
			}
		}
		private void AddCorequiredUpdates(Coreq current)
		{
			if (walking.Contains(current.Name))
				return;
			walking.Add(current.Name, null);
			AddCoreq(current);
			int p = Int32.Parse((string)index[current.Name]);
			Coreq[] clist = ((Coreq)allupdateslist[p]).CoreqList;
			if (clist.Length!=0)
			{
				for (int i = 0; i < clist.Length; i++)
				{
					AddCorequiredUpdates(clist[i]); 
				}
			}
			walking.Remove(current.Name);
		}
		private void AddCoreq(Coreq current)
		{
			int j = installupdateslist.Count;
			int i = 0;
			bool isadded = false;
			while ( !isadded && i < j )
				if ( ((Coreq)installupdateslist[i]).Name.Equals(current.Name))
					isadded = true;
				else i++;
			
			if (!isadded)
			{
				installupdateslist.Add(current);
				// An update moving into the install list is no longer deferred, and only its first
				// deferred entry is removed.
				DeleteUpdateFromDeferredList(current);
			}
		}
		private void DeleteUpdateFromDeferredList(Coreq current)
		{
			int j = deferupdateslist.Count;
			int i = 0;
			bool isremoved = false;
			while ( !isremoved && i < j )
				if ( ((Coreq)deferupdateslist[i]).Name.Equals(current.Name))
					isremoved = true;
				else i++;
			if (isremoved)
				deferupdateslist.RemoveAt(i);
		}
		/// <summary>
		/// An update passes only if all its corequisites pass first, each checked recursively, and
		/// then its own licence is accepted. An update met again in its own corequisite chain
		/// passes there; the call that met it first decides it.
		/// </summary>
		private bool ConditionSatisfied(Coreq current)
		{
			bool result = false;
			if (walking.Contains(current.Name))
				return true;
			walking.Add(current.Name, null);
			// Entries from the install or defer lists have corequisites with null lists, so
			// recursion continues through allupdateslist entries, whose lists are filled.
			if (current.CoreqList.Length==0)
				result = DisplayPackageLicense(current);
			else
			{
				Coreq[] dep = current.CoreqList;
				bool b = true;
				for (int i = 0; b && i < dep.Length; i++)
				{
					// The loop stops at the first failing corequisite, so later corequisites and
					// this update's own licence are never asked.
					if (!ConditionSatisfied((Coreq)allupdateslist[Int32.Parse((string)this.index[dep[i].Name])])) b = false;
				}
				if (b)
				   result = DisplayPackageLicense(current);
			}
			walking.Remove(current.Name);
			return result;
		}
		private bool DisplayPackageLicense(Coreq current)
		{
			bool result = false;
			bool ignoreLL = false;
			// With a local repository and IgnoreLocalLicense set to YES, every update passes
			// without any prompt.
			if (StringUtilities.Compare(EnvironmentManager.Instance.RepositoryMode, "LOCAL", true))
				if (StringUtilities.Compare(EnvironmentManager.Instance.IgnoreLocalLicense, "YES", true))
				ignoreLL = true;
			if (ignoreLL)
				return true;

			int j = Int32.Parse((string)this.index[current.Name]);
			// Deferred updates pass without a prompt; updates with no licence pass too.
			if (this.alldetails[j].Status.Equals(UpdateStatus.DEFERRED))
				result = true;
			else if (this.alldetails[j].LicenseAvailable)
			{
				// The first answer is stored and reused, so declining once fails the update
				// wherever it is met again.
				if (!askedlicense[j])
				{
					result = this.controller.AskForLicenseAgreement(this.alldetails[j]);
					this.acceptedlicense[j] = result;
					this.askedlicense[j] = true;
				}
				else result = acceptedlicense[j];
			}
			else result = true;
			
			return result;
		}
    }

	
    /// <summary>
    /// Auxiliar class used by the class LicenseHandling to
    /// represent an independent update and its list of corequisites.
    /// </summary>
	internal class Coreq
	{
		private string packname = null;
		private Coreq[] coreqlist = null;
		public Coreq(string name, Coreq[] list)
		{
			packname = name;
			coreqlist = list;
		}
		public string Name
		{
			get { return packname; }
		}
		public Coreq[] CoreqList
		{
			get { return coreqlist; }
		}      
	}
}
