/*
 * Builds a review list: ReviewGrid makes one ReviewUpdate row for each UpdateDetails whose Type is
 * not PICKLIST, stacks the rows in an inner panel under a bold title, and shows a localized "no
 * selections" label when no rows remain. Each row's button leads to ReviewButtonPressed, which
 * drops the row, sets its details' Type back to PICKLIST, shrinks the grid and runs the handler
 * given to the constructor. The UpdateDetails objects are shared with the caller, so Type changes
 * made by the defer checkbox or by removal show through AllUpdateDetails. UpdatesToInstall and
 * UpdatesToDefer rebuild their arrays from the rows' current Types on every read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Rendavan.Gui.CustomComponents
{
	/// <summary> The panel listing the updates selected for review.
	/// Each listed update has a Button for its action.
	/// </summary>
	public class ReviewGrid : Panel
    {
		private SULabel title;
		private Panel updatepanel;
		private List<ReviewUpdate> updatelist;
		private UpdateDetails[] updatedetails;
        private SULabel empty;
        private int ylocation = 0;

        private EventHandler reviewhandler;
		private Rendavan.Beans.Update[] updatestoinstall = null;
		private Rendavan.Beans.Update[] updatestodefer = null;

		private readonly Rendavan.Util.Log.RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;
		
		public ReviewGrid(UpdateDetails[] upd, EventHandler eh)
		{
			logger.Fine("Creating Review Grid");
			updatedetails = upd;
			reviewhandler = eh;
			// The order matters: InitializeComponent creates title and updatepanel,
			// AdjustComponent creates the empty label and updatelist, and UseUpdates needs all of
			// them.
			InitializeComponent();
			AdjustComponent();
			UseUpdates();
		}
		
		private void  InitializeComponent()
		{
			updatepanel = new Panel();
			title = new SULabel();
			SuspendLayout();
			//
			// updatepanel
			//
			updatepanel.Dock = DockStyle.Fill;
			updatepanel.Location = new System.Drawing.Point(0, 23);
			updatepanel.Name = "updatepanel";
			updatepanel.Size = new System.Drawing.Size(400, 87);
			updatepanel.TabIndex = 1;
			//
			// title
			//
			title.BackColor = SystemColors.ControlLight;
			title.Dock = DockStyle.Top;
			title.Location = new System.Drawing.Point(0, 0);
			title.Name = "title";
			title.Size = new System.Drawing.Size(400, 23);
			title.TabIndex = 0;
			title.Text = "Type Of Updates";
			title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			
			//
			// ReviewGrid
			//
			Controls.Add(updatepanel);
			Controls.Add(title);
			Name = "ReviewGrid";
			Size = new System.Drawing.Size(400, 500);
			ResumeLayout(false);
		}
		
		private void  AdjustComponent()
		{
			logger.Fine("Adjusting Review Grid");
			empty = new SULabel();
			empty.Location = new System.Drawing.Point(21, 10);
			empty.Name = "NoneSelected";
			empty.AutoSize = true;
			empty.Text = Util.ResourceManager.GetString("NO_SELECTIONS_TEXT");
			updatelist = new List<ReviewUpdate>();
			title.Font = Util.Tools.BoldFont;
			// Font.Size is a float and the cast truncates, so an 8.25pt bold font gives a title
			// height of 8 + 10 = 18.
			title.Height = 10 + (int)title.Font.Size;
			// The grid starts as tall as the title; AddUpdate and AddEmpty then grow Height as
			// rows or the empty label are added.
			Height = title.Height;
			BackColor = SystemColors.Window;
		}
		
		/// <summary> This puts the updates and empty label in the correct locations.
		/// Also adjusts other properties that might have changed.
		/// </summary>
		public void  ArrangeItems()
		{
			
			// Recomputes the stack from zero. For rows 60, 70 and 80 high, they land at y 0, 60
			// and 130, and Height becomes 210 plus the title height. With no rows it reserves the
			// same 20 + label height that AddEmpty adds.
			ylocation = 0;
			if (updatelist.Count == 0)
			{
				ylocation = 20 + empty.Height;
            }
			else
			{
				foreach (ReviewUpdate update in updatelist)
				{
					update.Location = new Point(0, ylocation);
					update.Width = updatepanel.Width;
					ylocation += update.Height;
                }
            }
			
			Height = ylocation + title.Height;
		}
		
		/// <summary>
		/// Reads and writes the title label, so setting the grid's Text renames its header.
		/// </summary>
		public override string Text
		{
			get
			{
				return title.Text;
			}
			
			set
			{
				title.Text = value;
			}
		}
		
		private void  SetTabOrder()
		{
			int count = updatelist.Count;
			int rolling = 1;
			foreach (ReviewUpdate u in updatelist)
			{
				// Gives descending indices: with three rows, the first added gets 2 and the last
				// gets 0. Top-docked controls added later sit above earlier ones, so tabbing
				// follows the rows from the top of the screen.
				u.TabIndex = count - rolling++;
			}
		}
		
		private void  UseUpdates()
		{
			foreach (UpdateDetails d in updatedetails)
			{
				// PICKLIST entries get no row here; they stay in updatedetails and are still
				// returned by AllUpdates.
				if (!d.Type.Equals(UpdateDetails.ReviewType.PICKLIST))
				{
					ReviewUpdate u = new ReviewUpdate(d);
					u.SetReviewAction(new EventHandler(ReviewButtonPressed));
					AddUpdate(u);
                }
            }
            if (updatelist.Count == 0)
            {
                AddEmpty();
            }
            SetTabOrder();
		}
		
		private void  AddUpdate(ReviewUpdate u)
		{
			u.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			u.Dock = DockStyle.Top;
			// Dock Top places the row, so ylocation only tracks the running total here;
			// ArrangeItems resets it later.
			ylocation += u.Height;
			updatepanel.Controls.Add(u);
			updatelist.Add(u);
			Height += u.Height;
		}
		
		private void AddEmpty()
		{
			updatepanel.Controls.Add(empty);
			// Uses the same 20-pixel margin as the empty case in ArrangeItems, so both give the
			// same grid height.
			Height += 20 + empty.Height;
			empty.Invalidate();
		}
		
		private void  ReviewButtonPressed(System.Object sender, EventArgs args)
		{
			//The ARG is a button, who's parent is a panel...who's parent is ReviewUpdate
			ReviewUpdate toremove = (ReviewUpdate)((SUButton) sender).Parent.Parent;
			
			// The row must leave both the panel and updatelist; the install, defer, size and count
			// properties all read updatelist.
			updatepanel.Controls.Remove(toremove);
			updatelist.Remove(toremove);
			// Because UpdateDetails is shared with the caller, this Type change is what the parent
			// handler sees afterwards.
			toremove.UpdateDetails.Type = UpdateDetails.ReviewType.PICKLIST; //Putting it back up
			updatepanel.Height -= toremove.Height;
			// Each removal takes exactly one row height back out of the height added by AddUpdate.
			Height -= toremove.Height;
			if (updatelist.Count == 0)
				AddEmpty();
			
			// Invokes the delegated eventhandler of the Parent
			// The eventhandler is received as a param when the reviewgrid is creatd
			// Eventhanlder is the variable reviewhandler
            Invoke(this.reviewhandler);
        }
		
		//THIS IS HACK.
		//UpdatePanel should be grabbing status and options and deal with that
		//on it's own
		public Rendavan.Beans.Update[] UpdatesToInstall
		{
			get
			{
				// Recomputed on each read, so it reflects defer checkboxes changed since the last
				// call and returns a new array each time.
				ProcessUpdatesToInstallDefer();
				return updatestoinstall;
			}
		}
		
		public Rendavan.Beans.Update[] UpdatesToDefer
		{
			get
			{
				ProcessUpdatesToInstallDefer();
				return updatestodefer;
			}
		}
		
		public int UpdatesCount
		{
			get
			{
				return updatelist.Count;
			}
		}
		
		public long UpdatesSize
		{
			get
			{
				// Sums only the rows still listed. For rows needing 100 and 250, the result is
				// 350; removed and pick-list updates are not counted.
				long size = 0;
				foreach (ReviewUpdate u in updatelist)
					size += u.UpdateDetails.Update.Package.DiskSpaceNeeded.Space;
				return size;
			}
		}

        public Rendavan.Beans.Update[] AllUpdates
        {
        	get
        	{
        		// Covers every UpdateDetails passed to the constructor, whatever its Type, in the
        		// original order.
        		Rendavan.Beans.Update[] allupdates = new Rendavan.Beans.Update[updatedetails.Length];
        		for (int i=0; i<allupdates.Length; i++)
        			allupdates[i] = updatedetails[i].Update;
	        		
        		return allupdates;
        	}
        }

		public UpdateDetails[] AllUpdateDetails
		{
			// Returns the constructor's array itself, so callers see and share every Type change.
			get { return updatedetails; }
		}
		
		private void ProcessUpdatesToInstallDefer()
		{
			// Uses two passes, counting first and then filling, so each array is sized exactly.
			// For rows REVIEW, TODEFER, REVIEW, the install array gets 2 entries and the defer
			// array 1. Types other than REVIEW and TODEFER, such as HIDDEN, go into neither array.
			int install=0, defer=0;
			foreach (ReviewUpdate u in updatelist)
			{
				if (u.UpdateDetails.Type.Equals(UpdateDetails.ReviewType.REVIEW))
					install++;
				else if (u.UpdateDetails.Type.Equals(UpdateDetails.ReviewType.TODEFER))
					defer++;
			}
			updatestoinstall = new Rendavan.Beans.Update[install];
			updatestodefer = new Rendavan.Beans.Update[defer];
			
			install=0; defer=0;
			foreach (ReviewUpdate u in updatelist)
			{
				if (u.UpdateDetails.Type.Equals(UpdateDetails.ReviewType.REVIEW))
					updatestoinstall[install++] = u.UpdateDetails.Update;
				else if (u.UpdateDetails.Type.Equals(UpdateDetails.ReviewType.TODEFER))
					updatestodefer[defer++] = u.UpdateDetails.Update;
			}
		}
    }

	/// <summary> A small UserControl which displays the Collapsed view of the updates status
	/// </summary>
	public class ReviewUpdate : Panel
    {
        private SULabel status;
        private SULinkLabel license;
        private SUCheckBox defer;
        private SULinkLabel details;
        private SULabel manufacturer;
        private SULabel version;
        private Panel properties;
        private SULabel size;
        private SUButton reviewbutton;
        private SULabel packagename;
        private Panel buttonpanel;
        
        private UpdateDetails updatedetails;
        /// <summary>
        /// The package name height plus 2; the properties and button panels start one pixel above
        /// this offset.
        /// </summary>
        private int minheight;
		private readonly Rendavan.Util.Log.RendavanLogger logger = Rendavan.Util.Log.RendavanLogger.Instance;
		
		public ReviewUpdate()
		{
			logger.Fine("Creating ReviewUpdate");
			InitializeComponent();
			AdjustComponent();
		}

		/// <summary>
		/// Details must be stored before UseDetails and AdjustComponent, because both read
		/// updatedetails; the parameterless constructor leaves it null, so the row has no items
		/// to arrange.
		/// </summary>
		public ReviewUpdate(UpdateDetails ud)
		{
			logger.Fine("Creating ReviewUpdate, Update received");
			InitializeComponent();
			updatedetails = ud;
			UseDetails();
			AdjustComponent();
        }

        private void InitializeComponent()
		{
			size = new SULabel();
			properties = new Panel();
			license = new SULinkLabel();
			details = new SULinkLabel();
			status = new SULabel();
			version = new SULabel();
			manufacturer = new SULabel();
			defer = new SUCheckBox();
			buttonpanel = new Panel();
			reviewbutton = new SUButton();
			packagename = new SULabel();
			properties.SuspendLayout();
			buttonpanel.SuspendLayout();
			SuspendLayout();
			//
			// size
			//
			size.Location = new System.Drawing.Point(8, 43);
			size.Name = "size";
			size.Size = new System.Drawing.Size(80, 13);
			size.TabIndex = 3;
			size.Text = "Size: 212.5 MB";
			//
			// properties
			//
			properties.Controls.Add(license);
			properties.Controls.Add(details);
			properties.Controls.Add(status);
			properties.Controls.Add(size);
			properties.Controls.Add(version);
			properties.Controls.Add(manufacturer);
			properties.Controls.Add(defer);
			properties.Location = new System.Drawing.Point(16, 24);
			properties.Name = "properties";
			properties.Size = new System.Drawing.Size(280, 120);
			properties.TabIndex = 3;
			//
			// license
			//
			license.Location = new System.Drawing.Point(184, 95);
			license.Name = "license";
			license.Size = new System.Drawing.Size(72, 23);
			license.TabIndex = 7;
			license.TabStop = true;
			license.Text = "View License";
			//
			// details
			//
			details.Location = new System.Drawing.Point(10, 95);
			details.Name = "details";
			details.Size = new System.Drawing.Size(70, 23);
			details.TabIndex = 5;
			details.TabStop = true;
			details.Text = "View Details";
			//
			// status
			//
			status.Location = new System.Drawing.Point(104, 43);
			status.Name = "status";
			status.Size = new System.Drawing.Size(88, 13);
			status.TabIndex = 4;
			status.Text = "Status: Deferred";
			//
			// version
			//
			version.Location = new System.Drawing.Point(176, 23);
			version.Name = "version";
			version.Size = new System.Drawing.Size(104, 17);
			version.TabIndex = 2;
			version.Text = "Version: 5.0-B011.2";
			//
			// manufacturer
			//
			manufacturer.Location = new System.Drawing.Point(8, 23);
			manufacturer.Name = "manufacturer";
			manufacturer.Size = new System.Drawing.Size(160, 17);
			manufacturer.TabIndex = 1;
			manufacturer.Text = "Manufacturer: Intervideo Corp.";
			//
			// defer
			//
			defer.Location = new System.Drawing.Point(8, 63);
			defer.Name = "defer";
			defer.Size = new System.Drawing.Size(184, 24);
			defer.TabIndex = 0;
			defer.Text = "Defer installation (download only)";
			//
			// buttonpanel
			//
			buttonpanel.Controls.Add(reviewbutton);
			buttonpanel.Location = new System.Drawing.Point(296, 24);
			buttonpanel.Name = "buttonpanel";
			buttonpanel.Size = new System.Drawing.Size(96, 120);
			buttonpanel.TabIndex = 4;
			//
			// reviewbutton
			//
			reviewbutton.Location = new System.Drawing.Point(24, 48);
			reviewbutton.Name = "reviewbutton";
			reviewbutton.Size = new System.Drawing.Size(56, 23);
			reviewbutton.TabIndex = 0;
			reviewbutton.Text = "Remove";
			//
			// packagename
			//
			packagename.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			packagename.Location = new System.Drawing.Point(0, 0);
			packagename.Name = "packagename";
			packagename.TabIndex = 5;
			packagename.Text = "Package Name";
			//
			// ReviewUpdate
			//
			Controls.Add(packagename);
			Controls.Add(buttonpanel);
			Controls.Add(properties);
			Name = "ReviewUpdate";
			properties.ResumeLayout(false);
			buttonpanel.ResumeLayout(false);
			ResumeLayout(false);
		}
		
		private void  AdjustComponent()
		{
			logger.Finer("Adjusting UpdatePanel");
			SetNLSTexts();
			packagename.Width = Width;
			BackColor = SystemColors.Window;
            packagename.Font = Rendavan.Gui.Util.Tools.UpdateFont;
			packagename.Size = Util.Tools.GetOptimumSize(packagename);
			
			// For example, a 20-pixel package name gives a minheight of 22, and the properties
			// panel is placed at y 21.
			minheight = packagename.Height + 2;
			properties.Location = new System.Drawing.Point(0, minheight - 1);
			manufacturer.Size = Util.Tools.GetLineSize(manufacturer);
			version.Size = Util.Tools.GetLineSize(version);
			size.Size = Util.Tools.GetLineSize(size);
			status.Size = Util.Tools.GetLineSize(status);
			defer.Size = Util.Tools.GetLineSize(defer);
			details.Size = Util.Tools.GetLineSize(details);
			license.Size = Util.Tools.GetLineSize(license);
			reviewbutton.Size = Util.Tools.GetLineSize(reviewbutton);
			ArrangeItems();
			//To adjust with any size changes during runtime
			SizeChanged += (AdjustSize);
			// The checkbox click is what moves the shared details between REVIEW and TODEFER; see
			// AdjustDefer.
			defer.Click += (AdjustDefer);
		}
		
		private void  SetNLSTexts()
		{
			logger.Finer("Loading ReviewUpdate NLS Strings");			
			properties.Text = Util.ResourceManager.GetString("PROPERTIES_TEXT");
			defer.Text = Util.ResourceManager.GetString("DEFER_UPDATE_TEXT");
			details.Text = Util.ResourceManager.GetString("VIEW_DETAILS_TEXT");
			license.Text = Util.ResourceManager.GetString("VIEW_LICENSE_TEXT");
			
			// A row with no details is treated as REVIEW. Only HIDDEN rows get the unhide caption;
			// every other Type shows remove.
			switch (updatedetails == null ? UpdateDetails.ReviewType.REVIEW : updatedetails.Type)
			{
				case UpdateDetails.ReviewType.REVIEW:
				case UpdateDetails.ReviewType.TODEFER:
					reviewbutton.Text = Util.ResourceManager.GetString("REMOVE_TEXT");
					break;
				
				case UpdateDetails.ReviewType.HIDDEN:
					reviewbutton.Text = Util.ResourceManager.GetString("UNHIDE_TEXT");
					break;
				
				default:
					reviewbutton.Text = Util.ResourceManager.GetString("REMOVE_TEXT");
					break;
			}
		}
		
		/// <summary> Align all the components correctly.</summary>
		private void  ArrangeItems()
		{
			logger.Finer("Arranging ReviewUpdate components");
			packagename.Size = Util.Tools.GetOptimumSize(packagename);
			minheight = packagename.Height + 2;
			properties.Location = new System.Drawing.Point(0, minheight - 1);
			reviewbutton.Size = Util.Tools.GetLineSize(reviewbutton);
			buttonpanel.Width = reviewbutton.Width + 15;
			properties.Width = Width - buttonpanel.Width;
			
			int x = 10;
			int y = 0;
			// Without details, only the header and button widths are set; the heights of the row
			// and its panels are left unchanged.
			if (updatedetails == null)
				return;
			
			bool pickList = updatedetails.Update.Status.Equals(Rendavan.Beans.UpdateStatus.PICK_LIST);
			bool licenseAvailable = updatedetails.Update.LicenseAvailable;
			
			//If can't accomodate 3+ things in a column, then 1+1+3
			if (manufacturer.Width + version.Width + 20 > properties.Width ||
				size.Width + (pickList?0:status.Width) + 20 > properties.Width)
			{
				manufacturer.Location = new System.Drawing.Point(x, y);
				y+= manufacturer.Height; 
				
				version.Location = new System.Drawing.Point(x, y);
				y+= version.Height;
				
				size.Location = new System.Drawing.Point(x, y);
				y+= size.Height;
				
				// In the single column, the pick-list defer checkbox takes the line status would
				// have used.
				if (!pickList)
				{
					status.Location = new System.Drawing.Point(x, y);
					y+= status.Height;
				}
				else
				{
					defer.Location = new System.Drawing.Point(x, y);
					y+= defer.Height;
				}
			}
			else
			{
				manufacturer.Location = new System.Drawing.Point(x, y);
				version.Location = new System.Drawing.Point(x + manufacturer.Width+10, y);
				y+=version.Height;
				
				size.Location = new System.Drawing.Point(x, y);
				// Status is positioned even for pick-list updates, but UseDetails has hidden it,
				// so only the defer line below adds height.
				status.Location = new System.Drawing.Point(x + size.Width + 10, y);
				y+=size.Height;
				
				if (pickList) //no status ,so compensate
				{
					defer.Location = new System.Drawing.Point(x, y);
					y+=defer.Height;
				}
			}
			
			// The details and license links show only for hidden updates, matching what UseDetails
			// makes visible.
			if (updatedetails.Type.Equals(UpdateDetails.ReviewType.HIDDEN))
			{
				int nextdetails = x + details.Width;
				details.Location = new System.Drawing.Point(x, y);
				
				if (licenseAvailable) //if abailable, later.
				{
					// License goes beside details if it fits. With x 10, details 70 wide and
					// license 72 wide, 80 + 10 + 72 = 162, which fits within a 280-wide panel.
					if (nextdetails + 10 + license.Width < properties.Width)
					{
						license.Location = new System.Drawing.Point(nextdetails + 10, y);
						nextdetails += 10 + license.Width;
						y+= license.Height;
					}
					else
					{
						y+= details.Height;
						nextdetails = x + license.Width;
						license.Location = new System.Drawing.Point(x, y);
						y+=license.Height;
					}
				}
				else //else compensate
				{
					y+= details.Height;
				}
			}
			
			// Both side panels share the content height, and the row adds minheight for the name
			// header above them.
			properties.Height = y;
			buttonpanel.Height = y;
			Height = y + minheight;
			buttonpanel.Location = new System.Drawing.Point(Width - buttonpanel.Width, minheight - 1);
			// Centers the button vertically. In a 60-high panel, a 23-high button goes at 30 - 11
			// = 19.
			reviewbutton.Location = new System.Drawing.Point(5, buttonpanel.Height/2 - reviewbutton.Height/2);
		}
		
		private void  AdjustSize(System.Object sender, System.EventArgs args)
		{
			ArrangeItems();
		}

        private void AdjustDefer(System.Object sender, System.EventArgs args)
        {
            // Writes straight into the shared UpdateDetails, which the grid reads when it builds
            // its install and defer lists.
            if (defer.Checked)
                updatedetails.Type = UpdateDetails.ReviewType.TODEFER;
            else
                updatedetails.Type = UpdateDetails.ReviewType.REVIEW;
        }
		
		private void  UseDetails()
		{
			logger.Finer("Populating ReviewUpdate with Update details.");
			// The links and checkbox start hidden; only the pick-list and HIDDEN branches below
			// turn them back on.
			details.Visible = false;
			license.Visible = false;
			defer.Visible = false;
			packagename.Text = updatedetails.Update.Title;
			
			manufacturer.Text = Util.ResourceManager.GetString("MANUFACTURER_TEXT", updatedetails.Update.Package.Vendor.VendorValue);
			version.Text = Util.ResourceManager.GetString("VERSION_TEXT", updatedetails.Update.Package.Version);
			size.Text = Util.ResourceManager.GetString("SIZE_TEXT", Util.Tools.GetByteSize(updatedetails.Update.Package.DiskSpaceNeeded.Space));
            
			// Pick-list updates show the defer checkbox in place of a status line, already checked
			// if the details are TODEFER.
			if (updatedetails.Update.Status.Equals(Rendavan.Beans.UpdateStatus.PICK_LIST))
			{
				status.Visible = false;
				defer.Visible = true;
				if (updatedetails.Type.Equals(UpdateDetails.ReviewType.TODEFER))
					defer.Checked = true;
			}
			else
				status.Text = Util.ResourceManager.GetString("STATUS_TEXT", GetStatus(updatedetails.Update.Status));
			
			if (updatedetails.Type.Equals(UpdateDetails.ReviewType.HIDDEN))
            {
                details.Visible = true;
                if (updatedetails.Update.LicenseAvailable)
                    license.Visible = true;
            }
		}

        private string GetStatus(Rendavan.Beans.UpdateStatus status)
        {
            // Falls back to the enum's own name; only DEFERRED and DECLINED get localized text,
            // and DECLINED is shown with the hidden caption.
            string val = status.ToString();
            
            switch(status)
            {
            	case Rendavan.Beans.UpdateStatus.DEFERRED:
            		val = Util.ResourceManager.GetString("DEFERRED_TEXT");
            		break;
            	
            	case Rendavan.Beans.UpdateStatus.DECLINED:
            		val = Util.ResourceManager.GetString("HIDDEN_TEXT");
            		break;
            	
                default:
                    break;
            }
            return val;
        }

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)  
		{  
			// Draws a one-pixel separator along the bottom edge so that stacked rows are visually
			// divided.
			e.Graphics.DrawLine(SystemPens.ActiveBorder, 0,Height-1,Width-1,Height-1);
			base.OnPaint(e);
		} 

		//Sets the action for defer checkbox
		public void SetDeferAction(EventHandler eh)
		{
			defer.CheckedChanged += eh;
		}
		//Sets the action for details click
		public void SetDetailsAction(EventHandler eh)
		{
			details.Click += eh;
		}
		
		public void SetDeclineAction(EventHandler eh)
		{
		}
		
		//Sets the action for a License Click
		public void SetLicenseAction(EventHandler eh)
		{
			license.Click += eh;
		}
		
		//Sets the action for button click
		public void SetReviewAction(EventHandler eh)
		{
			reviewbutton.Click += eh;
		}

		public UpdateDetails UpdateDetails 
		{
			get { return updatedetails;}
		}

		public long DiskSize
		{
			get
			{
				return updatedetails.Update.Package.DiskSpaceNeeded.Space;
			}
		}

		public void SetUpdateActions(EventHandler[] eh)
		{
			// Expects an array of at least four handlers: index 0 goes to details, 1 to license
			// and 3 to the review button.
			details.Click += eh[0];
			license.Click += eh[1];
			reviewbutton.Click += eh[3];
		}
	}
}
