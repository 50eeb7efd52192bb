using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telrevex.Notification
{
	/// <summary>
	/// An icon in the notification area with its menu and balloon. Click is raised for the left
	/// button only, since the right one opens the menu.
	/// </summary>
	public class NotificationIcon : IDisposable
	{
		public enum NotifyInfoFlags { Info }

		private NotifyIcon icon= new NotifyIcon();

		public event EventHandler Click;
		public event EventHandler DoubleClick;
		public event EventHandler BalloonClick;

		public NotificationIcon()
		{
			icon.MouseClick += delegate(object sender, MouseEventArgs e)
			{
				if(e.Button == MouseButtons.Left && Click != null)
					Click(this, e);
			};
			icon.DoubleClick += delegate(object sender, EventArgs e)
			{
				if(DoubleClick != null)
					DoubleClick(this, e);
			};
			icon.BalloonTipClicked += delegate(object sender, EventArgs e)
			{
				if(BalloonClick != null)
					BalloonClick(this, e);
			};
		}

		/// <summary>
		/// The tip of the icon, at most 63 characters.
		/// </summary>
		public string Text
		{
			set{icon.Text= value != null && value.Length > 63 ? value.Substring(0, 63) : value;}
		}

		public Icon Icon
		{
			set{icon.Icon= value;}
		}

		public bool Visible
		{
			set{icon.Visible= value;}
		}

		public ContextMenu ContextMenu
		{
			set{icon.ContextMenu= value;}
		}

		/// <summary>
		/// Shows the balloon for timeout milliseconds; a balloon needs a text, so an empty one
		/// shows the title.
		/// </summary>
		public void ShowBalloon(string title, string text, NotifyInfoFlags flags, int timeout)
		{
			icon.ShowBalloonTip(timeout, title, string.IsNullOrEmpty(text) ? (string.IsNullOrEmpty(title) ? " " : title) : text, ToolTipIcon.Info);
		}

		public void Dispose()
		{
			icon.Dispose();
		}
	}
}
