/*
 * Shows a set of updates sorted into tabs by package severity (critical, recommended, optional
 * and, when enabled, extra) and lets the user check the ones to install. Both constructors follow
 * the same order: build the controls, apply localized text, give every tab the same handler array
 * with RemoveCoreqs appended, then fill the tabs. Checkbox changes on any tab reach DiskCheck,
 * which refreshes the selected count and size, enables Next, and raises the host's empty-list
 * handler once every tab is empty. DiskSpaceNeeded and RemoveCoreqs share the scratch fields
 * updatehash, updatelist and corequired. Each builds these on entry and nulls them on exit, and
 * related updates are matched by package name joined with version.
 */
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
		/// <summary>
		/// DEFER keeps the extras tab out of the tab control, which also suppresses the extras
		/// promo row in SetUpdates.
		/// </summary>
		public enum PickListMode { NORMAL, DEFER };
		private RendavanLogger logger = RendavanLogger.Instance;
		private Tab criticalupdates;
		private SUButton next;
		private SUTabControl tabcontrol;
		private SUButton cancel;
		private TabPage optionaltab;
		private Tab recommendedupdates;
		private Tab optionalupdates;
		private TabPage recommendedtab;
		private TabPage criticaltab;
		private Tab extraupdates;
		private TabPage extratab;
		private SULabel heading;
		private SULabel disksize;
		private Update[] updatearray;
		private UpdateDetails[] updatedetails;
		private PickListMode mode;
		private EventHandler emptypicklist;
		/// <summary>
		/// Scratch state: null between calls, filled only for the duration of DiskSpaceNeeded or
		/// RemoveCoreqs, whose helper methods read it.
		/// </summary>
		private Hashtable corequired = null;
		private ArrayList updatelist = null;
		private Hashtable updatehash = null;
		private ImageList tabimages;
		private PictureBox extrasimage;
		private RichTextBox extrastext;
		/// <summary>
		/// Set in SetUpdates when the extras tab is shown and has updates; it switches ArrangeItems
		/// to the layout with the promo row under the heading.
		/// </summary>
		private bool displayExtrasPromoText;
		#endregion

		#region Constructors
		/// <summary>
		/// mode must be set before InitializeComponent, which reads it to decide whether to add the
		/// extras tab. SetUpdates(false) then fills the tabs from the Update array.
		/// </summary>
		public PickList(Update[] ud, EventHandler[] eh, PickListMode m) {
			this.updatearray = ud;
			this.mode = m;
			this.displayExtrasPromoText = false;
			InitializeComponent();
			AdjustComponent();
			ArrayList handlers = new ArrayList(eh);
			handlers.Add(new EventHandler(RemoveCoreqs));
			SetUpdateActions((EventHandler[])handlers.ToArray(typeof(EventHandler)));
			SetUpdates(false);
		}

		/// <summary>
		/// Same sequence as the other constructor, but SetUpdates(true) reads the UpdateDetails
		/// array instead.
		/// </summary>
		public PickList(UpdateDetails[] ud, EventHandler[] eh, PickListMode m) {
			this.updatedetails = ud;
			this.mode = m;
			this.displayExtrasPromoText = false;
			InitializeComponent();
			AdjustComponent();
			ArrayList handlers = new ArrayList(eh);
			handlers.Add(new EventHandler(RemoveCoreqs));
			SetUpdateActions((EventHandler[])handlers.ToArray(typeof(EventHandler)));
			SetUpdates(true);
		}
		#endregion

		/// <summary>
		/// The extras tab joins the tab control only in NORMAL mode when the environment's Extras
		/// value is "YES". extrasimage and extrastext are created here but added to the panel only
		/// by SetUpdates.
		/// </summary>
		private void InitializeComponent() {
			this.disksize = new SULabel();
			this.criticaltab = new TabPage();
			this.criticalupdates = new Tab();
			this.recommendedtab = new TabPage();
			this.recommendedupdates = new Tab();
			this.optionalupdates = new Tab();
			this.extraupdates = new Tab(SeverityType.EXTRA);
			this.optionaltab = new TabPage();
			this.extratab = new TabPage();
			this.cancel = new SUButton();
			this.tabcontrol = new SUTabControl();
			this.next = new SUButton();
			this.heading = new SULabel();
			this.tabimages = new ImageList();
			this.extrasimage = new PictureBox();
			this.extrastext = new RichTextBox();
			this.criticaltab.SuspendLayout();
			this.recommendedtab.SuspendLayout();
			this.optionaltab.SuspendLayout();
			this.extratab.SuspendLayout();
			this.tabcontrol.SuspendLayout();
			this.SuspendLayout();

			//
			// extrasimage
			//
			extrasimage.Image = new Bitmap(ResourceManager.Extra);
			extrasimage.Location = new Point(22, 40);
			extrasimage.Name = "extrasimage";
			extrasimage.Size = new Size(24, 12);
			extrasimage.TabIndex = 8;
			//
			// extrastext
			//
			extrastext.BorderStyle = BorderStyle.None;
			extrastext.Cursor = System.Windows.Forms.Cursors.Default;
			extrastext.Font = System.Windows.Forms.SystemInformation.MenuFont;
			extrastext.ForeColor = System.Drawing.SystemColors.MenuText;
			extrastext.Location = new Point(50, 40);
			extrastext.Name = "extrastext";
			extrastext.Size = new Size(434, 17);
			extrastext.TabIndex = 9;
			extrastext.Text = "Extras";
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
			this.criticaltab.Controls.Add(this.criticalupdates);
			this.criticaltab.Location = new Point(4, 22);
			this.criticaltab.Name = "criticaltab";
			this.criticaltab.Size = new Size(467, 262);
			this.criticaltab.TabIndex = 0;
			this.criticaltab.Text = "Critical Updates (0)";
			//
			// criticalupdates
			//
			this.criticalupdates.BackColor = System.Drawing.SystemColors.Window;
			this.criticalupdates.Dock = DockStyle.Fill;
			this.criticalupdates.Location = new Point(0, 0);
			this.criticalupdates.Name = "criticalupdates";
			this.criticalupdates.Size = new Size(467, 262);
			this.criticalupdates.TabIndex = 0;
			this.criticalupdates.TabName = "?????";
			//
			// recommendedtab
			//
			this.recommendedtab.Controls.Add(this.recommendedupdates);
			this.recommendedtab.Location = new Point(4, 22);
			this.recommendedtab.Name = "recommendedtab";
			this.recommendedtab.Size = new Size(467, 300);
			this.recommendedtab.TabIndex = 1;
			this.recommendedtab.Text = "Recommended Updates (0)";
			//
			// recommendedupdates
			//
			this.recommendedupdates.Dock = DockStyle.Fill;
			this.recommendedupdates.Location = new Point(0, 0);
			this.recommendedupdates.Name = "recommendedupdates";
			this.recommendedupdates.Size = new Size(467, 300);
			this.recommendedupdates.TabIndex = 0;
			this.recommendedupdates.TabName = "?????";
			//
			// optionalupdates
			//
			this.optionalupdates.Dock = DockStyle.Fill;
			this.optionalupdates.Location = new Point(0, 0);
			this.optionalupdates.Name = "optionalupdates";
			this.optionalupdates.Size = new Size(467, 300);
			this.optionalupdates.TabIndex = 0;
			this.optionalupdates.TabName = "?????";
			//
			//	extraupdates
			//
			this.extraupdates.Dock = DockStyle.Fill;
			this.extraupdates.Location = new Point(0, 0);
			this.extraupdates.Name = "extraupdates";
			this.extraupdates.Size = new Size(467, 300);
			this.extraupdates.TabIndex = 0;
			this.extraupdates.TabName = "?????";
			//
			// optionaltab
			//
			this.optionaltab.Controls.Add(this.optionalupdates);
			this.optionaltab.Location = new Point(4, 22);
			this.optionaltab.Name = "optionaltab";
			this.optionaltab.Size = new Size(467, 300);
			this.optionaltab.TabIndex = 2;
			this.optionaltab.Text = "Optional Updates (0)";
			//
			// extraTab
			//
			this.extratab.Controls.Add(this.extraupdates);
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
			// tabimages
			//
			this.tabimages.ColorDepth = ColorDepth.Depth8Bit;
			this.tabimages.ImageSize = new Size(24, 14);
			this.tabimages.Images.Add(new Bitmap(ResourceManager.ExtraPadded));
			this.tabimages.TransparentColor = System.Drawing.Color.White;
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
			this.tabcontrol.ImageList = tabimages;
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

		/// <summary>
		/// Next starts disabled and is enabled only by DiskCheck or SetUpdates once something is
		/// checked.
		/// </summary>
		private void AdjustComponent() {
			SetNLSTexts();
			next.Enabled = false;
			criticalupdates.SetDiskHandler(new EventHandler(DiskCheck));
			recommendedupdates.SetDiskHandler(new EventHandler(DiskCheck));
			optionalupdates.SetDiskHandler(new EventHandler(DiskCheck));
			extraupdates.SetDiskHandler(new EventHandler(DiskCheck));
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

			// Builds a two-part rich text: EXTRAS_TEXT in bold, then EXTRAS_AD appended in regular
			// weight. startSel is taken before AppendText so the second selection covers only the
			// appended ad. Select(0, 0) drops each selection afterwards.
			string text = ResourceManager.GetString("EXTRAS_TEXT");
			string ad = ResourceManager.GetString("EXTRAS_AD");
			int length = text.Length;
			int startSel = 0;
			this.extrastext.Text = text;
			this.extrastext.Select(startSel, length);
			this.extrastext.SelectionFont = new Font(this.extrastext.Font, FontStyle.Bold);
			this.extrastext.Select(0, 0);
			length = ad.Length;
			startSel = this.extrastext.Text.Length;
			this.extrastext.AppendText(ad);
			this.extrastext.Select(startSel, length);
			this.extrastext.SelectionFont = new Font(this.extrastext.Font, FontStyle.Regular);
			this.extrastext.Select(0, 0);
			// Tab captions are not set from these values directly; DiskCheck and SetUpdates copy
			// each Tab's TabName into its TabPage text.
			criticalupdates.TabName = "CRITICAL_TAB_TEXT";
			recommendedupdates.TabName = "RECOMMENDED_TAB_TEXT";
			optionalupdates.TabName = "OPTIONAL_TAB_TEXT";
			extraupdates.TabName = "EXTRA_TAB_TEXT";
			next.Text = ResourceManager.GetString("NEXT_TEXT");
			cancel.Text = ResourceManager.GetString("CANCEL_TEXT");
			disksize.Text = ResourceManager.GetString("SELECTED_UPDATES_TEXT", "0", Tools.GetByteSize(0));
		}

		/// <summary>
		/// Stacks items top-down from y = 15. Buttons sit 20 px above the bottom edge. Cancel's
		/// right edge lands at Width - 20, since x + next.Width + 10 + cancel.Width = Width - 20.
		/// The tab control fills the gap, e.g. Height 404, y 40, button height 23 gives 404 - 40 -
		/// 30 - 23 = 311.
		/// </summary>
		private void ArrangeItems()
		{
			int y = 15;
			this.heading.Width = this.Width - 41;

			if (displayExtrasPromoText)
			{
				// The promo row goes where the heading ends. Its text sits 1 px above the image's
				// top, and y then moves past the text plus 2 px.
				y += Tools.ArrangeItem(heading, y, 0);
				this.extrasimage.Location = new Point(this.extrasimage.Location.X, y);
				this.extrastext.Location = new Point(this.extrasimage.Location.X + this.extrasimage.Width + 5, this.extrasimage.Location.Y - 1);
				AdjustExtrasPromoTextSize();
				y += this.extrastext.Height + 2;
			}
			else
			{
				y += Tools.ArrangeItem(heading, y, 5);
			}
			
			
			tabcontrol.Location = new Point(15, y);
			tabcontrol.Size = new Size(Width - 30, Height - y - 30 - next.Height);
			int x = (Width - cancel.Width - next.Width - 30);
			y = Height - cancel.Height - 20;
			disksize.Location = new Point(21, y);
			next.Location = new Point(x, y);
			cancel.Location = new Point(x + next.Width + 10, y);
		}

		private void AdjustExtrasPromoTextSize()
		{
			// Leaves the same 41 px margin as the heading, minus the image width and the 5 px gap
			// before the text.
			this.extrastext.Width = this.Width - 41 - (this.extrasimage.Width + 5);
			Tools.ArrangeItem(this.extrastext, this.extrastext.Location.Y, 5);
		}

		/// <summary>
		/// Counts and sizes come only from the critical, recommended and optional tabs. Next is
		/// enabled exactly when that count is above zero. The empty check covers all four tabs and
		/// goes through Invoke, so SetActions must have supplied emptypicklist before any update
		/// can be removed.
		/// </summary>
		private void DiskCheck(object sender, EventArgs args) {
			int updates = 0;
			long size = 0;
			updates += criticalupdates.UpdatesCheckedCount;
			updates += recommendedupdates.UpdatesCheckedCount;
			updates += optionalupdates.UpdatesCheckedCount;
			size += criticalupdates.UpdatesSize;
			size += recommendedupdates.UpdatesSize;
			size += optionalupdates.UpdatesSize;
			disksize.Text = ResourceManager.GetString("SELECTED_UPDATES_TEXT", updates + "", Tools.GetByteSize(size));

			if (updates == 0) {
				next.Enabled = false;
			} else {
				next.Enabled = true;
			}

			criticaltab.Text = criticalupdates.TabName;
			recommendedtab.Text = recommendedupdates.TabName;
			optionaltab.Text = optionalupdates.TabName;
			extratab.Text = extraupdates.TabName;
			if (criticalupdates.UpdateDetails.Length + recommendedupdates.UpdateDetails.Length + optionalupdates.UpdateDetails.Length + extraupdates.UpdateDetails.Length == 0) {
				// All updates uninstalled, go back to main!
				this.Invoke(emptypicklist);
			}
		}

		/// <summary>
		/// Every tab gets the same array, so RemoveCoreqs, appended last by the constructors, fires
		/// from any tab.
		/// </summary>
		private void SetUpdateActions(EventHandler[] eh) {
			criticalupdates.SetActions(eh);
			recommendedupdates.SetActions(eh);
			optionalupdates.SetActions(eh);
			extraupdates.SetActions(eh);
		}

		/// <summary>
		/// Each item goes to the tab matching its severity; a severity with no case is not shown.
		/// CheckUpdate is then run on the three non-extra tabs so Next reflects their initial
		/// checked state. Image index 0 is the only image in tabimages.
		/// </summary>
		private void SetUpdates(bool details) {
			if (details) {
				if (updatedetails != null) {
					foreach (UpdateDetails ud in updatedetails) {
						switch (ud.Update.Package.Severity.Type) {
							case SeverityType.CRITICAL :
								criticalupdates.AddUpdate(ud);
								break;
							case SeverityType.RECOMMENDED :
								recommendedupdates.AddUpdate(ud);
								break;
							case SeverityType.OPTIONAL :
								optionalupdates.AddUpdate(ud);
								break;
							case SeverityType.EXTRA :
								extraupdates.AddUpdate(ud);
								break;
						}
					}
				}
			} else {
				if (updatearray != null) {
					foreach (Update up in updatearray) {
						switch (up.Package.Severity.Type) {
							case SeverityType.CRITICAL :
								criticalupdates.AddUpdate(up);
								break;
							case SeverityType.RECOMMENDED :
								recommendedupdates.AddUpdate(up);
								break;
							case SeverityType.OPTIONAL :
								optionalupdates.AddUpdate(up);
								break;
							case SeverityType.EXTRA :
								extraupdates.AddUpdate(up);
								break;
						}
					}
				}
			}
			criticalupdates.CheckUpdate(this, EventArgs.Empty);
			recommendedupdates.CheckUpdate(this, EventArgs.Empty);
			optionalupdates.CheckUpdate(this, EventArgs.Empty);
			if (criticalupdates.UpdatesCheckedCount > 0 || recommendedupdates.UpdatesCheckedCount > 0 || optionalupdates.UpdatesCheckedCount > 0) {
				next.Enabled = true;
			}

			criticaltab.Text = criticalupdates.TabName;
			recommendedtab.Text = recommendedupdates.TabName;
			optionaltab.Text = optionalupdates.TabName;
			extratab.Text = extraupdates.TabName;
			if ((extraupdates.UpdateCount > 0) && (tabcontrol.Contains(this.extratab))) {
				this.extratab.ImageIndex = 0;
				this.Controls.Add(this.extrasimage);
				this.Controls.Add(this.extrastext);
				this.displayExtrasPromoText = true;
				this.ArrangeItems();
			}
		}
		#region Implementation of FocusScreen
		/// <summary>
		/// Picks the first tab, in the order the tabs were added, that has a valid update. Next
		/// gets focus only for critical updates; otherwise Cancel does. With no valid updates,
		/// selection and focus stay as they were.
		/// </summary>
		public void SetFocusScreen() {
			if (criticalupdates.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 0;
				next.Focus();
			} else if (recommendedupdates.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 1;
				cancel.Focus();
			} else if (optionalupdates.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 2;
				cancel.Focus();
			} else if (extraupdates.ValidUpdatesCount > 0) {
				tabcontrol.SelectedIndex = 3;
				cancel.Focus();
			}
		}

		/// <summary>
		/// eh needs at least three entries: Next click, Cancel click, and the handler DiskCheck
		/// invokes when the list empties. The clicks use +=, so each call adds another
		/// subscription.
		/// </summary>
		public void SetActions(EventHandler[] eh) {
			next.Click += eh[0];
			cancel.Click += eh[1];
			emptypicklist = eh[2];
		}

		#endregion Implementation of FocusScreen

		#region Property methods
		public UpdateDetails[] CriticalDetails { get { return criticalupdates.UpdateDetails; } }
		public UpdateDetails[] RecommendedDetails { get { return recommendedupdates.UpdateDetails; } }
		public UpdateDetails[] OptionalDetails { get { return optionalupdates.UpdateDetails; } }
		public UpdateDetails[] ExtraDetails {get {return extraupdates.UpdateDetails;}}
		/// <summary>
		/// Maps ids to valid panels from the three non-extra tabs, then collects one key per
		/// checked update and per corequisite, and sums the disk space for keys whose id maps to a
		/// valid panel. For example, checked A (10) with corequisite B (5), and B also checked,
		/// keys B once and gives 15.
		/// </summary>
		public long DiskSpaceNeeded {
			get {
				updatehash = new Hashtable();
				updatelist = new ArrayList();
				updatelist.AddRange(criticalupdates.UpdatesList);
				updatelist.AddRange(recommendedupdates.UpdatesList);
				updatelist.AddRange(optionalupdates.UpdatesList);
				foreach (UpdatePanel up in updatelist)
					if (up.ValidUpdate)
						updatehash[up.Update.Id] = up;

				corequired = new Hashtable();
				CalculateDiskSpaceNeeded();
				long space = 0;
				foreach (string id in corequired.Values) {
					UpdatePanel temp = (UpdatePanel)updatehash[id];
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
		/// <summary>
		/// A checked update is keyed by its own name and version. Each corequisite is keyed the
		/// same way, with its id resolved through FindID.
		/// </summary>
		private void CalculateDiskSpaceNeeded() {
			string id = "";
			foreach (UpdatePanel up in updatelist) {
				if (up.Checked) {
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

		/// <summary>
		/// The first id stored for a key wins; later duplicates are ignored.
		/// </summary>
		private void AddCorequiredID(string key, string id) {
			if (!corequired.ContainsKey(key))
				corequired.Add(key, id);
		}

		/// <summary>
		/// Linear scan over the valid panels, stopping at the first match. When nothing matches, it
		/// logs a severe message and returns the initial value.
		/// </summary>
		private string FindID(string name_version) {
			string id = "";
			IEnumerator enumerator = updatehash.Values.GetEnumerator();
			bool found = false;
			while (!found && enumerator.MoveNext()) {
				UpdatePanel up = (UpdatePanel)enumerator.Current;
				if ((up.Update.Package.Name + up.Update.Package.Version).Equals(name_version)) {
					id = up.Update.Id;
					found = true;
				}
			}
			if (!found)
				logger.Severe("The ID for " + name_version + " could not be fould!");
			return id;
		}
		#endregion Calculate DiskSpaceNeeded methods

		#region Remove coreqivites
		/// <summary>
		/// The cast assumes the sender is a link label whose grandparent is an UpdatePanel. It
		/// gathers every update that transitively names this one as a corequisite, then removes
		/// those updates from their tabs.
		/// </summary>
		private void RemoveCoreqs(object sender, EventArgs args) {
			UpdatePanel up = (UpdatePanel)((SULinkLabel)sender).Parent.Parent;

			updatehash = new Hashtable();
			updatelist = new ArrayList();
			updatelist.AddRange(criticalupdates.UpdatesList);
			updatelist.AddRange(recommendedupdates.UpdatesList);
			updatelist.AddRange(optionalupdates.UpdatesList);
			foreach (UpdatePanel tup in updatelist)
				if (tup.ValidUpdate)
					updatehash[tup.Update.Id] = tup;

			corequired = new Hashtable();
			ListDependentPackages(up.Update.Package.Name + up.Update.Package.Version);
			RemoveDependentPackages();
			corequired = null;
			updatelist = null;
			updatehash = null;
		}

		/// <summary>
		/// Recursive: any panel listing name_version as a corequisite is recorded and then searched
		/// for in turn. For example, if B needs A and C needs B, starting from A collects B then C.
		/// The ContainsKey check stops a cycle from recursing forever.
		/// </summary>
		private void ListDependentPackages(string name_version) {
			foreach (UpdatePanel up in updatelist) {
				if (up.Update.CoreqId != null && up.Update.CoreqId.Length > 0) {
					foreach (CoreqID cid in up.Update.CoreqId) {
						if ((cid.PackageId + cid.PackageVersion).Equals(name_version)) {
							string newid = up.Update.Package.Name + up.Update.Package.Version;
							if (!corequired.ContainsKey(newid)) {
								AddCorequiredID(newid, up.Update.Id);
								ListDependentPackages(newid);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the ids gathered by ListDependentPackages and removes each panel from the tab that
		/// matches its severity.
		/// </summary>
		private void RemoveDependentPackages() {
			foreach (string id in corequired.Values) {
				// Ids come from updatehash, which only holds valid updates; a dependent that is
				// not valid is not in the list to remove.
				UpdatePanel up = (UpdatePanel)updatehash[id];
				if (up == null)
					continue;
				// Extra updates have no case, so dependents on the extras tab are not removed;
				// extraupdates is also never scanned for dependents.
				switch (up.Update.Package.Severity.Type) {
					case SeverityType.CRITICAL :
						criticalupdates.RemovePackage(up);
						break;
					case SeverityType.RECOMMENDED :
						recommendedupdates.RemovePackage(up);
						break;
					case SeverityType.OPTIONAL :
						optionalupdates.RemovePackage(up);
						break;
				}
			}
		}
		#endregion Remove coreqivites

		/// <summary>
		/// Any resize reruns the full layout, so positions always derive from the current Width and
		/// Height.
		/// </summary>
		private void PickList_Resize(object sender, EventArgs e)
		{
			this.ArrangeItems();
		}
	}
}
