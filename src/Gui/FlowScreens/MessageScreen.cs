using System;
using System.Drawing;
using System.Windows.Forms;
using Rendavan.Gui.CustomComponents;
using Rendavan.Gui.Util;

namespace Rendavan.Gui.FlowScreens
{
	/// <summary>
	/// A screen of text with its buttons at the bottom: the main screen's welcome (Next and
	/// Cancel), up to date and the results (Exit).
	/// </summary>
	public class MessageScreen : Panel, FocusScreen
	{
		private TextBoxBase text;
		private SUButton[] buttons;

		/// <summary>
		/// A screen of the text, or of the RTF file when file is true, with a button for each key.
		/// </summary>
		public MessageScreen(string content, bool file, params string[] buttonKeys)
		{
			BackColor= SystemColors.Window;
			Size= new Size(505, 404);
			text= file ? (TextBoxBase)new RichTextBox() : new TextBox();
			text.Multiline= text.ReadOnly= true;
			text.WordWrap= file;
			text.BorderStyle= BorderStyle.None;
			text.BackColor= SystemColors.Window;
			text.SetBounds(20, 20, 465, 330);
			text.Anchor= AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(text);
			try
			{
				if(file)
					((RichTextBox)text).LoadFile(content);
				else
					text.Text= content;
			}
			catch(Exception)
			{
				text.Text= content;
			}
			buttons= new SUButton[buttonKeys.Length];
			for(int i= 0; i < buttons.Length; i++)
			{
				buttons[i]= new SUButton();
				buttons[i].Text= ResourceManager.GetString(buttonKeys[i]);
				buttons[i].Size= Tools.GetLineSize(buttons[i]);
				buttons[i].Location= new Point(485 - (buttons.Length - i) * (buttons[i].Width + 10) + 10, 365);
				buttons[i].Anchor= AnchorStyles.Bottom | AnchorStyles.Right;
				Controls.Add(buttons[i]);
			}
		}

		public void SetFocusScreen()
		{
			buttons[0].Focus();
		}

		/// <summary>
		/// The actions of the buttons, in their order.
		/// </summary>
		public void SetActions(EventHandler[] eh)
		{
			for(int i= 0; i < eh.Length && i < buttons.Length; i++)
				buttons[i].Click += eh[i];
		}
	}
}
