using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using Zensania.SOLVETRA.PCS;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PCS.Tests
{
    /// <summary>
    /// The PCS as a host gets it, with the handles of its five views created as a host's window
    /// creates them, and the page played by <see cref="Page"/>.
    /// </summary>
    public sealed class PcsFixture : IDisposable
    {
        internal const string ProductJson = "{\"Code\":\"P1\",\"SessionId\":\"s1\",\"UUID\":\"u1\",\"Catalog\":{\"Code\":\"CAT\",\"Company\":{\"Code\":\"CO\"}}}";
        internal readonly string LogDir = Path.Combine(Path.GetTempPath(), "pcs-jobs-" + Guid.NewGuid());
        internal readonly Page Page = new Page();
        internal readonly PCSController Ctrl;

        public PcsFixture()
        {
            Ctrl = (PCSController)Zensania.SOLVETRA.PCS.PCS.GetPCS(POSTypeEnum.Default, new Version(2, 1), "fr-FR", LogDir, "pcs.config");
            foreach (var view in new[] { Ctrl.ContentView, Ctrl.SwitchItemView, Ctrl.ConfigurationView, Ctrl.LoginView, Ctrl.ViewerManager.PlayerView })
            {
                view.CreateControl();
            }
        }

        internal static Product Product() => ProductMgr.CreateProduct(ProductJson);

        /// <summary>The request data of the last call of fn (its argument at index), answered with the given result.</summary>
        internal string Answered(string fn, int index, int result = 1)
        {
            var data = JObject.Parse(Page.Last(fn)[index]);
            data["result"] = result;
            return data.ToString();
        }

        public void Dispose()
        {
            // A content view that reported ready loads the metrics manager through a timer, which
            // ends before the views go.
            Page.WaitFor(() => !Ctrl.ContentView.Ready || Ctrl.MetricsMgr != null);
            Ctrl.ShutDown();
            Ctrl.Dispose();
            Page.Dispose();
        }
    }
}
