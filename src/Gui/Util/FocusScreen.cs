using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Rendavan.Gur;

namespace Rendavan.Gui.Util{
    /// <summary>
    /// Contract to implement for a gui being focusable.
    /// </summary>
    public interface FocusScreen {
        /// <summary>
        /// Focuses the control.
        /// </summary>
        void SetFocusScreen();
        /// <summary>
        /// Reassigns the actions for this main screen.
        /// </summary>
        void SetActions(EventHandler[] eh);
    }

}
