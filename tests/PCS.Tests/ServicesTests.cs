/*
 * Checks the services the page gets from the host: the licence id pushed to the pages, the viewer
 * page and external links. It also covers components notices passed between views, encryption
 * shared across views, console messages, and the network state with its error page and log entry.
 * Last comes the metrics file written from start and end actions. Each test calls the views'
 * callback objects through Page and reads what the controller sent back from Page.Calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CefSharp.WinForms;
using Xunit;
using Zensania.SOLVETRA.PCS;

namespace PCS.Tests
{
    public class ServicesTests : IClassFixture<PcsFixture>
    {
        private readonly PcsFixture f;

        public ServicesTests(PcsFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void ThePageUsesTheHostsServices()
        {
            f.Ctrl.SetLicenseId("L1");
            // SetLicenseId is expected to send setLicenseId with the id four times.
            Assert.Equal(4, f.Page.Calls.Count(c => c.Item2 == "setLicenseId" && c.Item3[0] == "L1"));

            Page.Call(f.Ctrl.ContentView, "browseViewer");
            // browseViewer points the viewer manager's player view at the drag-and-drop page.
            Assert.StartsWith("http://127.0.0.1:8080/pcs/dragdrop.html?viewer=", f.Ctrl.ViewerManager.PlayerView.Address);

            Uri clicked = null;
            f.Ctrl.UrlLinkClicked += (s, e) => clicked = e.Url;
            Page.Call(f.Ctrl.ContentView, "notifyExternalLink", "https://example.com/help");
            Assert.Equal("https://example.com/help", clicked.ToString());

            Page.Call(f.Ctrl.ConfigurationView, "notifyComponentsJS", "Refresh", "1", "ContentBrowsing");
            // A notice from the configuration view is passed on to the content view's browser,
            // which is its second control.
            Assert.Equal(new[] { "Refresh", "1", "ContentBrowsing" }, f.Page.Last("notifyComponents"));
            Assert.Same(f.Ctrl.ContentView.Controls[1], f.Page.Calls.Last(c => c.Item2 == "notifyComponents").Item1);

            var secret = (string)Page.Call(f.Ctrl.ContentView, "encrypt", "document state");
            Assert.NotEqual("document state", secret);
            // A value encrypted through one view decrypts through another.
            Assert.Equal("document state", Page.Call(f.Ctrl.LoginView, "decrypt", secret));

            string console = null;
            f.Ctrl.ConsoleMessage += (s, message) => console = message;
            f.Ctrl.ContentView.Controls.OfType<ChromiumWebBrowser>().Single().WriteConsole("hello", "page.js", 3);
            // Console output is formatted with the message, its source and its line.
            Assert.Contains("[message: hello] [source: page.js (line:3)]", console);
        }

        [Fact]
        public void TheNetworkStateIsFollowed()
        {
            var states = new List<bool>();
            f.Ctrl.LanConnected += (s, e) => states.Add(e.Connected);
            Page.Call(f.Ctrl.ContentView, "notifyLanConnected");
            // A require error after the LAN notice loads the local error page for the browse view.
            // The offline state is raised as LanConnected false and sent to the pages as
            // InternetIsOffline.
            Page.Call(f.Ctrl.ContentView, "notifyForRequireError", "scripterror", "failed", "", 1);
            Assert.StartsWith("file://", f.Ctrl.ContentView.Address);
            Assert.Contains("pcsError.html?srcview=browse", f.Ctrl.ContentView.Address);
            Assert.True(Page.WaitFor(() => states.Count == 2));
            Assert.Equal(new[] { true, false }, states);
            Assert.Equal(new[] { "InternetIsOffline", "true", "" }, f.Page.Last("notifyComponents"));

            // The failed load of the error page is logged with its address.
            string Log()
            {
                // FileShare.ReadWrite lets the log be read while it is still open for writing.
                using (var reader = new StreamReader(new FileStream(Path.Combine(f.LogDir, "_pcs.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd();
                }
            }
            string failed = "Unable to connect to URL at " + f.Ctrl.ContentView.Address;
            // Looks for an ERROR line that names the error page's address.
            Assert.True(Page.WaitFor(() => Log().Split('\n').Any(line => line.StartsWith("ERROR") && line.Contains(failed))));
        }

        [Fact]
        public void MetricsAreWrittenToTheMetricsFile()
        {
            // A ready content view creates the metrics manager, which takes a moment.
            Page.Call(f.Ctrl.ContentView, "notifyViewReady", "pos", true);
            Assert.True(Page.WaitFor(() => f.Ctrl.MetricsMgr != null));
            var info = new MetricsInformation("AddProduct", "All", "tx1", null);
            f.Ctrl.SetMetrics(MetricsAction.Start, info);
            f.Ctrl.SetMetrics(MetricsAction.End, info);
            // A sub-action that ends after its top action is written as a group of its own.
            var top = new MetricsInformation("AddProduct", "All", "tx2", null);
            var sub = new MetricsInformation("AddProduct", "Load", "tx2", null);
            f.Ctrl.SetMetrics(MetricsAction.Start, top);
            f.Ctrl.SetMetrics(MetricsAction.Start, sub);
            f.Ctrl.SetMetrics(MetricsAction.End, top);
            // The sub-action's end carries context JSON, and its product code is stored on that
            // transaction.
            f.Ctrl.SetMetrics(MetricsAction.End, sub, "{\"context\":{\"product\":{\"code\":\"A1\"}}}");
            f.Ctrl.CloseMetrics();
            var file = Directory.GetFiles(Path.Combine(f.LogDir, "metrics"), "*_metrics.json").Single();
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            // tx2 appears twice, once for the top action and once for the sub-action that ended
            // after it.
            Assert.Equal(new[] { "tx1", "tx2", "tx2" }, json["transactions"].Select(t => (string)t["transactionId"]));
            Assert.Equal("A1", (string)json["transactions"][2]["productCode"]);
        }
    }
}
