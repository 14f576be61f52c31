using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the login mode.
    /// </summary>
    public enum LoginMode
    {
        /// <summary>
        /// Undefined mode.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Automatic mode.
        /// </summary>
        Automatic = 1,

        /// <summary>
        /// Manual mode.
        /// </summary>
        Manual = 2
    }

    /// <summary>
    /// Represents the login view mode.
    /// </summary>
    internal enum LoginViewMode
    {
        /// <summary>
        /// Undefined mode.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Login mode.
        /// </summary>
        Login = 1,

        /// <summary>
        /// Account information mode.
        /// </summary>
        AccountInformation = 2
    }

    /// <summary>
    /// Contract for signing in and managing the session. LoginMode.Manual depends on a token that
    /// PCS renews and reports through TokenRenewed. A session renewal is reported twice, first when
    /// it is requested and then when it is acknowledged, through two events that share one handler
    /// type. UserLogged and UserUnlogged both use UserHandler, so the event itself tells which
    /// transition happened. GetDynamicProfiles returns nothing; its result comes back only through
    /// DynamicProfilesReceived.
    /// </summary>
    public interface ILogin
    {
        /// <summary>
        /// Occurs when a request for displaying account view was sent to PCS.
        /// </summary>
        event PCSEvents.ViewReadyHandler AccountViewReady;

        /// <summary>
        /// Occurs when an asynchronous request for getting the dynamic profiles was completed.
        /// </summary>
        event PCSEvents.DynamicProfilesHandler DynamicProfilesReceived;

        /// <summary>
        /// Occurs when a request for displaying login view was sent to PCS.
        /// </summary>
        event PCSEvents.ViewReadyHandler LoginViewReady;

        /// <summary>
        /// Occurs when a request for refreshing session was sent to PCS.
        /// </summary>
        event PCSEvents.SessionRenewalHandler SessionRenewalRequested;

        /// <summary>
        /// Occurs when a request for refreshing session has acknowledged.
        /// </summary>
        event PCSEvents.SessionRenewalHandler SessionRenewalCompleted;

        /// <summary>
        /// Occurs when token (for manual log in mode) has renewed.
        /// </summary>
        event PCSEvents.LoginTokenHandler TokenRenewed;

        /// <summary>
        /// Occurs when an user has logged in.
        /// </summary>
        event PCSEvents.UserHandler UserLogged;

        /// <summary>
        /// Occurs when an user has logged out.
        /// </summary>
        event PCSEvents.UserHandler UserUnlogged;

        /// <summary>
        /// Gets the login view user control.
        /// </summary>
        /// <value>The login view.</value>
        PCSUserControl LoginView { get; }

        /// <summary>
        /// Browses the login view.
        /// </summary>
        void BrowseLogin();

        /// <summary>
        /// Browses the account information.
        /// </summary>
        void BrowseAccountInformation();

        /// <summary>
        /// Gets the dynamic profiles corresponding to the predefined url parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        void GetDynamicProfiles(IDictionary<string, string> parameters);

        /// <summary>
        /// Determines whether current user is logged in or not.
        /// </summary>
        /// <returns>
        ///   <c>true</c> logged, otherwise <c>false</c>.
        /// </returns>
        bool IsUserLogged();

        /// <summary>
        /// Logs out the user from PCS.
        /// </summary>
        void UnlogUser();
    }
}
