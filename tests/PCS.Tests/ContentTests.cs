/*
 * Drives PCSController through PcsFixture, whose Page stands in for the browser page. The page
 * script's calls are invoked on each view's registered callback object, and calls the controller
 * sends to the page are recorded and answered. The tests check the content address, product events
 * raised from callbacks and drag data, product equality, searches answered through events, and
 * that callbacks from another thread raise their events on the view's thread. One fixture is
 * shared by the class, so handlers added in one test stay attached for the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zensania.SOLVETRA.PCS;

namespace PCS.Tests
{
    public class ContentTests : IClassFixture<PcsFixture>
    {
        private readonly PcsFixture f;

        public ContentTests(PcsFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void TheContentPageRaisesProductEvents()
        {
            var events = new List<string>();
            // ProductInfo is null-guarded because the unencrypted drag raises an event with no
            // product, which shows up as an empty code.
            f.Ctrl.AddProduct += (s, e) => events.Add("add " + e.ProductInfo?.Code + " " + e.IsDrag);
            f.Ctrl.ReplaceProduct += (s, e) => events.Add("replace " + e.ProductInfo.Code);
            f.Ctrl.ContentSelection += (s, e) => events.Add("select " + e.ProductInfo.Code);

            f.Ctrl.BrowseContent();
            // The address carries the view, the fixture's fr-FR locale in lower case, and the POS
            // type.
            Assert.StartsWith("http://127.0.0.1:8080/pcs/index.html?view=pos&locale=fr-fr&", f.Ctrl.ContentView.Address);
            Assert.Contains("postype=Default", f.Ctrl.ContentView.Address);
            Assert.False(f.Ctrl.ContentView.PanelWait.Visible);

            // The page's browseContent, from the page's thread, shows the loaded page rather than reloading it.
            Page.Call(f.Ctrl.ContentView, "notifyJSViewLoaded", "pos");
            Assert.True(Page.WaitFor(() => f.Ctrl.ContentView.Loaded));
            f.Ctrl.ContentView.PanelWait.Visible = true;
            // Runs off the test thread as the page's own thread would. The wait panel hides once
            // the already loaded page is shown.
            System.Threading.Tasks.Task.Run(() => Page.Call(f.Ctrl.ContentView, "browseContent"));
            Assert.True(Page.WaitFor(() => !f.Ctrl.ContentView.PanelWait.Visible));
            Assert.True(f.Ctrl.ContentView.Loaded);
            Page.Call(f.Ctrl.ContentView, "notifyJSPCSLoaded", "9.1", null);
            Assert.Equal("9.1", f.Ctrl.WebAppVersion);

            Page.Call(f.Ctrl.ContentView, "notifyForAddProduct", PcsFixture.ProductJson, "{\"result\":1}");
            Page.Call(f.Ctrl.ContentView, "notifyForReplaceProduct", PcsFixture.ProductJson, "{\"result\":1}");
            Page.Call(f.Ctrl.ContentView, "notifyContentSelection", PcsFixture.ProductJson, "{\"result\":1}");
            // Drag data is the controller's identifier followed by the encrypted product JSON. The
            // product is decoded back and raised as a dragged add.
            f.Ctrl.DragProduct(f.Ctrl.DragDropIdentifier + Encryption.Encrypt(PcsFixture.ProductJson));
            // Data that does not decrypt still raises an add, but with no product.
            f.Ctrl.DragProduct(f.Ctrl.DragDropIdentifier + "not encrypted");

            // Events arrive in call order, and both drags report IsDrag as true.
            Assert.Equal(new[] { "add P1 False", "replace P1", "select P1", "add P1 True", "add  True" }, events);
            Assert.NotNull(f.Page.Last("publishDragDropAnalytics"));
        }

        [Fact]
        public void ProductsThatAreEqualHashAlike()
        {
            // Equality ignores Description and SmallImageURL but compares Attributes. Equal
            // products must also share a hash code.
            Product a = PcsFixture.Product(), b = PcsFixture.Product();
            a.Attributes["finish"] = "oak";
            b.Attributes["finish"] = "oak";
            b.Description = "";
            a.SmallImageURL = "small.png";
            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            b.Attributes["finish"] = "ash";
            Assert.NotEqual(a, b);
            // An empty product formats as three empty fields joined by colons.
            Assert.Equal(" :  : ", new Product().ToString());
        }

        [Fact]
        public void SearchesAreAnsweredThroughTheirEvents()
        {
            IList<Product> products = null;
            IList<CatalogVersion> catalogs = null;
            f.Ctrl.SearchProductsCompleted += (s, e) => products = e.Products;
            f.Ctrl.SearchCatalogsCompleted += (s, e) => catalogs = e.Catalogs;
            var catalog = new CatalogVersion { Code = "CAT", Version = "3", Status = CatalogAvailabilityStatuses.Activated, Company = new CompanyInfo { Code = "CO" } };
            var request = new SearchRequest(ProductType.Backsplash, new List<CatalogVersion> { catalog });

            f.Ctrl.BrowseContent();
            // SearchProducts returns a nonzero request id and sends getProductsByType to the page.
            Assert.NotEqual(0u, f.Ctrl.SearchProducts(request));
            var call = f.Page.Last("getProductsByType");
            Assert.Equal("100", call[3]);
            Assert.Contains("\"Version\":\"3\"", call[4]);
            // The page answers through the callback named in the first argument of the call. The
            // reply carries the request data echoed back with result 1.
            f.Page.Reply("getProductsByType", call[0], "[" + PcsFixture.ProductJson + "]", f.Answered("getProductsByType", 1));
            Assert.Equal("P1", products.Single().Code);

            f.Ctrl.SearchCatalogs(request);
            call = f.Page.Last("getCatalogsByProductType");
            // The catalogues sent at index 4 are echoed back as the reply, so the activated status
            // must survive the round trip.
            f.Page.Reply("getCatalogsByProductType", call[0], call[4], f.Answered("getCatalogsByProductType", 1));
            Assert.Equal(CatalogAvailabilityStatuses.Activated, catalogs.Single().Status);

            // Synchronous calls take their value straight from Answer.
            f.Page.Answer = (fn, args) => fn == "getNativeProductItemTypes" ? "[\"UNIT\"]" : null;
            Assert.Equal("[\"UNIT\"]", f.Ctrl.GetProductItemTypes());
        }

        [Fact]
        public void CallbacksFromThePagesThreadRaiseTheirEventsOnTheViewsThread()
        {
            var onViewThread = new List<bool>();
            // Records for each event whether it ran on the view's thread, where InvokeRequired is
            // false.
            void Seen() { lock (onViewThread) { onViewThread.Add(!f.Ctrl.ContentView.InvokeRequired); } }
            f.Ctrl.AddProduct += (s, e) => Seen();
            f.Ctrl.ReplaceProduct += (s, e) => Seen();
            f.Ctrl.ContentSelection += (s, e) => Seen();
            f.Ctrl.SearchCatalogsCompleted += (s, e) => Seen();
            f.Ctrl.GraphicalAssetsCompleted += (s, e) => Seen();
            f.Ctrl.SynchronizationCompleted += (s, e) => Seen();
            f.Ctrl.DynamicProfilesReceived += (s, profiles, result) => Seen();
            f.Ctrl.ConfigurationChanged += (s, e) => Seen();
            f.Ctrl.DocumentStateChanged += (s, e) => Seen();
            const string ok = "{\"result\":1}";
            string copied = "{\"transactionId\":1,\"type\":" + (int)SynchronizationType.Product + ",\"subtype\":" + (int)SynchronizeProductType.Copying + "}";

            // All nine callbacks come from a worker thread. The test then pumps messages until
            // every event has run.
            Task.Run(() =>
            {
                Page.Call(f.Ctrl.ContentView, "notifyForAddProduct", PcsFixture.ProductJson, ok);
                Page.Call(f.Ctrl.ContentView, "notifyForReplaceProduct", PcsFixture.ProductJson, ok);
                Page.Call(f.Ctrl.ContentView, "notifyContentSelection", PcsFixture.ProductJson, ok);
                Page.Call(f.Ctrl.ContentView, "notifySearchCatalogs", "[]", "{\"type\":1,\"subType\":\"1\"}");
                Page.Call(f.Ctrl.ConfigurationView, "notifyGetGraphicalAssets", "{\"geometries\":{}}", PcsFixture.ProductJson, "{\"transactionId\":1}");
                Page.Call(f.Ctrl.ConfigurationView, "notifySynchronizationCompleted", "{}", copied, "");
                Page.Call(f.Ctrl.LoginView, "notifyDynamicProfiles", "{}", ok);
                Page.Call(f.Ctrl.ConfigurationView, "notifyProductConfigured", "[]", "Stable", 0, "", "doc1", ok);
                Page.Call(f.Ctrl.ConfigurationView, "notifyDocumentStateChanged", "doc1", "Stable", 0, "", ok);
            }).Wait();

            Assert.True(Page.WaitFor(() => onViewThread.Count == 9));
            Assert.DoesNotContain(false, onViewThread);
        }
    }
}
