using System.Drawing;
using System.Windows.Forms;
using Rendavan.Gui.CustomComponents;
using Rendavan.Gui.Util;
using Rendavan.Nls;

namespace Rendavan.Gui.FlowScreens
{
	/// <summary>
	/// The licence notice of the product, asked before updates are listed or installed; and the
	/// dialog that shows a text for OK or Cancel, which the other licences and notes use too.
	/// </summary>
	public class LicenseNotice
	{
		public enum Choice { ACCEPT, DECLINE, DONOTSHOW }

		/// <summary>
		/// Shows the licence notice over all windows; picklist tells only which notice the caller
		/// turns off for DONOTSHOW.
		/// </summary>
		public static Choice ShowLicenseNotice(bool picklist, IWin32Window owner)
		{
			SUCheckBox doNotShow= new SUCheckBox();
			doNotShow.Text= ResourceManager.GetString("DO_NOT_SHOW_TEXT");
			if(!ShowText(owner, ResourceManager.ProductName, NlsResources.Instance.License, doNotShow, true))
				return Choice.DECLINE;
			return doNotShow.Checked ? Choice.DONOTSHOW : Choice.ACCEPT;
		}

		/// <summary>
		/// Shows the text read-only, with the option below it if one is given, and OK, and Cancel
		/// when cancel is true; true for OK.
		/// </summary>
		public static bool ShowText(IWin32Window owner, string title, string text, CheckBox option, bool cancel)
		{
			using(Form dialog= new Form())
			{
				dialog.Text= title;
				dialog.Icon= ResourceManager.Icon;
				dialog.ClientSize= new Size(480, 360);
				dialog.StartPosition= FormStartPosition.CenterScreen;
				dialog.MinimizeBox= dialog.MaximizeBox= false;
				dialog.ShowInTaskbar= false;
				dialog.TopMost= true;
				TextBox box= new TextBox();
				box.Multiline= box.ReadOnly= true;
				box.ScrollBars= ScrollBars.Vertical;
				box.Text= text;
				box.SetBounds(10, 10, 460, option == null ? 300 : 275);
				box.Anchor= AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				dialog.Controls.Add(box);
				if(option != null)
				{
					option.SetBounds(10, 292, 460, 24);
					option.Anchor= AnchorStyles.Bottom | AnchorStyles.Left;
					dialog.Controls.Add(option);
				}
				dialog.AcceptButton= AddButton(dialog, ResourceManager.GetString("OK_TEXT"), DialogResult.OK, cancel ? 300 : 395);
				if(cancel)
					dialog.CancelButton= AddButton(dialog, ResourceManager.GetString("CANCEL_TEXT"), DialogResult.Cancel, 395);
				return dialog.ShowDialog(owner) == DialogResult.OK;
			}
		}

		private static SUButton AddButton(Form dialog, string text, DialogResult result, int left)
		{
			SUButton button= new SUButton();
			button.Text= text;
			button.DialogResult= result;
			button.SetBounds(left, 325, 75, 25);
			button.Anchor= AnchorStyles.Bottom | AnchorStyles.Right;
			dialog.Controls.Add(button);
			return button;
		}
	}
}
