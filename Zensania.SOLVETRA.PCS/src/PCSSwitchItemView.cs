/*
 * Defines the browser view named "SwitchItem", which inherits everything from PCSUserControl
 * except that its developer tools follow the ShowDevConsoleSwitchItem setting.
 */
namespace Zensania.SOLVETRA.PCS
{
    using System;

    class PCSSwitchItemView : PCSUserControl
    {
        internal PCSSwitchItemView(PCSController pcsCtrl, string browserCachePath) : base (pcsCtrl, browserCachePath)
        {
            Name = "SwitchItem";
		}

        protected override bool IsDeveloperToolsActivated()
        {
            return PCS.ConfigAppSettings["ShowDevConsoleSwitchItem"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ShowDevConsoleSwitchItem"].Value);
        }
    }
}
