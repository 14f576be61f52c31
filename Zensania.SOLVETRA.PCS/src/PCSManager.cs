/*
 * Base for managers that pair the controller with one web view and keep that view's login state in
 * step with the controller. Except for login views, each manager subscribes to login, logout and
 * token-renewal events in its constructor and unsubscribes in its finalizer. A change is pushed at
 * once when the view can take it (Loaded for login state, Ready for tokens). Otherwise a timer
 * named after the manager type keeps retrying on the UI thread until the view can take the change,
 * then removes itself. A logout before the page loads cancels a pending login push.
 */
namespace Zensania.SOLVETRA.PCS
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    internal class PCSManager
    {
        protected PCSController Controller { get; set; }
        protected internal PCSUserControl View { get; protected set; }

        internal PCSManager(PCSController controller, PCSUserControl view)
        {
            Controller = controller;
            View = view;
            // `is` binds tighter than `==`, so this reads (View is LoginView) == false: login-view
            // managers never follow these events. The finalizer repeats the same test, so it
            // removes exactly what was added.
            if(View is LoginView == false)
            {
                Controller.UserLogged += Controller_UserLogged;
                Controller.UserUnlogged += Controller_UserUnlogged;
                Controller.TokenRenewed += Controller_TokenRenewed;
            }
        }

        ~PCSManager()
        {
            if (View is LoginView == false)
            {
                Controller.UserLogged -= Controller_UserLogged;
                Controller.UserUnlogged -= Controller_UserUnlogged;
                Controller.TokenRenewed -= Controller_TokenRenewed;
            }
        }

        /// <summary>
        /// Logout is pushed only to a page that has already loaded; if it has not, the login push
        /// still waiting for that page is dropped.
        /// </summary>
        void Controller_UserUnlogged(IPCS sender, UserEventArgs e)
        {
            // if browser has completely loaded
            if(View.Loaded)
            {
                // Call javascript init api to update view
                UpdateLoginState(false, e.UserInfo.AuthToken);
            }
            else
            {
                // The timer name is built to match the one Controller_UserLogged schedules, e.g.
                // ConfigurationManager_UpdateLoginState; ViewerManager maps to the PlayerManager
                // prefix used there.
                Controller.TimerManager.RemoveTimer((this is ViewerManager ? "PlayerManager" : GetType().Name) + "_UpdateLoginState");
            }
        }

        void Controller_UserLogged(IPCS sender, UserEventArgs e)
        {
            if (View.Loaded)
            {
                UpdateLoginState(true, e.UserInfo.AuthToken);
            }
            else
            {
                UpdateLoginStateInfo ulsi = null;
                // Only these four manager types get a delayed push. For any other subclass ulsi
                // stays null, and a login that arrives before the page loads is not delivered.
                if (this is BrowseContentManager)
                {
                    ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.UserInfo.AuthToken, TimerName = "BrowseContentManager_UpdateLoginState" };
                }
                else if (this is SwitchItemManager)
                {
                    ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.UserInfo.AuthToken, TimerName = "SwitchItemManager_UpdateLoginState" };
                }
                else if (this is ConfigurationManager)
                {
                    ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.UserInfo.AuthToken, TimerName = "ConfigurationManager_UpdateLoginState"};
                }
                else if (this is ViewerManager)
                {
                    ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.UserInfo.AuthToken, TimerName = "PlayerManager_UpdateLoginState" };
                }

                if(ulsi != null)
                {
                    // No timer is scheduled while the view's lower-cased address contains
                    // PCSUserControl.INITURL.
                    if(View.Address.ToLower().Contains(PCSUserControl.INITURL) == false)
                    {
                        // Removing first keeps one pending timer per name, so repeated logins
                        // before the page loads replace the earlier token instead of stacking
                        // timers.
                        Controller.TimerManager.RemoveTimer(ulsi.TimerName);
                        Controller.TimerManager.AddTimer(ulsi.TimerName, new TimerCallback(OnDelayedUpdateLoginState), 100, 100, ulsi);
                    }
                }
            }
        }
            
        /// <summary>
        /// Timer callback: it marshals to the view's UI thread with BeginInvoke when needed. Once
        /// the manager's view reports Loaded, it removes its own timer and pushes the login with
        /// the stored token; until then each tick does nothing.
        /// </summary>
        private void OnDelayedUpdateLoginState(object obj)
        {
            MethodInvoker func = new MethodInvoker(() =>
            {
                UpdateLoginStateInfo ulsi = obj as UpdateLoginStateInfo;
                PCSManager mgr = ulsi == null ? null : ulsi.Manager;
                if (mgr != null && mgr.View.Loaded)
                {
                    Controller.TimerManager.RemoveTimer(ulsi.TimerName);
                    UpdateLoginState(true, ulsi.Token);
                }
            });

            if (View.InvokeRequired)
            {
                View.BeginInvoke(new Action(func));
            }
            else
            {
                func();
            }

        }

        /// <summary>
        /// Only the BearerToken key is relayed. The token is pushed directly when the view is
        /// Ready, which is stricter than the Loaded test used for login; ConfigurationManager sets
        /// Ready in OnJSViewReady.
        /// </summary>
        void Controller_TokenRenewed(IPCS sender, AuthenticationEventArgs e)
        {
            if (e.TokenKey == "BearerToken" && View != null)
            {
                // New token renewed : update view via javascript API
                if (View.Ready)
                {
                    View?.UpdateLoginToken(e.TokenValue);
                }
                else
                {
                    UpdateLoginStateInfo ulsi = null;
                    if (this is BrowseContentManager)
                    {
                        ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.TokenValue, TimerName = "BrowseContentManager_TokenRenewed" };
                    }
                    else if (this is SwitchItemManager)
                    {
                        ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.TokenValue, TimerName = "SwitchItemManager_TokenRenewed" };
                    }
                    else if (this is ConfigurationManager)
                    {
                        ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.TokenValue, TimerName = "ConfigurationManager_TokenRenewed" };
                    }
                    else if (this is ViewerManager)
                    {
                        ulsi = new UpdateLoginStateInfo() { Manager = this, Token = e.TokenValue, TimerName = "PlayerManager_TokenRenewed" };
                    }

                    if(ulsi != null)
                    {
                        if(View.Address.ToLower().Contains(PCSUserControl.INITURL) == false)
                        {
                            Controller.TimerManager.RemoveTimer(ulsi.TimerName);
                            Controller.TimerManager.AddTimer(ulsi.TimerName, new TimerCallback(OnDelayedUpdateLoginToken), 100, 100, ulsi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed by ConfigurationManager's constructor, it passes the new license id straight
        /// to the view.
        /// </summary>
        protected void Controller_LicenseIdChanged(IPCS sender, string licenseId)
        {
            // Should always be ready at this time
            View.SetLicenseId(licenseId);
        }

        /// <summary>
        /// Same retry scheme as OnDelayedUpdateLoginState, but it waits for View.Ready and sends
        /// only the token, through UpdateLoginToken.
        /// </summary>
        private void OnDelayedUpdateLoginToken(object obj)
        {
            MethodInvoker func = new MethodInvoker(() =>
            {
                UpdateLoginStateInfo ulsi = obj as UpdateLoginStateInfo;
                PCSManager mgr = ulsi == null ? null : ulsi.Manager;
                if (mgr?.View != null && mgr.View.Ready)
                {
                    Controller.TimerManager.RemoveTimer(ulsi.TimerName);
                    mgr.View?.UpdateLoginToken(ulsi.Token);
                }
            });

            if (View.InvokeRequired)
            {
                View.BeginInvoke(new Action(func));
            }
            else
            {
                func();
            }
        }

        /// <summary>
        /// Virtual so that a subclass can change how login state reaches its view; both the
        /// immediate and the delayed login paths go through it.
        /// </summary>
        protected virtual void UpdateLoginState(bool isLoggedIn, string authToken)
        {
            View.UpdateLoginState(isLoggedIn, authToken);
        }
    }

    /// <summary>
    /// State handed to a timer: the manager whose view is awaited, the token to deliver, and the
    /// timer name the callback needs in order to remove itself.
    /// </summary>
    class UpdateLoginStateInfo
    {
        internal PCSManager Manager { get; set; }
        internal string Token { get; set; }
        internal string TimerName { get; set; }
    }
}
