using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Rendavan.Beans;

namespace Rendavan.Gui.Util
{
	/// <summary>
	/// The fonts and the sizes of the windows' texts, byte sizes as text, and the summary of an
	/// install.
	/// </summary>
	public class Tools
	{
		private static Font boldFont= new Font(Control.DefaultFont, FontStyle.Bold);

		public static Font UpdateFont
		{
			get{return Control.DefaultFont;}
		}

		public static Font BoldFont
		{
			get{return boldFont;}
		}

		/// <summary>
		/// The control's width, and the height of its text wrapped at that width.
		/// </summary>
		public static Size GetOptimumSize(Control c)
		{
			Size text= TextRenderer.MeasureText(c.Text, c.Font, new Size(Math.Max(c.Width - 20, 1), Int32.MaxValue), TextFormatFlags.WordBreak);
			return new Size(c.Width, Math.Max(text.Height, c.Font.Height) + 6);
		}

		/// <summary>
		/// One line of the control's text with its padding; a button is at least 75 by 23.
		/// </summary>
		public static Size GetLineSize(Control c)
		{
			Size text= TextRenderer.MeasureText(c.Text, c.Font);
			Size size= new Size(text.Width + (c is CheckBox ? 24 : 12), text.Height + 6);
			if(c is Button)
				size= new Size(Math.Max(size.Width, 75), Math.Max(size.Height, 23));
			return size;
		}

		/// <summary>
		/// Places the control at y in its optimum size; returns the height it takes with the margin.
		/// </summary>
		public static int ArrangeItem(Control c, int y, int margin)
		{
			c.Top= y;
			c.Size= GetOptimumSize(c);
			return c.Height + margin;
		}

		/// <summary>
		/// The size as text: "0 Bytes", "2 KB", "212.5 MB".
		/// </summary>
		public static string GetByteSize(long bytes)
		{
			string[] units= { "Bytes", "KB", "MB", "GB" };
			double size= bytes;
			int unit= 0;
			for(; size >= 1024 && unit < units.Length - 1; unit++)
				size /= 1024;
			return size.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + " " + units[unit];
		}

		/// <summary>
		/// The summary of an install: a line for each update, its title and its status, then the
		/// number of updates the user hid.
		/// </summary>
		public static object ParseResults(Update[] updates, int hiddenUpdatesCount)
		{
			StringBuilder text= new StringBuilder();
			if(updates != null)
				foreach(Update update in updates)
				{
					string status= update.Status.ToString();
					if(update.Status == UpdateStatus.DEFERRED)
						status= ResourceManager.GetString("DEFERRED_TEXT");
					else if(update.Status == UpdateStatus.EXPIRED)
						status= ResourceManager.GetString("EXPIRED_TEXT");
					else if(update.Status == UpdateStatus.NOT_SUPPORTED)
						status= ResourceManager.GetString("NOT_SUPPORTED_TEXT");
					text.Append(update.Title + "    " + ResourceManager.GetString("STATUS_TEXT", status) + System.Environment.NewLine);
				}
			text.Append(ResourceManager.GetString("HIDDEN_TEXT") + ": " + hiddenUpdatesCount);
			return text.ToString();
		}
	}
}
