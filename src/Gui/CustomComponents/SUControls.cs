using System.Windows.Forms;

namespace Rendavan.Gui.CustomComponents
{
	/// <summary>
	/// The label of the windows.
	/// </summary>
	public class SULabel : Label
	{
	}

	/// <summary>
	/// The button of the windows.
	/// </summary>
	public class SUButton : Button
	{
	}

	/// <summary>
	/// The check box of the windows.
	/// </summary>
	public class SUCheckBox : CheckBox
	{
	}

	/// <summary>
	/// The link of the windows.
	/// </summary>
	public class SULinkLabel : LinkLabel
	{
	}

	/// <summary>
	/// The tab control of the windows.
	/// </summary>
	public class SUTabControl : TabControl
	{
	}
}
