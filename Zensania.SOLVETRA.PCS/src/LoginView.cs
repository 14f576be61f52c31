using System;
using System.Windows.Forms;

namespace Zensania.SOLVETRA.PCS {

    /// <summary>
    /// PCS control class user control 
    /// </summary>
    internal class LoginView : PCSUserControl {

        internal LoginViewMode Mode { get; set; }

        internal bool HasEditableElementFocus { get; set; }

        internal LoginView(PCSController pcsCtrl, string browserCachePath) : base(pcsCtrl, browserCachePath) {

            this.Mode = LoginViewMode.Undefined;
            // Starts as true until the page reports where the focus is.
            this.HasEditableElementFocus = true;
            this.Name = "Login";
        }

        protected override bool IsDeveloperToolsActivated() {
            // A key that is present but not a valid boolean makes Convert.ToBoolean throw.
            return (PCS.ConfigAppSettings["ShowDevConsoleLogin"] != null)
                 && Convert.ToBoolean(PCS.ConfigAppSettings["ShowDevConsoleLogin"].Value);
        }
    }
}
