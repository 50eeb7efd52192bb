/*
 * Builds up to five step rows, a phase image, two bars and two labels, then takes progress from a
 * ProgressThread paired with it after construction. Each setter wraps its change in a delegate and
 * passes it to Show, which queues it with BeginInvoke, so the calling thread never waits for the
 * screen's thread. Percentages are clamped before they reach a ProgressBar. The thread must be set
 * through ProgressThread before Cancel can be clicked, because the click handler calls Stop on it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rendavan.Gui.CustomComponents;
using Rendavan.Gui.Util;

namespace Rendavan.Gui.FlowScreens
{
	/// <summary>
	/// The progress of a search or an install: its steps, the image of the running phase, the
	/// overall bar, and the bar and text of the current download or install. The setters may be
	/// called from any thread; once the screen is gone they are ignored.
	/// </summary>
	public class ProgressPanel : Panel, ProgressScreen, FocusScreen
	{
		/// <summary>
		/// Indexed first by the progress type's integer value, then by step row; a null name hides
		/// that row, and each inner array needs one entry for each of the five steps.
		/// </summary>
		private static readonly string[][] STEP_NAMES= {
			new string[] { null, "Gathering the system information", "Asking for the updates", "Downloading the update descriptions", "Finding the updates for this computer" },
			new string[] { null, "Preparing", "Downloading the updates", "Installing the updates", null },
			new string[] { null, null, "Preparing", "Installing the updates", null } };

		private Step[] steps= new Step[5];
		private PictureBox image= new PictureBox();
		private ProgressBar overall= new ProgressBar(), current= new ProgressBar();
		private SULabel detail= new SULabel(), installing= new SULabel();
		private SUButton cancel= new SUButton();
		private ProgressThread thread;

		public ProgressPanel(ProgressThread.ProgressType type)
		{
			BackColor= SystemColors.Window;
			Size= new Size(505, 404);
			image.SetBounds(20, 20, 32, 32);
			Controls.Add(image);
			for(int i= 0; i < steps.Length; i++)
			{
				// A type whose integer value is outside 0..2 throws here.
				steps[i]= new Step(STEP_NAMES[(int)type][i]);
				steps[i].Location= new Point(70, 20 + 26 * i);
				steps[i].Visible= STEP_NAMES[(int)type][i] != null;
				Controls.Add(steps[i]);
			}
			installing.SetBounds(20, 155, 465, 20);
			Controls.Add(installing);
			current.SetBounds(20, 180, 465, 20);
			detail.SetBounds(20, 205, 465, 20);
			overall.SetBounds(20, 240, 465, 20);
			Controls.Add(current);
			Controls.Add(detail);
			Controls.Add(overall);
			cancel.Text= ResourceManager.GetString("CANCEL_TEXT");
			cancel.Size= Tools.GetLineSize(cancel);
			cancel.Location= new Point(485 - cancel.Width, 365);
			cancel.Anchor= AnchorStyles.Bottom | AnchorStyles.Right;
			// The field is read when the button is clicked, so a thread set after construction is
			// the one stopped.
			cancel.Click += delegate { thread.Stop("MAIN"); };
			Controls.Add(cancel);
		}

		/// <summary>
		/// Runs the change on the screen's thread, unless the screen is gone.
		/// </summary>
		private void Show(MethodInvoker change)
		{
			try
			{
				// BeginInvoke needs a live window handle, so changes sent after the screen is
				// replaced are dropped; the catch covers a handle destroyed between this check and
				// the call.
				if(!IsDisposed && IsHandleCreated)
					BeginInvoke(change);
			}
			catch(InvalidOperationException)
			{
			}
		}

		private static int Percent(int value)
		{
			// ProgressBar.Value throws outside its default range of 0..100, so 130 becomes 100 and
			// -5 becomes 0.
			return Math.Max(0, Math.Min(100, value));
		}

		public ProgressThread ProgressThread
		{
			set{thread= value;}
		}

		public void SetBoldStep(int which, bool bold)
		{
			// which must be 0..4; a bad index throws only when the delegate runs on the screen's
			// thread.
			Show(delegate { steps[which].Bold= bold; });
		}

		public void SetStepImage(int which, Step.StepImage image)
		{
			Show(delegate { steps[which].Image= image; });
		}

		public void SetInstallNumber(int current, int total, int progress)
		{
			// The parameter current hides the field, hence this.current; for 3, 7 and 40 the label
			// reads "3/7" and the bar shows 40.
			Show(delegate { detail.Text= current + "/" + total; this.current.Value= Percent(progress); });
		}

		public int Percentaje
		{
			set{Show(delegate { current.Value= Percent(value); });}
		}

		public void SetPercentaje(int val, string downloaded, string total, string remaining)
		{
			Show(delegate { current.Value= Percent(val); detail.Text= downloaded + " / " + total + " (" + remaining + ")"; });
		}

		public string InstallingUpdate
		{
			set{Show(delegate { installing.Text= value; });}
		}

		public int OverallProgress
		{
			set{Show(delegate { overall.Value= Percent(value); });}
		}

		public Image ProgressImage
		{
			set{Show(delegate { image.Image= value; });}
		}

		public void InvokeMethod(MethodInvoker invoker)
		{
			Show(invoker);
		}

		public void Start()
		{
		}

		public void Cancel()
		{
			// Only disables the button; stopping the work is left to the thread.
			Show(delegate { cancel.Enabled= false; });
		}

		public void SetFocusScreen()
		{
			cancel.Focus();
		}

		public void SetActions(EventHandler[] eh)
		{
		}
	}
}
