/*
 * Receives notifications from the embedded browser's JavaScript and hands them to the controller
 * held in _mPCSCtrl. Each method queues its work with Task.Factory.StartNew and returns at once,
 * so the handlers run off the calling thread and their order relative to each other is not
 * guaranteed. View names are compared in lower case to choose the manager that owns the view. The
 * login and logout callbacks build a User from JSON and log any failure instead of letting it
 * reach the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zensania.SOLVETRA;

namespace Zensania.SOLVETRA.PCS
{
    partial class JSCallbackToCS
    {
        #region Methods for JS->CS communication
        /// <summary>
        /// Used for interconnecting Java Script calls to C# class via CefLib
        /// </summary>
        private void NotifyJsViewLoaded(string viewName)
        {
            // The view is marked as loaded only once this task runs, which may be after the
            // JavaScript call has already returned.
            Task.Factory.StartNew(() =>
            {
                PCSUserControl pcsUserControl = null;

                // Both "login" and "account" resolve to the same LoginView, and the comparison
                // ignores case, so "Login" also matches.
                if (viewName.ToLower() == "login" || viewName.ToLower() == "account")
                {
                    pcsUserControl = _mPCSCtrl.LoginManager.LoginView;
                }
                else if (viewName.ToLower() == "fno")
                {
                    pcsUserControl = _mPCSCtrl.ConfigurationManager.ConfigurationView;
                }
                else if (viewName.ToLower() == "pos" || viewName.ToLower() == "")
                {
                    // An empty view name is treated like "pos" and picks the content view, the
                    // same mapping NotifyViewReady uses.
                    pcsUserControl = _mPCSCtrl.BrowseContentManager.ContentView;
                }
                else if (viewName.ToLower() == "switchitem")
                {
                    pcsUserControl = _mPCSCtrl.SwitchItemManager.SwitchItemView;
                }
                else if (viewName.ToLower() == "viewer")
                {
                    pcsUserControl = _mPCSCtrl.ViewerManager.PlayerView;
                }

                // Any name that matches none of the branches leaves the variable null, so no view
                // is flagged and only the debug line below runs.
                if (pcsUserControl != null)
                {
                    pcsUserControl.Loaded = true;
                }

                // This line is logged whether or not a view matched, so unknown names still show
                // up in the debug log.
                _mPCSCtrl.Logger.WriteLine(LogStatus.Debug, "notifyJSViewLoaded-> " + viewName, false);
            });
        }

        public void OpenExternalLink(string url)
        {
            Task.Factory.StartNew(() =>
            {
                // The URL is passed to the controller unchanged, with no checks made here.
                _mPCSCtrl.OnJSNotifyExternalLink(url);

            });
        }

        private void NotifyViewReady(string viewName, bool isReady)
        {

            Task.Factory.StartNew(() =>
            {
                // "viewer" has no case in this switch, so for that name only the debug line is
                // written.
                switch (viewName.ToLower())
                {
                    case "pos":
                    case "":
                        _mPCSCtrl.BrowseContentManager.OnJSViewReady(isReady);
                        break;
                    case "switchitem":
                        _mPCSCtrl.SwitchItemManager.OnJSViewReady(isReady);
                        break;
                    case "fno":
                        _mPCSCtrl.ConfigurationManager.OnJSViewReady(isReady);
                        break;
                    case "login":
                    case "account":
                        // LoginManager is the only manager here that also receives the view name,
                        // in its original casing, along with the ready flag.
                        _mPCSCtrl.LoginManager.OnJSViewReady(viewName, isReady);
                        break;
                    default:
                        break;
                }

                _mPCSCtrl.Logger.WriteLine(LogStatus.Debug, String.Format("notifyViewReady -> {0} ready: {1}", viewName, isReady), false);
            });
        }

        /// <summary>
        /// Used to notify a user was logged from the login interface (manual login)
        /// </summary>
        private void UserLoggedIn(string jsonUser)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    User solvetraUser;
                    // The try block covers both parsing and the manager call, so an exception from
                    // either one is logged rather than thrown.
                    solvetraUser = new User(jsonUser);
                    _mPCSCtrl.LoginManager.OnJSUserLogged(solvetraUser);
                }
                catch (Exception e)
                {
                    // The log message always says the User could not be created, even when the
                    // exception came from OnJSUserLogged.
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error creating User from JSON - " + e.Message, true);
                }
            });
        }

        /// <summary>
        /// Used to notify a user was logged from the login interface (automatic login)
        /// </summary>
        private void AutomaticUserLoggedIn(string jsonUser)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    User solvetraUser;
                    solvetraUser = new User(jsonUser);
                    // This is the same as UserLoggedIn except for the target, which is the
                    // automatic-login handler.
                    _mPCSCtrl.LoginManager.OnJSAutomaticUserLogged(solvetraUser);
                }
                catch (Exception e)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error creating User from JSON - " + e.Message, true);
                }
            });
        }

        /// <summary>
        /// Used to notify a user was unlogged from the login interface
        /// </summary>
        private void UserLoggedOut(string jsonUser)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    User solvetraUser;
                    solvetraUser = new User(jsonUser);
                    // The logout callbacks also need a full User built from JSON, so a bad payload
                    // stops the unlogging and only writes the error.
                    _mPCSCtrl.LoginManager.OnJSUserUnlogged(solvetraUser);
                }
                catch (Exception e)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error creating User from JSON - " + e.Message, true);
                }
            });
        }

        /// <summary>
        /// Used to notify a user was unlogged from the login interface (automatic logout)
        /// </summary>
        private void AutomaticUserLoggedOut(string jsonUser)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    User solvetraUser;
                    solvetraUser = new User(jsonUser);
                    // This is the same as UserLoggedOut, but it goes to the automatic-logout
                    // handler.
                    _mPCSCtrl.LoginManager.OnJSAutomaticUserUnlogged(solvetraUser);
                }
                catch (Exception e)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error creating User from JSON - " + e.Message, true);
                }
            });
        }

        #endregion

    }
}
