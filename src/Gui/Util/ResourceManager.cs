using System;
using System.Drawing;
using System.Windows.Forms;
using Rendavan.Environment;
using Rendavan.Nls;

namespace Rendavan.Gui.Util
{
	/// <summary>
	/// The strings, the icon and the images of the windows. The art is missing, so the images are
	/// blank placeholders of the sizes the windows lay out.
	/// </summary>
	public class ResourceManager
	{
		private static Image sending= new Bitmap(32, 32);
		private static Image downloading= new Bitmap(32, 32);
		private static Image installing= new Bitmap(32, 32);
		private static Image minus= new Bitmap(9, 9);
		private static Image plus= new Bitmap(9, 9);
		private static Image extra= new Bitmap(24, 12);
		private static Image extraPadded= new Bitmap(24, 14);
		private static Form mainFrame;

		/// <summary>
		/// The translated text of the key, with {0}, {1}... filled from args; the key itself when
		/// no strings file holds it.
		/// </summary>
		public static string GetString(string key, params string[] args)
		{
			string text= NlsResources.Instance.TranslatedStrings[key];
			if(text == null)
				return key;
			return args.Length > 0 ? string.Format(text, args) : text;
		}

		public static string ProductName
		{
			get
			{
				try
				{
					return EnvironmentManager.ProductName;
				}
				catch(Exception)
				{
					return "";
				}
			}
		}

		/// <summary>
		/// The main window; null until the window is created.
		/// </summary>
		public static Form MainFrame
		{
			get{return mainFrame;}
			set{mainFrame= value;}
		}

		public static Icon Icon
		{
			get{return SystemIcons.Application;}
		}

		public static Image Sending
		{
			get{return sending;}
		}

		public static Image Downloading
		{
			get{return downloading;}
		}

		public static Image Installing
		{
			get{return installing;}
		}

		public static Image Minus
		{
			get{return minus;}
		}

		public static Image Plus
		{
			get{return plus;}
		}

		public static Image Extra
		{
			get{return extra;}
		}

		public static Image ExtraPadded
		{
			get{return extraPadded;}
		}
	}
}
