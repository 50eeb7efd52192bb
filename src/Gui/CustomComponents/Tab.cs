using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Rendavan.Beans;
using Rendavan.Gui.Util;
using Telrevex.XmlPackageProcessor;
using ReviewType = Rendavan.Gui.CustomComponents.UpdateDetails.ReviewType;

namespace Rendavan.Gui.CustomComponents
{
	/// <summary>
	/// The updates of one severity in a pick list: a row for each, stacked at the tab's width,
	/// with the counts and the size of those checked. Valid critical updates start checked.
	/// </summary>
	public class Tab : Panel
	{
		private SeverityType severity;
		private string tabName;
		private EventHandler diskHandler;
		private EventHandler[] actions= new EventHandler[0];
		private ArrayList rows= new ArrayList();
		private bool arranging= false;

		public Tab()
		{
			AutoScroll= true;
			BackColor= SystemColors.Window;
			Resize += new EventHandler(Restack);
		}

		public Tab(SeverityType severity) : this()
		{
			this.severity= severity;
		}

		/// <summary>
		/// The name with the number of updates; set as the key of its text.
		/// </summary>
		public string TabName
		{
			get{return ResourceManager.GetString(tabName, UpdateCount.ToString());}
			set{tabName= value;}
		}

		public void SetDiskHandler(EventHandler eh)
		{
			diskHandler= eh;
		}

		/// <summary>
		/// The actions of the rows added later: details, license, then those run when a row is
		/// hidden.
		/// </summary>
		public void SetActions(EventHandler[] eh)
		{
			actions= eh;
		}

		public void AddUpdate(Update update)
		{
			UpdateDetails ud= new UpdateDetails(update);
			if(update.Package.Severity.Type == SeverityType.CRITICAL)
				ud.Type= ReviewType.REVIEW;
			AddUpdate(ud);
		}

		/// <summary>
		/// Adds a row for the update, which gets back the choice and the state its details hold.
		/// </summary>
		public void AddUpdate(UpdateDetails ud)
		{
			ReviewType type= ud.Type;
			ud.Type= ReviewType.PICKLIST;
			UpdatePanel row= new UpdatePanel(ud);
			row.SetCheckUpdateAction(new EventHandler(CheckUpdate));
			row.SetDeferAction(new EventHandler(CheckUpdate));
			row.SetHideAction(new EventHandler(Hide));
			row.SetUrlAction(new EventHandler(OpenUrl));
			row.SizeChanged += new EventHandler(Restack);
			if(actions.Length > 0)
				row.SetDetailsAction(actions[0]);
			if(actions.Length > 1)
				row.SetLicenseAction(actions[1]);
			for(int i= 2; i < actions.Length; i++)
				row.SetHideAction(actions[i]);
			rows.Add(row);
			Controls.Add(row);
			row.Checked= type == ReviewType.REVIEW || type == ReviewType.TODEFER;
			if(type == ReviewType.TODEFER)
				row.ToDefer= true;
			row.Expanded= ud.Expanded;
			Restack(this, EventArgs.Empty);
		}

		/// <summary>
		/// Tells the disk handler that the choice changed.
		/// </summary>
		public void CheckUpdate(object sender, EventArgs e)
		{
			if(diskHandler != null)
				diskHandler(this, e);
		}

		/// <summary>
		/// Takes the row out of the list as hidden.
		/// </summary>
		public void RemovePackage(UpdatePanel up)
		{
			rows.Remove(up);
			Controls.Remove(up);
			up.UpdateDetails.Type= ReviewType.HIDDEN;
			Restack(this, EventArgs.Empty);
			CheckUpdate(this, EventArgs.Empty);
		}

		private void Hide(object sender, EventArgs e)
		{
			RemovePackage((UpdatePanel)((Control)sender).Parent.Parent);
		}

		private void OpenUrl(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(((UpdatePanel)((Control)sender).Parent.Parent).Update.URL);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Stacks the rows at the width of the tab.
		/// </summary>
		private void Restack(object sender, EventArgs e)
		{
			if(arranging)
				return;
			arranging= true;
			int y= AutoScrollPosition.Y;
			foreach(UpdatePanel row in rows)
			{
				row.Width= ClientSize.Width;
				row.ArrangeItems();
				row.Location= new Point(AutoScrollPosition.X, y);
				y += row.Height;
			}
			arranging= false;
		}

		public int UpdatesCheckedCount
		{
			get
			{
				int count= 0;
				foreach(UpdatePanel row in rows)
					if(row.Checked)
						count++;
				return count;
			}
		}

		public long UpdatesSize
		{
			get
			{
				long size= 0;
				foreach(UpdatePanel row in rows)
					if(row.Checked)
						size += row.DiskSize;
				return size;
			}
		}

		public int UpdateCount
		{
			get{return rows.Count;}
		}

		public int ValidUpdatesCount
		{
			get
			{
				int count= 0;
				foreach(UpdatePanel row in rows)
					if(row.ValidUpdate)
						count++;
				return count;
			}
		}

		public UpdateDetails[] UpdateDetails
		{
			get
			{
				UpdateDetails[] details= new UpdateDetails[rows.Count];
				for(int i= 0; i < details.Length; i++)
					details[i]= ((UpdatePanel)rows[i]).UpdateDetails;
				return details;
			}
		}

		public ICollection UpdatesList
		{
			get{return new ArrayList(rows);}
		}
	}
}
