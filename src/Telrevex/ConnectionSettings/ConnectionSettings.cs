using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Telrevex.Util.Log;

namespace Telrevex.ConnectionSettings
{
	/// <summary>
	/// Finds the credentials a server accepts: first the given ones, then, when the server asks
	/// for a login, what the user types in the credentials dialog, up to MaxFail times. Without
	/// the dialog (ShowDialog false) a refused login fails at once.
	/// </summary>
	public class ConnectionSettings : IConnectionSettings
	{
		private static bool showDialog= true;
		private Logger logger;
		private Form owner;
		private Icon dialogIcon;
		private string dialogTitle, dialogHeading, dialogUser, dialogPassword, dialogSavePassword, dialogOk= "OK", dialogCancel= "Cancel";
		private int maxFail= 3;
		private string user= "";
		private string password= "";
		private string userAgent;
		private bool store= false;

		/// <summary>
		/// Whether a refused login asks the user; true unless set.
		/// </summary>
		public static bool ShowDialog
		{
			set { showDialog= value; }
		}

		public Logger Logger { set { logger= value; } }
		public Form Owner { set { owner= value; } }
		public Icon DialogIcon { set { dialogIcon= value; } }
		public string DialogTitle { set { dialogTitle= value; } }
		public string DialogHeading { set { dialogHeading= value; } }
		public string DialogUser { set { dialogUser= value; } }
		public string DialogPassword { set { dialogPassword= value; } }
		public string DialogSavePassword { set { dialogSavePassword= value; } }
		public string DialogOk { set { dialogOk= value; } }
		public string DialogCancel { set { dialogCancel= value; } }
		public int MaxFail { set { maxFail= value; } }
		public string User { set { user= value ?? ""; } }
		public string Password { set { password= value ?? ""; } }
		public string UserAgent { set { userAgent= value; } }

		public ConnectionSettingsBean GetConnectionForURL(string url)
		{
			for(int failed= 0; !Accepted(url); failed++)
			{
				Log(Level.WARNING, "The login to " + url + " was refused");
				if(!showDialog || failed >= maxFail)
					throw new ConnectException("The login to " + url + " was refused");
				if(!Ask())
					throw new ConnectException("The login to " + url + " was cancelled");
			}
			return new ConnectionSettingsBean(user, password, store);
		}

		/// <summary>
		/// Whether the server takes the credentials: anything but a login request counts, so an
		/// unreachable server fails where its files are read.
		/// </summary>
		private bool Accepted(string url)
		{
			try
			{
				HttpWebRequest request= (HttpWebRequest)WebRequest.Create(url);
				request.UserAgent= userAgent;
				if(user != "")
					request.Credentials= new NetworkCredential(user, password);
				request.GetResponse().Close();
			}
			catch(WebException e)
			{
				HttpWebResponse response= e.Response as HttpWebResponse;
				if(response != null)
					response.Close();
				return response == null || response.StatusCode != HttpStatusCode.Unauthorized;
			}
			return true;
		}

		/// <summary>
		/// Asks the user for the credentials in a dialog over the owner, on its thread; false when
		/// cancelled.
		/// </summary>
		private bool Ask()
		{
			if(owner != null && owner.InvokeRequired)
				return (bool)owner.Invoke(new Func<bool>(Ask));
			Form dialog= new Form();
			dialog.Text= dialogTitle;
			dialog.Icon= dialogIcon;
			dialog.FormBorderStyle= FormBorderStyle.FixedDialog;
			dialog.StartPosition= FormStartPosition.CenterScreen;
			dialog.ClientSize= new Size(340, 170);
			dialog.MinimizeBox= dialog.MaximizeBox= false;
			TextBox userBox= (TextBox)Place(dialog, new TextBox(), "User", user, 110, 40, 220);
			TextBox passwordBox= (TextBox)Place(dialog, new TextBox(), "Password", "", 110, 70, 220);
			passwordBox.PasswordChar= '*';
			CheckBox save= (CheckBox)Place(dialog, new CheckBox(), "Save", dialogSavePassword, 10, 100, 320);
			Button ok= (Button)Place(dialog, new Button(), "Ok", dialogOk, 140, 135, 90);
			Button cancel= (Button)Place(dialog, new Button(), "Cancel", dialogCancel, 240, 135, 90);
			Place(dialog, new Label(), "Heading", dialogHeading, 10, 10, 320);
			Place(dialog, new Label(), "UserLabel", dialogUser, 10, 40, 100);
			Place(dialog, new Label(), "PasswordLabel", dialogPassword, 10, 70, 100);
			ok.DialogResult= DialogResult.OK;
			cancel.DialogResult= DialogResult.Cancel;
			dialog.AcceptButton= ok;
			dialog.CancelButton= cancel;

			DialogResult result= dialog.ShowDialog(owner);
			user= userBox.Text;
			password= passwordBox.Text;
			store= save.Checked;
			dialog.Dispose();
			return result == DialogResult.OK;
		}

		private static Control Place(Form dialog, Control control, string name, string text, int left, int top, int width)
		{
			control.Name= name;
			control.Text= text;
			control.SetBounds(left, top, width, 24);
			dialog.Controls.Add(control);
			return control;
		}

		private void Log(Level level, string message)
		{
			if(logger != null)
				logger.Log(level, message);
		}
	}
}
