/*
 * Shows one update in the review list as a WinForms panel: collapsed, it is a single line with a
 * plus button and the title; expanded, it also shows a properties subpanel. The details
 * constructor fills texts and visibility in UseDetails before AdjustComponent sizes the controls
 * and runs ArrangeItems, so the measurements use the final texts. ArrangeItems stores the
 * collapsed height in minheight and the expanded height in yvalue, and the Expanded setter
 * switches between them. The checkbox and the defer box are mirrored into the shared
 * UpdateDetails.Type by SynchronizeBox and SynchronizeBoxPackage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rendavan.Beans;
using Rendavan.Util.Log;
using Rendavan.Gui.Util;
using Telrevex.XmlPackageProcessor;

namespace Rendavan.Gui.CustomComponents
{
	/// <summary>
	/// UpdatePanel represents a single update on the review list.
	/// In its minimized state, it displays the name of the update on a single line.
	/// In its expanded state, it occupies more real estate on the review list --
	/// it shows the description of the update and few pertinent information.
	/// </summary>
	public class UpdatePanel:Panel
	{
		private SULabel status;
		private SUCheckBox packagename;
		private SULabel extraname;
		private SULabel summary;
		private SULinkLabel url;
		private SULinkLabel license;
		private SUCheckBox defer;
		private SUButton minbutton;
		private SULinkLabel details;
		private SULabel manufacturer;
		private SULabel version;
		/// <summary>
		/// Container for every detail control; it is hidden while collapsed, and ArrangeItems sets
		/// its height to the stacked rows.
		/// </summary>
		private System.Windows.Forms.Panel properties;
		private SULinkLabel hide;
		private SULabel size;
		private SUButton plusbutton;
		private RendavanLogger logger = RendavanLogger.Instance;
		private bool expanded = false;
		/// <summary>
		/// Set only by UseDetails and false for EXPIRED, NOT_SUPPORTED and CANDIDATE updates; it
		/// stays false when the panel has no details.
		/// </summary>
		private bool validupdate; //whether or not the update can be clicked
		private UpdateDetails updatedetails;
		/// <summary>
		/// Collapsed panel height, packagename.Height + 2, recomputed by each ArrangeItems call.
		/// </summary>
		private int minheight;
		/// <summary>
		/// Expanded panel height computed by ArrangeItems; Expanded reads it, so ArrangeItems must
		/// have run first.
		/// </summary>
		private int yvalue;

		/// <summary>
		/// Without details, updatedetails stays null, so ArrangeItems stops after the title row.
		/// </summary>
		public UpdatePanel()
		{
			logger.Fine("Creating UpdatePanel");
			InitializeComponent();
			AdjustComponent();
		}

		public UpdatePanel(UpdateDetails ud)
		{
			logger.Fine("Creating UpdatePanel, Update received");
			InitializeComponent();
			updatedetails = ud;

			UseDetails();
			AdjustComponent();
		}

		/// <summary>
		/// The sample texts and fixed positions here are placeholders: SetNLSTexts, UseDetails and
		/// ArrangeItems replace them. Both toggle buttons sit at the same spot, with only one
		/// visible.
		/// </summary>
		private void InitializeComponent()
		{
			this.plusbutton = new SUButton();
			this.size = new SULabel();
			this.hide = new SULinkLabel();
			this.properties = new System.Windows.Forms.Panel();
			this.version = new SULabel();
			this.manufacturer = new SULabel();
			this.details = new SULinkLabel();
			this.minbutton = new SUButton();
			this.defer = new SUCheckBox();
			this.license = new SULinkLabel();
			this.packagename = new SUCheckBox();
			this.extraname = new SULabel();
			this.summary = new SULabel();
			this.url = new SULinkLabel();
			this.status = new SULabel();
			this.properties.SuspendLayout();
			this.SuspendLayout();
			// 
			// plusbutton
			// 
			this.plusbutton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.plusbutton.Location = new System.Drawing.Point(7, 7);
			this.plusbutton.Name = "plusbutton";
			this.plusbutton.Size = new System.Drawing.Size(9, 9);
			this.plusbutton.TabIndex = 1;
			this.plusbutton.Click += new EventHandler(MinPlusClick);
			// 
			// size
			// 
			this.size.Location = new System.Drawing.Point(8, 43);
			this.size.Name = "size";
			this.size.Size = new System.Drawing.Size(175, 23);
			this.size.TabIndex = 3;
			this.size.Text = "Size: 212.5 MB";
			// 
			// hide
			// 
			this.hide.Location = new System.Drawing.Point(110, 95);
			this.hide.Name = "hide";
			this.hide.TabIndex = 7;
			this.hide.TabStop = true;
			this.hide.Text = "Decline Update";
			// 
			// properties
			// 
			this.properties.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.properties.Controls.Add(this.license);
			this.properties.Controls.Add(this.hide);
			this.properties.Controls.Add(this.details);
			this.properties.Controls.Add(this.status);
			this.properties.Controls.Add(this.size);
			this.properties.Controls.Add(this.version);
			this.properties.Controls.Add(this.manufacturer);
			this.properties.Controls.Add(this.defer);
			this.properties.Controls.Add(this.summary);
			this.properties.Controls.Add(this.url);
			this.properties.Location = new System.Drawing.Point(40, 24);
			this.properties.Name = "properties";
			this.properties.Size = new System.Drawing.Size(352, 120);
			this.properties.TabIndex = 3;
			this.properties.TabStop = false;
			// 
			// version
			// 
			this.version.Location = new System.Drawing.Point(185, 23);
			this.version.Name = "version";
			this.version.Size = new System.Drawing.Size(145, 23);
			this.version.TabIndex = 2;
			this.version.Text = "Version: 5.0-B011.2";
			// 
			// manufacturer
			// 
			this.manufacturer.Location = new System.Drawing.Point(8, 23);
			this.manufacturer.Name = "manufacturer";
			this.manufacturer.Size = new System.Drawing.Size(175, 23);
			this.manufacturer.TabIndex = 1;
			this.manufacturer.Text = "Manufacturer: Sample Vendor Corp.";
			// 
			// details
			// 
			this.details.Location = new System.Drawing.Point(10, 95);
			this.details.Name = "details";
			this.details.TabIndex = 5;
			this.details.TabStop = true;
			this.details.Text = "View Details";
			// 
			// minbutton
			// 
			this.minbutton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.minbutton.Location = new System.Drawing.Point(7, 7);
			this.minbutton.Name = "minbutton";
			this.minbutton.Size = new System.Drawing.Size(9, 9);
			this.minbutton.TabIndex = 0;
			this.minbutton.Visible = false;
			this.minbutton.Click += new EventHandler(MinPlusClick);
			// 
			// defer
			// 
			this.defer.Location = new System.Drawing.Point(8, 63);
			this.defer.Name = "defer";
			this.defer.Size = new System.Drawing.Size(219, 24);
			this.defer.TabIndex = 0;
			this.defer.Text = "Defer installation (download only)";
			// 
			// license
			// 
			this.license.Location = new System.Drawing.Point(220, 95);
			this.license.Name = "license";
			this.license.TabIndex = 6;
			this.license.TabStop = true;
			this.license.Text = "View License";
			// 
			// packagename
			// 
			this.packagename.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.packagename.Location = new System.Drawing.Point(23, 0);
			this.packagename.Name = "packagename";
			this.packagename.Size = new System.Drawing.Size(397, 24);
			this.packagename.TabIndex = 2;
			this.packagename.Text = "Package Name";
			// 
			// extraname
			// 
			this.extraname.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.extraname.Location = new System.Drawing.Point(23, 5);
			this.extraname.Name = "extraname";
			this.extraname.Size = new System.Drawing.Size(397, 24);
			this.extraname.TabIndex = 2;
			this.extraname.Text = "Extra Name";
			// 
			// summary
			// 
			this.summary.Location = new System.Drawing.Point(8, 23);
			this.summary.Name = "summary";
			this.summary.Size = new System.Drawing.Size(460, 23);
			// 
			// url
			// 
			this.url.Location = new System.Drawing.Point(8, 43);
			this.url.Name = "url";
			this.url.TabIndex = 6;
			this.url.TabStop = true;
			this.url.Text = "Click here for more information";
			// 
			// status
			// 
			this.status.Location = new System.Drawing.Point(185, 43);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(145, 23);
			this.status.TabIndex = 4;
			this.status.Text = "Status: Deferred";
			// 
			// UpdatePanel
			// 
			this.Controls.Add(this.minbutton);
			this.Controls.Add(this.properties);
			this.Controls.Add(this.plusbutton);
			this.Controls.Add(this.packagename);
			this.Controls.Add(this.extraname);
			this.Name = "Update";
			this.Size = new System.Drawing.Size(420, 159);
			this.properties.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region Setup UI
		/// <summary>
		/// Must run after UseDetails, because the sizes are measured from the texts that UseDetails
		/// sets.
		/// </summary>
		private void AdjustComponent()
		{
			logger.Finer("Adjusting UpdatePanel");
			SetNLSTexts();
			this.BackColor = SystemColors.Window;

			packagename.Font = Tools.UpdateFont;
			packagename.Size = Tools.GetOptimumSize(packagename);
			extraname.Font = Tools.UpdateFont;
			extraname.Size = Tools.GetOptimumSize(extraname);
			minheight= packagename.Height+2;

			properties.Visible = false;
			properties.Location = new Point(40, minheight-1);

			minbutton.BackgroundImage = ResourceManager.Minus;
			plusbutton.BackgroundImage = ResourceManager.Plus;
			// Centres the 9-pixel toggle button on the title row; for example, a height of 24
			// gives y = 8, so the button spans 8 to 17.
			Point p = new Point(7, packagename.Height/2-4);
			minbutton.Location = p; plusbutton.Location = p;


			manufacturer.Size = Tools.GetLineSize(manufacturer);
			version.Size = Tools.GetLineSize(version);
			size.Size = Tools.GetLineSize(size);
			status.Size = Tools.GetLineSize(status);
			defer.Size = Tools.GetLineSize(defer);
			details.Size = Tools.GetLineSize(details);
			license.Size = Tools.GetLineSize(license);
			summary.Size = Tools.GetOptimumSize(summary);
			url.Size = Tools.GetLineSize(url);
			hide.Size = Tools.GetLineSize(hide);

			//register event handler
			defer.CheckedChanged += new EventHandler(SynchronizeBox);

			ArrangeItems();
		}

		private void ParentSizeChanged(Object sender, System.EventArgs args)
		{}

		private void SetNLSTexts()
		{
			logger.Finer("Loading UpdatePanel NLS Strings");
			properties.Text = ResourceManager.GetString("PROPERTIES_TEXT");			
			defer.Text = ResourceManager.GetString("DEFER_UPDATE_TEXT");			
			details.Text = ResourceManager.GetString("VIEW_DETAILS_TEXT");			
			license.Text = ResourceManager.GetString("VIEW_LICENSE_TEXT");			
			hide.Text = ResourceManager.GetString("HIDE_UPDATE_TEXT");			
			url.Text = ResourceManager.GetString("VIEW_URL_TEXT");			
		}

		private void LogSelectedPackage(object sender, System.EventArgs args)
		{
			if(packagename.Checked)
				logger.Info("Selected to install: "+updatedetails.Update.Title + ", with ID=" + updatedetails.Update.Id);
		}

		/// <summary>
		/// Public so it can be re-run to lay out the controls again after widths change. Rows stack
		/// from y = 0 inside properties, and the total y becomes the expanded height.
		/// </summary>
		public void ArrangeItems()
		{
			logger.Finer("Arranging Update Panel components");
			int x=8, y=0;		//x, and y coordinate
			packagename.Size = Tools.GetOptimumSize(packagename);
			extraname.Size = Tools.GetOptimumSize(extraname);
			minheight= packagename.Height+2;

			properties.Location = new Point(40, minheight-1);

			Point p = new Point(7, packagename.Height/2-4);
			minbutton.Location = p; plusbutton.Location = p;

			// A panel made without details has no items to arrange.
			if(updatedetails == null)
				return;

			// PICK_LIST updates show the defer box and the Decline link instead of the status
			// label.
			bool pickList = updatedetails.Update.Status.Equals(UpdateStatus.PICK_LIST);
			// OPTION-severity entries show only the summary and the more-information link.
			if(updatedetails.Update.Package.Severity.Type.Equals(SeverityType.OPTION))
			{
				summary.Location = new Point(x,y);
				y+=summary.Height;

				url.Location = new Point(x,y);
				y+=url.Height;				
			}
			else
			{
				bool license = updatedetails.Update.LicenseAvailable;
				// Falls back to one item per row when either pair plus a 10 px gap is wider than
				// properties; for example, 175 + 145 + 10 = 330 fits a width of 352, giving two
				// columns.
				if(manufacturer.Width + version.Width + 10 > properties.Width
					|| size.Width + (pickList?0:status.Width) + 10 > properties.Width)
				{
					manufacturer.Location = new Point(x,y);
					y+=manufacturer.Height;

					version.Location = new Point(x,y);
					y+=version.Height;

					size.Location = new Point(x,y);
					y+=size.Height;

					if(!pickList)
					{
						status.Location = new Point(x,y);
						y+=status.Height;
					}
					else
					{
						defer.Location = new Point(x,y);
						y+=defer.Height;
					}
				}
				else
				{
					manufacturer.Location = new Point(x,y);
					version.Location = new Point(x + manufacturer.Width + 10,y);
					y+=version.Height;

					size.Location = new Point(x,y);
					status.Location = new Point(x + size.Width + 10 ,y);
					y+=size.Height;

					if(pickList)
					{
						defer.Location = new Point(x,y);
						y+=defer.Height;
					}
				}
				
				// linksRight tracks the right edge of the link row so far. Each further link goes 10 px to
				// its right if it fits, otherwise onto a new line at x.
				int linksRight = x+details.Width;
				details.Location = new Point(x,y);
				if(license)
				{
					if(linksRight+10+this.license.Width < properties.Width)
					{
						this.license.Location = new Point(linksRight+10, y);
						linksRight += 10 + this.license.Width;
						if(pickList)
						{
							if(linksRight+10+hide.Width < properties.Width)
							{
								hide.Location = new Point(linksRight+10,y);
								y+= hide.Height;
							}
							else
							{
								y+=details.Height;
								hide.Location = new Point(x,y);
								y+=hide.Height;
							}
						}
						else
						{
							y+=this.license.Height;
						}
					}
					else
					{
						// License wraps under details and restarts the right edge from x.
						y+=details.Height;
						linksRight = x + this.license.Width;
						this.license.Location = new Point(x,y);						
						if(pickList)
						{
							if(linksRight+10+hide.Width < properties.Width)
							{
								hide.Location = new Point(linksRight+10,y);
								y+= hide.Height;
							}
							else
							{
								y+= details.Height;
								hide.Location = new Point(x,y);
								y+= hide.Height;
							}											
						}
						else
						{
							y+=this.license.Height;
						}
					}
				}
				else if(pickList)
				{

					if(linksRight+10+hide.Width < properties.Width)
					{
						hide.Location = new Point(linksRight+10,y);
						y+= hide.Height;
					}
					else
					{
						y+=details.Height;
						hide.Location = new Point(x,y);
						y+=hide.Height;
					}
				}
				else
				{
					// With only the details link, a row of license height is still reserved.
					y+=this.license.Height;
				}
			}
			properties.Size = new Size(properties.Width, y);
			// properties starts at minheight - 1, so this leaves 6 px below its bottom edge.
			yvalue = y + minheight+5;
			if(expanded)
				this.Height = yvalue;
			else
				this.Height = minheight;
		}

		/// <summary>
		/// Both toggle buttons share this handler; the Expanded setter swaps which one is visible.
		/// </summary>
		private void MinPlusClick(Object sender, System.EventArgs e)
		{
			if(expanded)
				Expanded = false;
			else
				Expanded = true;
		}

		private void UseDetails()
		{
			logger.Finer("Populating UpdatePanel with Update details.");
			if(updatedetails.Update.Package.Severity.Type.Equals(SeverityType.OPTION))
			{
				// Option entries show the title in a plain label, so they offer no checkbox to
				// select.
				extraname.Text = updatedetails.Update.Title;

				packagename.Visible = false;
				summary.Text = updatedetails.Update.Summary;				
				url.Text = ResourceManager.GetString("VIEW_URL_TEXT");
				summary.Visible = true;
				url.Visible = true;

				manufacturer.Visible = false;
				version.Visible = false;
				size.Visible = false;
				status.Visible = false;
				license.Visible = false;
				defer.Visible = false;
				details.Visible = false;
				hide.Visible = false;

				validupdate = true;
			}
			else
			{
				extraname.Visible = false;
				summary.Visible = false;
				url.Visible = false;

				packagename.Text = updatedetails.Update.Title;
				manufacturer.Text = ResourceManager.GetString("MANUFACTURER_TEXT",updatedetails.Update.Package.Vendor.VendorValue);
				version.Text = ResourceManager.GetString("VERSION_TEXT",updatedetails.Update.Package.Version);
				size.Text = ResourceManager.GetString("SIZE_TEXT",Tools.GetByteSize(updatedetails.Update.Package.DiskSpaceNeeded.Space));				
				
				if(updatedetails.Update.Status.Equals(UpdateStatus.PICK_LIST))
				{
					status.Visible = false;
					validupdate = true;
				}
				else
				{
					if(updatedetails.Update.Status.Equals(UpdateStatus.EXPIRED) 
						|| updatedetails.Update.Status.Equals(UpdateStatus.NOT_SUPPORTED)
						|| updatedetails.Update.Status.Equals(UpdateStatus.CANDIDATE))
					{
						validupdate = false;
						// Disables the checkbox and the whole properties subpanel, including its
						// links.
						EnableUpdate = false;
					}
					else
						validupdate = true;
					status.Text = ResourceManager.GetString("STATUS_TEXT",GetStatus(updatedetails.Update.Status));					

					// Only pick-list updates offer deferring or declining.
					defer.Visible = false;
					hide.Visible = false;


				}
				if(!updatedetails.Update.LicenseAvailable)
					license.Visible = false;
			}
		}

		/// <summary>
		/// Checking defer forces the package checkbox on and sets TODEFER; with
		/// SynchronizeBoxPackage also attached, that re-entry matches none of its branches and
		/// leaves Type unchanged.
		/// </summary>
		private void SynchronizeBox(Object sender, System.EventArgs args)
		{			
			if(defer.Checked){				
				updatedetails.Type = UpdateDetails.ReviewType.TODEFER;
				if(!packagename.Checked)
					packagename.Checked = true;
				logger.Info("Selected to defer: "+updatedetails.Update.Title + ", with ID=" + updatedetails.Update.Id);
			}
			else if(packagename.Checked){
				updatedetails.Type = UpdateDetails.ReviewType.REVIEW;	
				logger.Info("Selected to install: "+updatedetails.Update.Title + ", with ID=" + updatedetails.Update.Id);
			}
			else
				updatedetails.Type = UpdateDetails.ReviewType.PICKLIST;
		}

		/// <summary>
		/// Unchecking the package while defer is checked only clears defer; its CheckedChanged then
		/// runs SynchronizeBox, which sets PICKLIST.
		/// </summary>
		private void SynchronizeBoxPackage(Object sender, System.EventArgs args)
		{
				if(!packagename.Checked && defer.Checked)
					defer.Checked = false;
				else if(packagename.Checked && !defer.Checked)
				{					
					updatedetails.Type = UpdateDetails.ReviewType.REVIEW;
					logger.Info("Selected to install: "+updatedetails.Update.Title + ", with ID=" + updatedetails.Update.Id);
				}
				else if(!packagename.Checked)
					updatedetails.Type = UpdateDetails.ReviewType.PICKLIST;
		}		

		/// <summary>
		/// Statuses without a case fall back to the enum name, so CANDIDATE is shown as
		/// "CANDIDATE".
		/// </summary>
		private string GetStatus(UpdateStatus status)
		{
			string retval = status.ToString();
			switch(status)
			{
				case UpdateStatus.DEFERRED:				
					retval = ResourceManager.GetString("DEFERRED_TEXT");				
					break;
				case UpdateStatus.EXPIRED:					
					retval = ResourceManager.GetString("EXPIRED_TEXT");
					break;
				case UpdateStatus.NOT_SUPPORTED:					
					retval = ResourceManager.GetString("NOT_SUPPORTED_TEXT");										
					break;
			}
			return retval;
		}
		#endregion

		#region Properties
		private bool EnableUpdate{
			get{ return packagename.Enabled;}
			set{ 
				packagename.Enabled = value;
				properties.Enabled = value;
			}
		}

		#endregion


		protected override void OnPaint(PaintEventArgs e)
		{
			// Draws a separator on the bottom pixel row between stacked panels.
			e.Graphics.DrawLine(SystemPens.ActiveBorder, 0, Height-1, Width-1, Height-1);

			base.OnPaint (e);
		}

		#region Public

		public UpdateDetails UpdateDetails
		{
			get{ return updatedetails; }
		}

		public Update Update
		{
			get{ return updatedetails.Update;}
		}

		/// <summary>
		/// The setter only acts for PICK_LIST, DEFERRED and DECLINED updates and ignores other
		/// statuses; the getter always reads the checkbox.
		/// </summary>
		public bool Checked{
			get{ return packagename.Checked;}
			set{
				if(updatedetails.Update.Status.Equals(UpdateStatus.PICK_LIST) 
					|| updatedetails.Update.Status.Equals(UpdateStatus.DEFERRED)
					|| updatedetails.Update.Status.Equals(UpdateStatus.DECLINED)){
					packagename.Checked = value;
				}
			}
		}

		public bool ToDefer{
			get{ return defer.Checked;}
			set{ defer.Checked = value;}
		}

		public bool Expanded
		{
			get{ return expanded; }
			set{ 
				expanded = value;				
				// Mirrored into UpdateDetails so the expansion state travels with the update data.
				updatedetails.Expanded = value;
				if(value)
				{
					minbutton.Visible = true; plusbutton.Visible = false;
					// Focus moves to the button that stays visible, so keyboard focus does not
					// stay on a hidden control.
					minbutton.Focus();
					properties.Visible = true;
					this.Height = yvalue;
				}
				else
				{					
					minbutton.Visible = false; plusbutton.Visible = true;
					plusbutton.Focus();
					properties.Visible = false;
					this.Height = minheight;
				}
					
				this.Invalidate();
			}
		}

		/// <summary>
		/// Raw DiskSpaceNeeded.Space value, the same one UseDetails formats with Tools.GetByteSize
		/// for the size label.
		/// </summary>
		public long DiskSize{
			get{return updatedetails.Update.Package.DiskSpaceNeeded.Space;}
		}
		
		/// <summary>
		/// Read-only property to identify whether or not the update can be selected
		/// </summary>
		public bool ValidUpdate{
			get{ return validupdate;}
		}

		/// <summary>
		/// The caller's handler is attached before SynchronizeBoxPackage, so it runs first and sees
		/// Type before it is updated.
		/// </summary>
		public void SetCheckUpdateAction(EventHandler eh)
		{
			packagename.CheckedChanged += eh;
			packagename.CheckedChanged += new EventHandler(SynchronizeBoxPackage);
		}

		/// <summary>
		/// Attached after MinPlusClick, so the caller's handler already sees the toggled Expanded
		/// value.
		/// </summary>
		public void SetExpandUpdateAction(EventHandler eh)
		{
			plusbutton.Click += eh;
			minbutton.Click += eh;
		}		

		public void SetDeferAction(EventHandler eh)
		{
			// The caller's handler runs before this SynchronizeBox subscription and before Type is
			// updated by it.
			defer.CheckedChanged += eh;
			defer.CheckedChanged += new EventHandler(SynchronizeBox);
		}

		public void SetDetailsAction(EventHandler eh)
		{
			details.Click += eh;
		}

		public void SetHideAction(EventHandler eh)
		{
			hide.Click += eh;
		}

		public void SetLicenseAction(EventHandler eh)
		{
			license.Click += eh;
		}

		public void SetUrlAction(EventHandler eh)
		{
			url.Click += eh;
		}


		#endregion
	}
}
