/*
 * Defines the browser view named "Player", which sends login updates to global page functions
 * instead of the base class's JsPCS-prefixed object and ties developer tools to the
 * ShowDevConsoleViewer setting.
 */
namespace Zensania.SOLVETRA.PCS
{
    using System;
    using System.Web;

    class PCSPlayerView : PCSUserControl
    {
        internal PCSPlayerView(PCSController pcsCtrl, string browserCachePath) : base (pcsCtrl, browserCachePath)
        {
            Name = "Player";
		}

        internal override void UpdateLoginState(bool isLoggedIn, string authToken)
        {
            Controller.Logger.WriteLine(LogStatus.Information, "UpdateLoginState for view : " + GetType().Name, false);

            // Example: true with token ab'c gives updateLoginState(true,'ab\'c'); ToLower turns
            // True into a JavaScript literal and the encoder escapes the quote inside the
            // single-quoted argument.
            string jsRequest = "updateLoginState(" + isLoggedIn.ToString().ToLower() + ",'" + HttpUtility.JavaScriptStringEncode(authToken) + "');";

            CallJavascript(jsRequest);
        }

        internal override void UpdateLoginToken(string authToken)
        {
            Controller.Logger.WriteLine(LogStatus.Information, "UpdateLoginToken for view : " + GetType().Name, false);

            string jsRequest = "updateLoginToken('" + HttpUtility.JavaScriptStringEncode(authToken) + "');";

            CallJavascript(jsRequest);
        }

        protected override bool IsDeveloperToolsActivated()
        {
            return PCS.ConfigAppSettings["ShowDevConsoleViewer"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ShowDevConsoleViewer"].Value);
        }
    }
}
