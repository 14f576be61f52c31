/*
 * Defines the browser view named "Configuration", whose developer tools open only when the
 * ShowDevConsoleProdConfiguration app setting exists and parses as true.
 */
using System;

namespace Zensania.SOLVETRA.PCS
{
    using System.Configuration;

    class PCSConfigurationView : PCSUserControl
    {
        internal PCSConfigurationView(PCSController pcsCtrl, string browserCachePath) : base(pcsCtrl, browserCachePath)
        {
            Name = "Configuration";
            
        }

        protected override bool IsDeveloperToolsActivated()
        {
            // A missing key gives false without reading Value; a non-boolean value makes
            // Convert.ToBoolean throw.
            return PCS.ConfigAppSettings["ShowDevConsoleProdConfiguration"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ShowDevConsoleProdConfiguration"].Value);
        }
    }
}
