using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections;
using System.Drawing.Text;
using System.Windows.Forms;
using Rendavan.Gui.CustomComponents;
using Rendavan.Gui.Util;
using Rendavan.Beans;
using Rendavan.Environment;
using Telrevex.XmlPackageProcessor;
using Rendavan.Util.Log;

namespace Rendavan.Gui.FlowScreens {
	/// <summary>
	/// Screen that lists the available updates by severity and lets the user pick the ones to install.
	/// </summary>
	public class PickList : Panel, FocusScreen {
		#region Variables
		public enum PickListMode { NORMAL, DEFER };
		private RendavanLogger logger = RendavanLogger.Instance;
		private Tab tab1;
		private SUButton next;
		private SUTabControl tabcontrol;
		private SUButton cancel;
		private TabPage optionaltab;
		private Tab tab2;
		private Tab tab3;
		private TabPage recommendedtab;
		private TabPage criticaltab;
		private Tab tab4;
		private TabPage extratab;
		private SULabel heading;
		private SULabel disksize;
		private Update[] updatearray;
		private UpdateDetails[] updatedetails;
		private PickListMode mode;
		private EventHandler emptypicklist;
		private Hashtable corequired = null;
		private ArrayList updatelist = null;
		private Hashtable updatehash = null;
		private ImageList imageList1;
		private PictureBox pictureBox1;
		private RichTextBox richTextBox1;
		private bool displayExtrasPromoText;
		#endregion

		#region Constructors
		public PickList(Update[] ud, EventHandler[] eh, PickListMode m) {
			this.updatearray = ud;
			this.mode = m;
			this.displayExtrasPromoText = false;
			InitializeComponent();
			AdjustComponent();
			// The caller's handlers are copied and RemoveCoreqs is appended, so each tab gets the
			// caller's actions plus dependent removal.
			ArrayList wudList = new ArrayList(eh);
			wudList.Add(new EventHandler(RemoveCoreqs));
			SetUpdateActions((EventHandler[])wudList.ToArray(typeof(EventHandler)));
			SetUpdates(false);
		}

		public PickList(UpdateDetails[] ud, EventHandler[] eh, PickListMode m) {
			this.updatedetails = ud;
			this.mode = m;
			this.displayExtrasPromoText = false;
			InitializeComponent();
			AdjustComponent();
			ArrayList wudList = new ArrayList(eh);
			wudList.Add(new EventHandler(RemoveCoreqs));
			SetUpdateActions((EventHandler[])wudList.ToArray(typeof(EventHandler)));
			SetUpdates(true);
		}
		#endregion

		private void InitializeComponent() {
			this.disksize = new SULabel();
			this.criticaltab = new TabPage();
			this.tab1 = new Tab();
			this.recommendedtab = new TabPage();
			this.tab2 = new Tab();
			this.tab3 = new Tab();
			this.tab4 = new Tab(SeverityType.EXTRA);
			this.optionaltab = new TabPage();
			this.extratab = new TabPage();
			this.cancel = new SUButton();
			this.tabcontrol = new SUTabControl();
			this.next = new SUButton();
			this.heading = new SULabel();
			this.imageList1 = new ImageList();
			this.pictureBox1 = new PictureBox();
			this.richTextBox1 = new RichTextBox();
			this.criticaltab.SuspendLayout();
			this.recommendedtab.SuspendLayout();
			this.optionaltab.SuspendLayout();
			this.extratab.SuspendLayout();
			this.tabcontrol.SuspendLayout();
			this.SuspendLayout();

			//
			// pictureBox1
			//
			pictureBox1.Image = new Bitmap(ResourceManager.Extra);
			pictureBox1.Location = new Point(22, 40);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new Size(24, 12);
			pictureBox1.TabIndex = 8;
			//
			// richTextBox1
			//
			richTextBox1.BorderStyle = BorderStyle.None;
			richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
			richTextBox1.Font = System.Windows.Forms.SystemInformation.MenuFont;
			richTextBox1.ForeColor = System.Drawing.SystemColors.MenuText;
			richTextBox1.Location = new Point(50, 40);
			richTextBox1.Name = "richTextBox1";
			richTextBox1.Size = new Size(434, 17);
			richTextBox1.TabIndex = 9;
			richTextBox1.Text = "Extras";
			//
			// disksize
			//
			this.disksize.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.disksize.AutoSize = true;
			this.disksize.Location = new Point(21, 374);
			this.disksize.Name = "disksize";
			this.disksize.Size = new Size(174, 17);
			this.disksize.TabIndex = 2;
			this.disksize.Text = "Total selected: 0 updates, 0 Bytes";
			//
			// criticaltab
			//
			this.criticaltab.Controls.Add(this.tab1);
			this.criticaltab.Location = new Point(4, 22);
			this.criticaltab.Name = "criticaltab";
			this.criticaltab.Size = new Size(467, 262);
			this.criticaltab.TabIndex = 0;
			this.criticaltab.Text = "Critical Updates (0)";
			//
			// tab1
			//
			this.tab1.BackColor = System.Drawing.SystemColors.Window;
			this.tab1.Dock = DockStyle.Fill;
			this.tab1.Location = new Point(0, 0);
			this.tab1.Name = "tab1";
			this.tab1.Size = new Size(467, 262);
			this.tab1.TabIndex = 0;
			this.tab1.TabName = "?????";
			//
			// recommendedtab
			//
			this.recommendedtab.Controls.Add(this.tab2);
			this.recommendedtab.Location = new Point(4, 22);
			this.recommendedtab.Name = "recommendedtab";
			this.recommendedtab.Size = new Size(467, 300);
			this.recommendedtab.TabIndex = 1;
			this.recommendedtab.Text = "Recommended Updates (0)";
			//
			// tab2
			//
			this.tab2.Dock = DockStyle.Fill;
			this.tab2.Location = new Point(0, 0);
			this.tab2.Name = "tab2";
			this.tab2.Size = new Size(467, 300);
			this.tab2.TabIndex = 0;
			this.tab2.TabName = "?????";
			//
			// tab3
			//
			this.tab3.Dock = DockStyle.Fill;
			this.tab3.Location = new Point(0, 0);
			this.tab3.Name = "tab3";
			this.tab3.Size = new Size(467, 300);
			this.tab3.TabIndex = 0;
			this.tab3.TabName = "?????";
			//
			//	tab4
			//
			this.tab4.Dock = DockStyle.Fill;
			this.tab4.Location = new Point(0, 0);
			this.tab4.Name = "tab4";
			this.tab4.Size = new Size(467, 300);
			this.tab4.TabIndex = 0;
			this.tab4.TabName = "?????";
			//
			// optionaltab
			//
			this.optionaltab.Controls.Add(this.tab3);
			this.optionaltab.Location = new Point(4, 22);
			this.optionaltab.Name = "optionaltab";
			this.optionaltab.Size = new Size(467, 300);
			this.optionaltab.TabIndex = 2;
			this.optionaltab.Text = "Optional Updates (0)";
			//
			// extraTab
			//
			this.extratab.Controls.Add(this.tab4);
			this.extratab.Location = new Point(4, 22);
			this.extratab.Name = "extratab";
			this.extratab.Size = new Size(467, 300);
			this.extratab.TabIndex = 3;
			this.extratab.Text = "Extra Updates (0)";
			//
			// cancel
			//
			this.cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancel.Location = new Point(415, 369);
			this.cancel.Name = "cancel";
			this.cancel.TabIndex = 5;
			this.cancel.Text = "Cancel";
			//
			// imageList1
			//
			this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new Size(24, 14);
			this.imageList1.Images.Add(new Bitmap(ResourceManager.ExtraPadded));
			this.imageList1.TransparentColor = System.Drawing.Color.White;
			//
			// tabcontrol
			//
			this.tabcontrol.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabcontrol.Controls.Add(this.criticaltab);
			this.tabcontrol.Controls.Add(this.recommendedtab);
			this.tabcontrol.Controls.Add(this.optionaltab);
			if ((mode == PickListMode.NORMAL) && (EnvironmentManager.Instance.Extras == "YES")) {
				this.tabcontrol.Controls.Add(this.extratab);
			}
			this.tabcontrol.HotTrack = true;
			this.tabcontrol.Location = new Point(15, 72);
			this.tabcontrol.Multiline = false;
			this.tabcontrol.ImageList = imageList1;
			this.tabcontrol.Name = "tabcontrol";
			this.tabcontrol.SelectedIndex = 0;
			this.tabcontrol.Size = new Size(475, 288);
			this.tabcontrol.TabIndex = 3;
			//
			// next
			//
			this.next.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.next.Location = new Point(334, 369);
			this.next.Name = "next";
			this.next.TabIndex = 4;
			this.next.Text = "Next >";
			//
			// heading
			//
			this.heading.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.heading.Location = new Point(21, 40);
			this.heading.Name = "heading";
			this.heading.Size = new Size(463, 17);
			this.heading.TabIndex = 7;
			this.heading.Text = "Select the Updates to install and then click Next to review your choices.";
			//
			// PickList
			//
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.heading);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.next);
			this.Controls.Add(this.disksize);
			this.Controls.Add(this.tabcontrol);
			this.Name = "PickList";
			this.Size = new Size(505, 404);
			this.criticaltab.ResumeLayout(false);
			this.recommendedtab.ResumeLayout(false);
			this.optionaltab.ResumeLayout(false);
			this.extratab.ResumeLayout(false);
			this.tabcontrol.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void AdjustComponent() {
			SetNLSTexts();
			next.Enabled = false;
			tab1.SetDiskHandler(new EventHandler(DiskCheck));
			tab2.SetDiskHandler(new EventHandler(DiskCheck));
			tab3.SetDiskHandler(new EventHandler(DiskCheck));
			tab4.SetDiskHandler(new EventHandler(DiskCheck));
			next.Size = Tools.GetLineSize(next);
			cancel.Size = Tools.GetLineSize(cancel);
			this.Resize += new EventHandler(PickList_Resize);
		}

		private void SetNLSTexts() {
			if (mode.Equals(PickListMode.NORMAL)) {
				heading.Text = ResourceManager.GetString("PICK_LIST_HEADING_TEXT");
			} else {
				heading.Text = ResourceManager.GetString("PICK_LIST_HEADING_TEXT");
			}

			string text = ResourceManager.GetString("EXTRAS_TEXT");
			string ad = ResourceManager.GetString("EXTRAS_AD");
			int length = text.Length;
			int startSel = 0;
			this.richTextBox1.Text = text;
			// The title is made bold and the appended ad text regular; each selection is reset to
			// 0,0 afterwards so no text stays highlighted.
			this.richTextBox1.Select(startSel, length);
			this.richTextBox1.SelectionFont = new Font(this.richTextBox1.Font, FontStyle.Bold);
			this.richTextBox1.Select(0, 0);
			length = ad.Length;
			startSel = this.richTextBox1.Text.Length;
			this.richTextBox1.AppendText(ad);
			this.richTextBox1.Select(startSel, length);
			this.richTextBox1.SelectionFont = new Font(this.richTextBox1.Font, FontStyle.Regular);
			this.richTextBox1.Select(0, 0);
			tab1.TabName = "CRITICAL_TAB_TEXT";
			tab2.TabName = "RECOMMENDED_TAB_TEXT";
			tab3.TabName = "OPTIONAL_TAB_TEXT";
			tab4.TabName = "EXTRA_TAB_TEXT";
			next.Text = ResourceManager.GetString("NEXT_TEXT");
			cancel.Text = ResourceManager.GetString("CANCEL_TEXT");
			disksize.Text = ResourceManager.GetString("SELECTED_UPDATES_TEXT", "0", Tools.GetByteSize(0));
		}

		private void ArrangeItems()
		{
			int y = 15;
			this.heading.Width = this.Width - 41;

			if (displayExtrasPromoText)
			{
				y += Tools.ArrangeItem(heading, y, 0);
				this.pictureBox1.Location = new Point(this.pictureBox1.Location.X, y);
				this.richTextBox1.Location = new Point(this.pictureBox1.Location.X + this.pictureBox1.Width + 5, this.pictureBox1.Location.Y - 1);
				AdjustExtrasPromoTextSize();
				y += this.richTextBox1.Height + 2;
			}
			else
			{
				y += Tools.ArrangeItem(heading, y, 5);
			}
			
			
			tabcontrol.Location = new Point(15, y);
			// The tab control fills the space between the heading block and the button row, with
			// 30 pixels kept for margins.
			tabcontrol.Size = new Size(Width - 30, Height - y - 30 - next.Height);
			int x = (Width - cancel.Width - next.Width - 30);
			y = Height - cancel.Height - 20;
			disksize.Location = new Point(21, y);
			next.Location = new Point(x, y);
			cancel.Location = new Point(x + next.Width + 10, y);
		}

		private void AdjustExtrasPromoTextSize()
		{
			// Width matches the heading's width of Width - 41, less the icon and its 5-pixel gap,
			// so the promo text lines up with the heading.
			this.richTextBox1.Width = this.Width - 41 - (this.pictureBox1.Width + 5);
			Tools.ArrangeItem(this.richTextBox1, this.richTextBox1.Location.Y, 5);
		}

		private void DiskCheck(object sender, EventArgs args) {
			int updates = 0;
			long size = 0;
			// Counts and sizes cover only the first three tabs; extra updates never change the
			// total shown or enable Next.
			updates += tab1.UpdatesCheckedCount;
			updates += tab2.UpdatesCheckedCount;
			updates += tab3.UpdatesCheckedCount;
			size += tab1.UpdatesSize;
			size += tab2.UpdatesSize;
			size += tab3.UpdatesSize;
			disksize.Text = ResourceManager.GetString("SELECTED_UPDATES_TEXT", updates + "", Tools.GetByteSize(size));

			if (updates == 0) {
				next.Enabled = false;
			} else {
				next.Enabled = true;
			}

			criticaltab.Text = tab1.TabName;
			recommendedtab.Text = tab2.TabName;
			optionaltab.Text = tab3.TabName;
			extratab.Text = tab4.TabName;
			// Runs after each change; once every tab, extras included, is empty the screen hands
			// control back through the third action handler. That handler must have been set
			// through SetActions before any update is removed.
			if (tab1.UpdateDetails.Length + tab2.UpdateDetails.Length + tab3.UpdateDetails.Length + tab4.UpdateDetails.Length == 0) {
				// All updates uninstalled, go back to main!
				this.Invoke(emptypicklist);
			}
		}

		private void SetUpdateActions(EventHandler[] eh) {
			tab1.SetActions(eh);
			tab2.SetActions(eh);
			tab3.SetActions(eh);
			tab4.SetActions(eh);
		}

		private void SetUpdates(bool details) {
			if (details) {
				if (updatedetails != null) {
					foreach (UpdateDetails ud in updatedetails) {
						switch (ud.Update.Package.Severity.Type) {
							case SeverityType.CRITICAL :
								tab1.AddUpdate(ud);
								break;
							case SeverityType.RECOMMENDED :
								tab2.AddUpdate(ud);
								break;
							case SeverityType.OPTIONAL :
								tab3.AddUpdate(ud);
								break;
							case SeverityType.EXTRA :
								tab4.AddUpdate(ud);
								break;
						}
					}
				}
			} else {
				if (updatearray != null) {
					foreach (Update up in updatearray) {
						switch (up.Package.Severity.Type) {
							case SeverityType.CRITICAL :
								tab1.AddUpdate(up);
								break;
							case SeverityType.RECOMMENDED :
								tab2.AddUpdate(up);
								break;
							case SeverityType.OPTIONAL :
								tab3.AddUpdate(up);
								break;
							case SeverityType.EXTRA :
								tab4.AddUpdate(up);
								break;
						}
					}
				}
			}
			// Lets each tab refresh its checked count and size for the preselected state before
			// Next is first enabled.
			tab1.CheckUpdate(this, EventArgs.Empty);
			tab2.CheckUpdate(this, EventArgs.Empty);
			tab3.CheckUpdate(this, EventArgs.Empty);
			if (tab1.UpdatesCheckedCount > 0 || tab2.UpdatesCheckedCount > 0 || tab3.UpdatesCheckedCount > 0) {
				next.Enabled = true;
			}

			criticaltab.Text = tab1.TabName;
			recommendedtab.Text = tab2.TabName;
			optionaltab.Text = tab3.TabName;
			extratab.Text = tab4.TabName;
			// The extras banner is only shown when the extras tab was added in NORMAL mode with
			// extras enabled and it actually holds updates.
			if ((tab4.UpdateCount > 0) && (tabcontrol.Contains(this.extratab))) {
				this.extratab.ImageIndex = 0;
				this.Controls.Add(this.pictureBox1);
				this.Controls.Add(this.richTextBox1);
				this.displayExtrasPromoText = true;
				this.ArrangeItems();
			}
		}
		#region Implementation of FocusScreen
		/// <summary>
		/// Selects the first tab that has a valid update; Next only gets focus when critical
		/// updates exist, otherwise Cancel does.
		/// </summary>
		public void SetFocusScreen() {
			if (tab1.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 0;
				next.Focus();
			} else if (tab2.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 1;
				cancel.Focus();
			} else if (tab3.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 2;
				cancel.Focus();
			} else if (tab4.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 3;
				cancel.Focus();
			}
		}

		/// <summary>
		/// Expects at least three handlers: Next click, Cancel click, and the handler run when the
		/// list becomes empty.
		/// </summary>
		public void SetActions(EventHandler[] eh) {
			next.Click += eh[0];
			cancel.Click += eh[1];
			emptypicklist = eh[2];
		}

		#endregion Implementation of FocusScreen

		#region Property methods
		public UpdateDetails[] CriticalDetails { get { return tab1.UpdateDetails; } }
		public UpdateDetails[] RecommendedDetails { get { return tab2.UpdateDetails; } }
		public UpdateDetails[] OptionalDetails { get { return tab3.UpdateDetails; } }
		public UpdateDetails[] ExtraDetails {get {return tab4.UpdateDetails;}}
		/// <summary>
		/// Builds fresh lookup tables on every read and clears them afterwards, so callers must not
		/// rely on corequired, updatehash or updatelist between calls.
		/// </summary>
		public long DiskSpaceNeeded {
			get {
				updatehash = new Hashtable();
				updatelist = new ArrayList();
				updatelist.AddRange(tab1.UpdatesList);
				updatelist.AddRange(tab2.UpdatesList);
				updatelist.AddRange(tab3.UpdatesList);
				foreach (UpdatePanel up in updatelist)
					if (up.ValidUpdate)
						updatehash[up.Update.Id] = up;

				corequired = new Hashtable();
				CalculateDiskSpaceNeeded();
				long space = 0;
				// Each name+version key is counted once, so an update picked directly and also
				// needed as a co-package adds its size only once. For example, checked A (10 MB)
				// and B (5 MB) both needing C (3 MB) gives 10+5+3 = 18 MB.
				foreach (string id in corequired.Values) {
					UpdatePanel temp = (UpdatePanel)updatehash[id];
					// Ids not found among valid updates, including the empty id FindID returns on
					// a miss, add nothing to the total.
					if (temp != null)
						space += temp.Update.Package.DiskSpaceNeeded.Space;
				}

				corequired = null;
				updatehash = null;
				updatelist = null;
				return space;
			}
		}
		public PickListMode Mode { get { return mode; } }
		#endregion Property methods

		#region Calculate DiskSpaceNeeded methods
		private void CalculateDiskSpaceNeeded() {
			string id = "";
			foreach (UpdatePanel up in updatelist) {
				if (up.Checked) {
					// Keyed by package name plus version, the same string form co-requisite
					// entries use, so a checked update and a co-requisite naming it merge into one
					// entry.
					AddCorequiredID(up.Update.Package.Name + up.Update.Package.Version, up.Update.Id);
					if (up.Update.CoreqId != null && up.Update.CoreqId.Length > 0) {
						foreach (CoreqID cid in up.Update.CoreqId) {
							id = cid.PackageId + cid.PackageVersion;
							AddCorequiredID(id, FindID(id));
						}
					}
				}
			}
		}

		private void AddCorequiredID(string key, string id) {
			if (!corequired.ContainsKey(key))
				corequired.Add(key, id);
		}

		private string FindID(string name_version) {
			string id = "";
			IEnumerator enumerator = updatehash.Values.GetEnumerator();
			bool tmp = false;
			while (!tmp && enumerator.MoveNext()) {
				UpdatePanel up = (UpdatePanel)enumerator.Current;
				if ((up.Update.Package.Name + up.Update.Package.Version).Equals(name_version)) {
					id = up.Update.Id;
					tmp = true;
				}
			}
			// A missing co-requisite is only logged; the caller still stores the empty id and that
			// package's size is left out.
			if (!tmp)
				logger.Severe("The ID for " + name_version + " could not be fould!");
			return id;
		}
		#endregion Calculate DiskSpaceNeeded methods

		#region Remove coreqivites
		/// <summary>
		/// Handler added to every tab's action list by both constructors. The sender is assumed to
		/// be an SULinkLabel whose parent's parent is the UpdatePanel being removed; any other
		/// sender fails the cast.
		/// </summary>
		private void RemoveCoreqs(object sender, EventArgs args) {
			UpdatePanel up = (UpdatePanel)((SULinkLabel)sender).Parent.Parent;

			updatehash = new Hashtable();
			updatelist = new ArrayList();
			updatelist.AddRange(tab1.UpdatesList);
			updatelist.AddRange(tab2.UpdatesList);
			updatelist.AddRange(tab3.UpdatesList);
			foreach (UpdatePanel tup in updatelist)
				if (tup.ValidUpdate)
					updatehash[tup.Update.Id] = tup;

			corequired = new Hashtable();
			// Collects every update that names this one as a co-requisite, directly or through a
			// chain. The removed update itself is not added here; only its dependents are.
			ListDependentPackages(up.Update.Package.Name + up.Update.Package.Version);
			RemoveDependentPackages();
			corequired = null;
			updatelist = null;
			updatehash = null;
		}

		private void ListDependentPackages(string name_version) {
			foreach (UpdatePanel up in updatelist) {
				if (up.Update.CoreqId != null && up.Update.CoreqId.Length > 0) {
					foreach (CoreqID cid in up.Update.CoreqId) {
						if ((cid.PackageId + cid.PackageVersion).Equals(name_version)) {
							string newid = up.Update.Package.Name + up.Update.Package.Version;
							// The key check stops the recursion on cycles: a package already
							// listed is neither re-added nor searched again, so A needing B
							// needing A ends after one pass.
							if (!corequired.ContainsKey(newid)) {
								AddCorequiredID(newid, up.Update.Id);
								ListDependentPackages(newid);
							}
						}
					}
				}
			}
		}

		private void RemoveDependentPackages() {
			foreach (string id in corequired.Values) {
				// Ids come from updatehash, which only holds valid updates; a dependent that is
				// not valid is not in the list to remove.
				UpdatePanel up = (UpdatePanel)updatehash[id];
				if (up == null)
					continue;
				// Extra updates have no case, so dependents on the extras tab are not removed;
				// tab4 is also never scanned for dependents.
				switch (up.Update.Package.Severity.Type) {
					case SeverityType.CRITICAL :
						tab1.RemovePackage(up);
						break;
					case SeverityType.RECOMMENDED :
						tab2.RemovePackage(up);
						break;
					case SeverityType.OPTIONAL :
						tab3.RemovePackage(up);
						break;
				}
			}
		}
		#endregion Remove coreqivites

		private void PickList_Resize(object sender, EventArgs e)
		{
			this.ArrangeItems();
		}
	}
}
