/*
 * Runs the Container window the way the program's Main builds it, feeding it host commands and
 * reading back what it posts to its parent. Host builds one hidden Container for all tests in the
 * class and reaches its private WndProc, task-message number and control by reflection. Send
 * pushes a command with its data straight into WndProc. Posted and WaitPosted read the lines
 * written to the file named by PCSHOST_MESSAGES and pick out one task. The tests cover browsing,
 * drag and drop, page notifications, product switching, catalogue switching and downloading
 * graphical assets from a local HttpListener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zensania.SOLVETRA.PCS;
using PCS.Tests;

namespace PCSAuto.Tests
{
    /// <summary>
    /// One hidden container, as Main builds it, whose parent window is played by the Windows
    /// stand-in; each posted message is read back from the stand-in's record.
    /// </summary>
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// Ends in "/" so file names can be appended directly, as Messages and the downloaded asset
        /// paths are.
        /// </summary>
        internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "pcsauto-" + Guid.NewGuid()) + "/";
        internal static readonly string Messages = Dir + "messages.txt";
        /// <summary>
        /// Records the script calls the container's pages make and plays back answers; shared by
        /// every test through the fixture.
        /// </summary>
        internal readonly Page Page = new Page();
        internal readonly Container Container;
        internal readonly int TaskMessage;

        public Host()
        {
            Directory.CreateDirectory(Dir);
            // Posted reads the file this variable names, so it is set in this process before the
            // Container exists.
            Environment.SetEnvironmentVariable("PCSHOST_MESSAGES", Messages);
            Container = new Container((IntPtr)0x1234, POSTypeEnum.Default, new Version(1, 0), "en-US", Dir, Dir, "pcs.config");
            // Show creates the window handle that Send needs for Message.Create; the window is
            // hidden right after.
            Container.Show();
            Container.Visible = false;
            // The container's own task-message number, read from a private static field so Send
            // uses exactly the value WndProc compares against.
            TaskMessage = (int)typeof(Container).GetField("fTaskMessage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Read fresh on each access from the private instance field fControl.
        /// </summary>
        internal IContentBrowsable Pcs => (IContentBrowsable)typeof(Container).GetField("fControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Container);

        /// <summary>Delivers a command message from the host, its data in a block the host allocated.</summary>
        internal void Send(int command, string data)
        {
            // Without data a fixed non-zero pointer is sent instead of an allocated block.
            // Otherwise the string is copied into unmanaged memory as ANSI text, as a host process
            // would supply it.
            var m = Message.Create(Container.Handle, TaskMessage, (IntPtr)command, data == null ? (IntPtr)0x5678 : Marshal.StringToHGlobalAnsi(data));
            // Calling WndProc directly handles the message synchronously, so its effects are
            // visible as soon as Send returns.
            typeof(Container).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Container, new object[] { m });
        }

        /// <summary>The task messages posted to the parent: (task message, data).</summary>
        internal static List<Tuple<int, string>> Posted(int task)
        {
            // Before anything has been posted the file does not exist, and the result is an empty
            // list.
            if (!File.Exists(Messages)) { return new List<Tuple<int, string>>(); }
            // Each line is split into at most 5 fields, so the last field keeps any spaces in the
            // data. Field 2 holds the task number; for "a b 8 c [x y]" with task 8 the result is
            // (8, "[x y]"). Lines with fewer than 5 fields are skipped.
            return File.ReadAllLines(Messages).Select(l => l.Split(new[] { ' ' }, 5))
                .Where(f => f.Length == 5 && f[2] == task.ToString())
                .Select(f => Tuple.Create(int.Parse(f[2]), f[4])).ToList();
        }

        /// <summary>
        /// Waits until at least count posts of the task exist, then returns the data of the
        /// count-th one, or null if there are still fewer.
        /// </summary>
        internal static string WaitPosted(int task, int count = 1)
        {
            Page.WaitFor(() => Posted(task).Count >= count);
            return Posted(task).Select(t => t.Item2).ElementAtOrDefault(count - 1);
        }

        /// <summary>
        /// Disposes only the Page fixture.
        /// </summary>
        public void Dispose()
        {
            Page.Dispose();
        }
    }

    public class ContainerTests : IClassFixture<Host>
    {
        /// <summary>
        /// Command numbers sent to the container.
        /// </summary>
        private const int GraphicalAssets = 0, ProductInfo = 1, BrowseProducts = 2, GetProducts = 4, GetSwitchableCatalogues = 5;
        /// <summary>
        /// Task numbers the container posts back; they are a separate range, so AddProduct and
        /// ProductInfo can both be 1.
        /// </summary>
        private const int AddProduct = 1, GotGraphicalAsset = 4, AddProductOnDrag = 6, GotChangedProducts = 8, ReplaceProduct = 10, GotSwitchedCatalogues = 11;
        private readonly Host fHost;

        public ContainerTests(Host host)
        {
            fHost = host;
        }

        [Fact]
        public void BrowseProductsShowsTheContentAndSwitchPages()
        {
            fHost.Send(BrowseProducts, null);
            var content = fHost.Pcs.ContentView;
            // The content browser is sized 1024 by 768 once products are browsed.
            Assert.Equal(1024, content.Width);
            Assert.Equal(768, content.Height);
            Assert.StartsWith("http://127.0.0.1:8080/pcs/index.html?view=pos", content.Address);
            Assert.StartsWith("http://127.0.0.1:8080/pcs/index.html?view=switchitem", ((ISwitchable)fHost.Pcs).SwitchItemView.Address);
        }

        [Fact]
        public void ADraggedProductIsPostedBack()
        {
            // The drag payload is the control's DragDropIdentifier followed by the encrypted
            // product JSON. The posted AddProductOnDrag data holds the product in plain JSON.
            string dragged = fHost.Pcs.DragDropIdentifier + Encryption.Encrypt("{\"Code\":\"DRAGGED\",\"SessionId\":\"s1\"}");
            fHost.Send(ProductInfo, dragged);
            Assert.Contains("\"Code\":\"DRAGGED\"", Host.WaitPosted(AddProductOnDrag));
        }

        [Fact]
        public void AddAndReplaceFromThePageArePosted()
        {
            fHost.Send(BrowseProducts, null);
            // Each page notification turns into one post: notifyForAddProduct into AddProduct, and
            // notifyForReplaceProduct into ReplaceProduct.
            Page.Call(fHost.Pcs.ContentView, "notifyForAddProduct", "{\"Code\":\"ADDED\"}", "{\"result\":1}");
            Page.Call(fHost.Pcs.ContentView, "notifyForReplaceProduct", "{\"Code\":\"REPLACING\"}", "{\"result\":1}");
            // Checked at once with Posted rather than WaitPosted, so the posts must be written by
            // the time Page.Call returns.
            Assert.Contains(Host.Posted(AddProduct), p => p.Item2.Contains("\"Code\":\"ADDED\""));
            Assert.Contains(Host.Posted(ReplaceProduct), p => p.Item2.Contains("\"Code\":\"REPLACING\""));
        }

        [Fact]
        public void SwitchedProductsArePostedOneForEachProduct()
        {
            fHost.Send(BrowseProducts, null);
            // Two products handed over with GetProducts start an applySwitchItem call on the
            // switch page, in Limited mode.
            fHost.Send(GetProducts, "[{\"Code\":\"OLD\",\"SessionId\":\"a\"},{\"Code\":\"SAME\",\"SessionId\":\"b\"}]");
            var request = fHost.Page.Last("applySwitchItem");
            var header = Newtonsoft.Json.Linq.JObject.Parse(request[1]);
            Assert.Equal((int)SwitchMode.Limited, (int)header["mode"]);
            // The reply echoes the request's transactionId and answers both sessions. Session a
            // switches to NEW, while session b has result 0 and no product.
            Page.Call(((ISwitchable)fHost.Pcs).SwitchItemView, "notifySwitchItemCompleted",
                "[{\"sessionId\":\"a\",\"result\":1,\"status\":2,\"product\":{\"Code\":\"NEW\"},\"remainingIssues\":0},{\"sessionId\":\"b\",\"result\":0,\"status\":1,\"remainingIssues\":0}]",
                "{\"transactionId\":" + header["transactionId"] + ",\"nbItems\":2,\"result\":1}");
            // One post carries a From/To pair for every product: OLD becomes NEW, and SAME has a
            // null To because it was not switched.
            var posted = Host.WaitPosted(GotChangedProducts);
            var switches = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(posted);
            Assert.Equal(2, switches.Count);
            Assert.Contains(switches, s => ((Dictionary<string, object>)s["From"])["Code"].Equals("OLD") && ((Dictionary<string, object>)s["To"])["Code"].Equals("NEW"));
            Assert.Contains(switches, s => ((Dictionary<string, object>)s["From"])["Code"].Equals("SAME") && s["To"] == null);
        }

        [Fact]
        public void SwitchableCataloguesArePosted()
        {
            fHost.Send(BrowseProducts, null);
            // Answer gives a return value only for getSwitchableCatalogVersions and null for any
            // other function. The delegate stays set on the shared Page for later tests.
            fHost.Page.Answer = (fn, args) => fn == "getSwitchableCatalogVersions"
                ? "[{\"status\":2,\"versions\":[{\"Code\":\"CAT\",\"Version\":\"2\",\"Status\":8107,\"Company\":{\"Code\":\"CO\"}}]}]" : null;
            fHost.Send(GetSwitchableCatalogues, "[{\"Code\":\"CAT\",\"Version\":\"1\"}]");
            var posted = Host.WaitPosted(GotSwitchedCatalogues);
            // The posted Status is the outer status 2 of the answer, alongside the new version
            // "2".
            Assert.Contains("\"Status\":2", posted);
            Assert.Contains("\"Version\":\"2\"", posted);
        }

        [Fact]
        public void GraphicalAssetsAreFetchedIntoTheTempFolder()
        {
            using (var server = new HttpListener())
            {
                // Random.Next(1000) yields 0 to 999, so the port falls between 18000 and 18999.
                int port = 18000 + new Random().Next(1000);
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                var serving = new Thread(() =>
                {
                    // Serves exactly three requests, one for each item with a URL; the inline item
                    // is never fetched.
                    for (int i = 0; i < 3; i++)
                    {
                        HttpListenerContext context;
                        // Disposing the listener at the end of the using block makes GetContext
                        // throw, which ends the thread.
                        try { context = server.GetContext(); } catch (HttpListenerException) { return; }
                        var found = context.Request.Url.AbsolutePath == "/shape.dat";
                        var unsized = context.Request.Url.AbsolutePath == "/unsized.dat";
                        // shape.dat and unsized.dat answer 200 and any other path answers 404 with
                        // an empty body. unsized.dat is sent without a Content-Length.
                        context.Response.StatusCode = found || unsized ? 200 : 404;
                        var body = found ? new byte[] { 1, 2, 3 } : unsized ? new byte[] { 4, 5 } : new byte[0];
                        if (!unsized)
                            context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }) { IsBackground = true };
                serving.Start();

                fHost.Send(BrowseProducts, null);
                fHost.Send(GraphicalAssets, "{\"Code\":\"SHAPED\",\"SessionId\":\"g1\"}");
                var request = fHost.Page.Last("getGraphicalAssetsAsync");
                string url = "http://127.0.0.1:" + port + "/";
                // Items 1, 2 and 4 are downloaded from their shapeUrl. Item 3 is written from its
                // base64 shape64 bytes (a single 9) under the name inline.dat. Each file is saved
                // in Host.Dir under the last part of its URL.
                Page.Call(fHost.Pcs.ContentView, "notifyGetGraphicalAssets",
                    "{\"geometries\":{\"3D\":[{\"id\":1,\"jsonData\":\"x\",\"itemType\":\"UNIT\",\"shapeUrl\":\"" + url + "shape.dat\"},"
                    + "{\"id\":2,\"jsonData\":\"x\",\"shapeUrl\":\"" + url + "missing.dat\"},"
                    + "{\"id\":4,\"jsonData\":\"x\",\"shapeUrl\":\"" + url + "unsized.dat\"},"
                    + "{\"id\":3,\"jsonData\":\"x\",\"shapeUrl\":\"inline.dat\",\"shape64\":\"" + Convert.ToBase64String(new byte[] { 9 }) + "\"}]}}",
                    "{\"Code\":\"SHAPED\",\"SessionId\":\"g1\"}",
                    "{\"transactionId\":" + Newtonsoft.Json.Linq.JObject.Parse(request[1])["transactionId"] + ",\"result\":1}");
                var posted = Host.WaitPosted(GotGraphicalAsset);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Host.Dir + "shape.dat"));
                Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(Host.Dir + "inline.dat"));
                Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Host.Dir + "unsized.dat"));
                // The failed download of missing.dat is reported with its HTTP status, and the
                // itemType of item 1 appears as ItemType.
                Assert.Contains("\"ErrorCode\":404", posted);
                Assert.Contains("\"ItemType\":\"UNIT\"", posted);
            }
        }
    }
}
