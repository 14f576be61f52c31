using System;
using System.IO;
using Xunit;
using Zensania.SOLVETRA.PCS;

namespace PCS.Tests
{
    public class StartUpTests
    {
        [Fact]
        public void GetPCSReadsItsConfigurationAndWritesItsLog()
        {
            var logDir = Path.Combine(Path.GetTempPath(), "pcs-start-" + Guid.NewGuid());
            var pcs = Zensania.SOLVETRA.PCS.PCS.GetPCS(POSTypeEnum.Default, new Version(1, 2), "en-US", logDir, "pcs.config");
            try
            {
                Assert.IsAssignableFrom<IContentBrowsable>(pcs);
                Assert.Same(pcs, Zensania.SOLVETRA.PCS.PCS.GetPCS(POSTypeEnum.Default, new Version(1, 2), "en-US", logDir, "pcs.config"));
            }
            finally
            {
                pcs.ShutDown();
                pcs.Dispose();
            }
            Assert.Contains("Locale", File.ReadAllText(Path.Combine(logDir, "_pcs.log")));
        }
    }
}
