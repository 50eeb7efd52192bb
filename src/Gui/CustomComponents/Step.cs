using System.Drawing;
using System.Windows.Forms;
using Rendavan.Gui.Util;

namespace Rendavan.Gui.CustomComponents
{
	/// <summary>
	/// One step of a progress screen: an image of its state and its name, bold while it runs.
	/// </summary>
	public class Step : Panel
	{
		public enum StepImage { DONE, PROCESSING, FAILED, CLOSING, CANCELING }

		private PictureBox picture= new PictureBox();
		private SULabel name= new SULabel();

		public Step(string text)
		{
			picture.SetBounds(0, 2, 16, 16);
			name.SetBounds(22, 0, 300, 20);
			name.Text= text;
			name.Font= Tools.UpdateFont;
			Controls.Add(picture);
			Controls.Add(name);
			Size= new Size(330, 22);
		}

		public bool Bold
		{
			set{name.Font= value ? Tools.BoldFont : Tools.UpdateFont;}
		}

		/// <summary>
		/// Shows the image of the state; the art is missing, so it is a blank placeholder.
		/// </summary>
		public StepImage Image
		{
			set{picture.Image= new Bitmap(16, 16);}
		}
	}
}
