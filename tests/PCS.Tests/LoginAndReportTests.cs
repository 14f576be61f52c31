/*
 * Checks login and logout as reported by the login page, and the pushes of login state to the
 * other views. It also covers user preferences that need a logged user, the login view's focus
 * flag, and reports that get a behaviour taxon from the taxonomy fetched through the page.
 * PcsFixture holds one controller for the whole class, so state such as the logged user carries
 * from one test to the next. Page.WaitFor pumps messages because events are raised on the views'
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Zensania.SOLVETRA.PCS;

namespace PCS.Tests
{
    public class LoginAndReportTests : IClassFixture<PcsFixture>
    {
        /// <summary>
        /// The user as the login page sends it. The authToken is what later reaches the other
        /// views.
        /// </summary>
        private const string UserJson = "{\"email\":\"ann@example.com\",\"firstName\":\"Ann\",\"lastName\":\"Lee\",\"authToken\":\"t1\"}";
        private readonly PcsFixture f;

        public LoginAndReportTests(PcsFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void UsersLogInAndOutAndTheOtherViewsAreTold()
        {
            var events = new List<string>();
            f.Ctrl.UserLogged += (s, e) => events.Add("logged " + e.Mode + " " + e.UserInfo);
            f.Ctrl.UserUnlogged += (s, e) => events.Add("unlogged " + e.Mode);
            f.Ctrl.TokenRenewed += (s, e) => events.Add("token " + e.TokenValue);
            f.Ctrl.SessionRenewalRequested += (s, e) => events.Add("renewal " + e.Mode);
            f.Ctrl.DynamicProfilesReceived += (s, profiles, result) => events.Add("profiles " + profiles["k"]);

            // Each browse points the login view at its own view parameter.
            f.Ctrl.BrowseAccountInformation();
            Assert.StartsWith("http://127.0.0.1:8080/login/index.html?view=account&", f.Ctrl.LoginView.Address);
            f.Ctrl.BrowseLogin();
            Assert.StartsWith("http://127.0.0.1:8080/login/index.html?view=login&", f.Ctrl.LoginView.Address);
            f.Ctrl.BrowseContent();
            Page.Call(f.Ctrl.ContentView, "notifyJSViewLoaded", "pos");
            Assert.True(Page.WaitFor(() => f.Ctrl.ContentView.Loaded));

            Page.Call(f.Ctrl.LoginView, "notifyForUserLogged", UserJson);
            // Login is complete once the controller reports a logged user and the loaded content
            // view has been sent updateLoginState with true and the token.
            Assert.True(Page.WaitFor(() => f.Ctrl.IsUserLogged() && f.Page.Last("updateLoginState") != null));
            Assert.Equal(new[] { "true", "t1" }, f.Page.Last("updateLoginState"));
            // An automatic login with a new token raises TokenRenewed rather than a second
            // UserLogged.
            Page.Call(f.Ctrl.LoginView, "notifyAutomaticUserLogged", UserJson.Replace("t1", "t2"));
            Assert.True(Page.WaitFor(() => events.Contains("token t2")));
            Page.Call(f.Ctrl.LoginView, "notifyManualSessionRenewalRequest");

            f.Ctrl.GetDynamicProfiles(new Dictionary<string, string> { ["a"] = "b" });
            // Answers the profile request with one profile, k set to v, which the handler reads
            // back as "profiles v".
            f.Page.Reply("getDynamicProfiles", "notifyDynamicProfiles", "{\"k\":\"v\"}", "{\"result\":1}");

            Page.Call(f.Ctrl.LoginView, "notifyUserUnlogged", UserJson);
            Assert.True(Page.WaitFor(() => !f.Ctrl.IsUserLogged()));
            f.Ctrl.UnlogUser();
            Assert.NotNull(f.Page.Last("unlogUser"));

            // The logged event's user info holds the names, with the email serving as both login
            // name and email. The token is not included.
            Assert.Equal(new[] {
                "logged Manual {\"FirstName\":\"Ann\",\"LastName\":\"Lee\",\"LoginName\":\"ann@example.com\",\"Email\":\"ann@example.com\"}",
                "token t2", "renewal Manual", "profiles v", "unlogged Manual" }, events);

            // A logout while the switch page still loads drops the login push waiting for it.
            events.Clear();
            // The switch item view is browsed but not yet loaded, so its login push must wait for
            // the load.
            f.Ctrl.BrowseSwitchItem();
            Page.Call(f.Ctrl.LoginView, "notifyForUserLogged", UserJson);
            Assert.True(Page.WaitFor(() => events.Count == 1));
            Page.Call(f.Ctrl.LoginView, "notifyUserUnlogged", UserJson);
            Assert.True(Page.WaitFor(() => events.Count == 2));
            Page.Call(f.Ctrl.SwitchItemView, "notifyJSViewLoaded", "switchitem");
            Assert.True(Page.WaitFor(() => f.Ctrl.SwitchItemView.Loaded));
            // Pumps for another half second so that a late push would have time to appear.
            Page.WaitFor(() => false, 500);
            // No updateLoginState may reach the switch item view's browser, because the logout
            // came before it loaded.
            Assert.DoesNotContain(f.Page.Calls, c => c.Item1.Parent == f.Ctrl.SwitchItemView && c.Item2 == "updateLoginState");
        }

        [Fact]
        public void OnlyTheLoginViewsFocusReportsSetItsFocusFlag()
        {
            var login = (LoginView)f.Ctrl.LoginView;
            // A report of false from the login view and a report of true from the configuration
            // view both leave the flag false.
            Page.Call(f.Ctrl.LoginView, "setEditableElementHasFocus", "Login", false);
            Page.Call(f.Ctrl.ConfigurationView, "setEditableElementHasFocus", "fno", true);
            Assert.False(login.HasEditableElementFocus);
            Page.Call(f.Ctrl.LoginView, "setEditableElementHasFocus", "account", true);
            Assert.True(login.HasEditableElementFocus);
        }

        [Fact]
        public void PreferencesNeedALoggedUser()
        {
            var events = new List<string>();
            f.Ctrl.PreferenceCreated += (s, e) => events.Add("created " + e.PreferenceId);
            f.Ctrl.PreferenceGotten += (s, e) => events.Add("gotten " + e.JsonValue);
            f.Ctrl.PreferenceUpdated += (s, e) => events.Add("updated " + e.PreferenceId);
            f.Ctrl.PreferenceDeleted += (s, e) => events.Add("deleted " + e.PreferenceId);
            var tags = new List<string> { "tag" };
            // With no logged user, creating a preference throws AccessViolationException.
            Assert.Throws<AccessViolationException>(() => f.Ctrl.CreateUserPreference("view", tags, "{}"));

            Page.Call(f.Ctrl.LoginView, "notifyForUserLogged", UserJson);
            Assert.True(Page.WaitFor(() => f.Ctrl.IsUserLogged()));
            // Malformed JSON is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => f.Ctrl.CreateUserPreference("view", tags, "{not json"));

            f.Ctrl.CreateUserPreference("view", tags, "{}");
            f.Page.Reply("createUserPreference", "notifyCreatePreference", "p1", f.Answered("createUserPreference", 1));
            f.Ctrl.GetUserPreference("p1");
            // The get, update and delete replies also carry the preference id, type and tags,
            // which the local Answered helper adds.
            f.Page.Reply("getUserPreference", "notifyPreferencesGotten", "{\"v\":1}", Answered("getUserPreference"));
            f.Ctrl.UpdateUserPreference("p1", "view", tags, "{\"v\":2}");
            f.Page.Reply("updateUserPreference", "notifyUpdatePreference", Answered("updateUserPreference"));
            f.Ctrl.DeleteUserPreference("p1");
            f.Page.Reply("deleteUserPreference", "notifyDeletePreference", Answered("deleteUserPreference"));

            Assert.True(Page.WaitFor(() => events.Count == 4));
            // Sorted because the events need not arrive in call order.
            Assert.Equal(new[] { "created p1", "deleted p1", "gotten {\"v\":1}", "updated p1" }, events.OrderBy(e => e));
        }

        /// <summary>
        /// Builds a successful reply from the last request data of fn. It then adds the preference
        /// id, type and tags the preference callbacks read.
        /// </summary>
        private string Answered(string fn)
        {
            var data = JObject.Parse(f.Answered(fn, 1));
            data["preferenceId"] = "p1";
            data["type"] = "view";
            data["tags"] = "[\"tag\"]";
            return data.ToString();
        }

        [Fact]
        public void ReportsCarryTheBehaviourTaxonOfTheSyncedTaxonomy()
        {
            // Clearing the cached taxonomy means it must be fetched from the page again.
            BehaviorTaxonomyMgr.ClearCachesOnDisk();
            f.Page.Answer = (fn, args) =>
            {
                // Reports the cached version as not current, which leads to a fetch.
                if (fn == "isBehaviorTaxonomyCurrentVersionAsync")
                    f.Page.Reply(fn, args[0], "false", args[1]);
                if (fn == "getPOSBehaviorTaxonomyAsync")
                {
                    // A reply to another string call comes first and leaves the fetch waiting.
                    f.Page.Reply(fn, args[0], "{}", "{\"request\":\"Other\"}");
                    // The real taxonomy arrives 200 ms later through the same callback, with the
                    // original request data.
                    System.Threading.Tasks.Task.Delay(200).ContinueWith(t => f.Page.Reply(fn, args[0], "{\"TaxonomyVersion\":\"7\",\"Taxa\":[{\"Key\":\"UNIT\",\"Value\":\"blob\"}]}", args[1]));
                }
                return null;
            };
            Page.Call(f.Ctrl.ContentView, "notifyViewReady", "pos", true);
            // Allows up to ten seconds for the delayed reply to be taken in.
            Assert.True(Page.WaitFor(() => BehaviorTaxonomyMgr.NumberOfTaxon == 1, 10000));

            string report = null;
            f.Ctrl.ReportCompleted += (s, e) => report = e.JsonReport;
            f.Ctrl.GetReport(ReportType.Flat);
            f.Page.Reply("getReport", "notifyGetReport", "doc1", "[{\"itemType\":\"UNIT\",\"code\":\"P1\"}]", f.Answered("getReport", 1));
            // behaviorTaxon is inserted right after itemType, wherever itemType sits in the item.
            Assert.Equal("[{\"itemType\":\"UNIT\",\"behaviorTaxon\":\"blob\",\"code\":\"P1\"}]", report);
            f.Ctrl.GetReport(ReportType.Flat);
            f.Page.Reply("getReport", "notifyGetReport", "doc1", "[{\"code\":\"P1\",\"itemType\":\"UNIT\"}]", f.Answered("getReport", 1));
            Assert.Equal("[{\"code\":\"P1\",\"itemType\":\"UNIT\",\"behaviorTaxon\":\"blob\"}]", report);
        }
    }
}
