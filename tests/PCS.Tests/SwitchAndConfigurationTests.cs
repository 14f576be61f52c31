/*
 * Drives the switch-item and product-configuration flows of the fixture's controller. Each step
 * calls a controller method, checks the script call that the fixture's Page recorded, then feeds
 * an answer back with Page.Reply or Page.Call and checks the event the controller raised. xUnit
 * builds PcsFixture once for the whole class, so every test works on the same controller and
 * pages. Handlers added with += in one test stay attached for the tests that run after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Zensania.SOLVETRA.PCS;

namespace PCS.Tests
{
    public class SwitchAndConfigurationTests : IClassFixture<PcsFixture>
    {
        /// <summary>
        /// Shared with every test in this class, so state left by one test carries into the next.
        /// </summary>
        private readonly PcsFixture f;

        public SwitchAndConfigurationTests(PcsFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void ItemsAreReportedAndSwitched()
        {
            SwitchItemReportEventArgs report = null;
            SwitchItemEventArgs applied = null;
            // The handlers keep only the latest arguments, so each assertion sees the reply sent
            // just before it.
            f.Ctrl.SwitchItemReportCompleted += (s, e) => report = e;
            f.Ctrl.SwitchItemCompleted += (s, e) => applied = (SwitchItemEventArgs)e;

            f.Ctrl.BrowseSwitchItem();
            Assert.StartsWith("http://127.0.0.1:8080/pcs/index.html?view=switchitem&", f.Ctrl.SwitchItemView.Address);

            f.Ctrl.GetSwitchItemReport(SwitchMode.Comparison);
            // The first argument the controller passed to its last getSwitchItemReport call is
            // handed back to it. The reply's status 2 must map to SwitchStatus.Update, and the
            // entry is keyed by its sessionId "s1".
            f.Page.Reply("getSwitchItemReport", f.Page.Last("getSwitchItemReport")[0],
                "[{\"sessionId\":\"s1\",\"status\":2,\"itemIdentifiers\":[\"i1\"],\"hasChildIssue\":true}]", f.Answered("getSwitchItemReport", 1));
            Assert.Equal(ApiCallResult.Success, report.Result);
            Assert.True(report.Items["s1"].HasChildIssue);
            Assert.Equal(SwitchStatus.Update, report.Items["s1"].Status);

            f.Ctrl.SwitchItems(new Dictionary<string, SwitchItemInfo> { ["s1"] = new SwitchItemInfo("i1") });
            f.Page.Reply("applySwitchItem", f.Page.Last("applySwitchItem")[0],
                "[{\"sessionId\":\"s1\",\"result\":1,\"product\":" + PcsFixture.ProductJson + ",\"remainingIssues\":1}]", f.Answered("applySwitchItem", 1));
            // Result 1 with a product and one remaining issue gives item P1 with sub-status
            // NoUpdate for session s1.
            Assert.Equal("P1", applied.Items["s1"].Item.Code);
            Assert.Equal(SwitchSubStatus.NoUpdate, applied.Items["s1"].SubStatusReturn);

            // The same reply without a product makes the whole call report Failed.
            f.Page.Reply("applySwitchItem", f.Page.Last("applySwitchItem")[0], "[{\"sessionId\":\"s1\",\"result\":1}]", f.Answered("applySwitchItem", 1));
            Assert.Equal(ApiCallResult.Failed, applied.Result);
        }

        [Fact]
        public void TheConfigurationPageAnswersItsRequests()
        {
            // Collects one entry for each event in arrival order, so the final assertion checks
            // both content and sequence.
            var events = new List<string>();
            f.Ctrl.ConfigurationInformationCompleted += (s, e) => events.Add("info " + e.Result);
            f.Ctrl.SynchronizationCompleted += (s, e) => events.Add("sync " + e.Type + " " + e.Products?.Single().Code);
            f.Ctrl.GraphicalAssetsCompleted += (s, e) => events.Add("assets " + string.Join(" ", e.Assets.Select(a => a.State)) + " " + e.SourceProduct.Code);
            // DocumentState reaches the handler encrypted, so it is decrypted before being
            // recorded.
            f.Ctrl.UndoRedoCompleted += (s, e) => events.Add("undo " + Encryption.Decrypt(e.DocumentState));
            var product = PcsFixture.Product();

            // Called before the configuration page is browsed, it returns 0, and the final list
            // shows it raised no assets event.
            Assert.Equal(0u, f.Ctrl.GetGraphicalAssets(product, new ShapeSettings()));
            f.Ctrl.BrowseProductConfiguration();
            Assert.StartsWith("http://127.0.0.1:8080/pcs/index.html?view=fno&", f.Ctrl.ConfigurationView.Address);

            f.Ctrl.ConfigureProducts(new List<Product> { product });
            Assert.NotNull(f.Page.Last("configureProducts"));

            f.Ctrl.GetConfigurationInformation(product);
            // A reply with a product and an empty array comes back as a
            // ConfigurationInformationCompleted event with result Success.
            f.Page.Reply("getProductConfigurationInformation", "notifyConfigurationInformation", "", PcsFixture.ProductJson, "[]", f.Answered("getProductConfigurationInformation", 1));
            // No reply is sent for this call, so it adds nothing to events.
            f.Ctrl.GetConfigurationInformation("doc1");
            // The document overload calls a different page function, whose JSON second argument
            // carries type Document.
            Assert.Equal((int)ConfigurationInformationType.Document, (int)JObject.Parse(f.Page.Last("getDocumentConfigurationInformation")[1])["type"]);

            f.Ctrl.SynchronizeProducts(SynchronizeProductType.Copying, new List<Product> { product });
            // The products under Update are reported with type Product; the last argument "u1" is
            // the undo identifier used later by Undo.
            f.Page.Reply("synchronizeProducts", "notifySynchronizationCompleted",
                "{\"Update\":{\"Products\":[" + PcsFixture.ProductJson + "]}}", f.Answered("synchronizeProducts", 1), "u1");

            // The document state is passed to the controller already encrypted.
            f.Ctrl.SynchronizeDocument(SynchronizeDocumentType.Opening, "doc1", new List<Product>(), Encryption.Encrypt("state"));
            f.Page.Reply("synchronizeDocument", "notifySynchronizationCompleted",
                "{\"Open\":true,\"Products\":[" + PcsFixture.ProductJson + "]}", f.Answered("synchronizeDocument", 1), "");

            f.Ctrl.GetGraphicalAssets(product, new ShapeSettings());
            // Of the two 2DTop geometries, the full one comes back Valid and the one with only an
            // id comes back DownloadError. The source product is parsed from the second argument
            // as P1.
            f.Page.Reply("getGraphicalAssetsAsync", "notifyGetGraphicalAssets",
                "{\"geometries\":{\"2DTop\":[{\"id\":1,\"jsonData\":\"x\",\"pos\":{\"x\":1,\"y\":2,\"z\":3}},{\"id\":2}]}}", PcsFixture.ProductJson, f.Answered("getGraphicalAssetsAsync", 1));

            f.Ctrl.Undo("u1");
            // The page answers with plain "state", and the event carries it in encrypted form, as
            // the handler's Decrypt shows.
            f.Page.Reply("undo", "notifyUndoRedoCompleted", "state", f.Answered("undo", 1));

            Assert.Equal(new[] { "info Success", "sync Product P1", "sync Document P1", "assets Valid DownloadError P1", "undo state" }, events);
        }

        [Fact]
        public void ThePageReportsConfigurationChanges()
        {
            ConfigurationEventArgs changed = null;
            DocumentStateArgs state = null;
            HighlightProductEventArgs highlighted = null;
            f.Ctrl.ConfigurationChanged += (s, e) => changed = e;
            f.Ctrl.DocumentStateChanged += (s, e) => state = e;
            f.Ctrl.HighlightProductChanged += (s, e) => highlighted = e;

            // Page.Call invokes the controller's notify handler as the page script would, with
            // "Stable" as the document state.
            Page.Call(f.Ctrl.ConfigurationView, "notifyProductConfigured", "[" + PcsFixture.ProductJson + "]", "Stable", 0, "", "doc1", "{\"result\":1}");
            // A document-state notification on its own raises DocumentStateChanged, with
            // "Unstable" delivered encrypted.
            Page.Call(f.Ctrl.ConfigurationView, "notifyDocumentStateChanged", "doc1", "Unstable", 1, "", "{\"result\":1}");
            // Each UUID in the array becomes one entry of ProductUIDs, in the same order.
            Page.Call(f.Ctrl.ConfigurationView, "notifyHighlightProducts", "[{\"UUID\":\"u1\"},{\"UUID\":\"u2\"}]");

            Assert.Equal("P1", changed.Products.Single().Code);
            Assert.Equal("Stable", Encryption.Decrypt(changed.DocumentState));
            Assert.Equal("Unstable", Encryption.Decrypt(state.DocumentState));
            Assert.Equal(ApiCallResult.Success, highlighted.Result);
            Assert.Equal(new[] { "u1", "u2" }, highlighted.ProductUIDs);
        }
    }
}
