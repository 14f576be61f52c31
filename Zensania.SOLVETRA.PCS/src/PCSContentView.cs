/*
 * Hosts browsed content in a PCSUserControl named "Content", showing the developer console only
 * when "ShowDevConsoleBrowseContent" parses as true.
 */
using System;
using System.Windows.Forms;

namespace Zensania.SOLVETRA.PCS {

    /// <summary>
    /// PCS control class user control 
    /// </summary>
    internal class PCSContentView : PCSUserControl {

        internal PCSContentView(PCSController pcsCtrl, string browserCachePath) : base(pcsCtrl, browserCachePath) {
            this.Name = "Content";
        }

        protected override bool IsDeveloperToolsActivated() {
            return (PCS.ConfigAppSettings["ShowDevConsoleBrowseContent"] != null)
                 && Convert.ToBoolean(PCS.ConfigAppSettings["ShowDevConsoleBrowseContent"].Value);
        }
    }
}
