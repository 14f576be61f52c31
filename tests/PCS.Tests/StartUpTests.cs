/*
 * Checks that PCS.GetPCS builds its object from a configuration file and returns the same object
 * on a repeat call, and that ShutDown stops Cef before Dispose disposes the content view. A
 * missing or malformed configuration must throw ApplicationException, and Log must move an
 * over-size file aside, drop debug lines and hold lines back before writing them.
 */
using System;
using System.IO;
using CefSharp;
using Xunit;
using Zensania.SOLVETRA.PCS;

namespace PCS.Tests
{
    public class StartUpTests
    {
        [Fact]
        public void GetPCSReadsItsConfigurationAndWritesItsLog()
        {
            // A new folder name for each run, so the log read at the end holds only this run's
            // lines.
            var logDir = Path.Combine(Path.GetTempPath(), "pcs-start-" + Guid.NewGuid());
            var pcs = Zensania.SOLVETRA.PCS.PCS.GetPCS(POSTypeEnum.Default, new Version(1, 2), "en-US", logDir, "pcs.config");
            // Taken before shutdown, so its disposal can still be checked after Dispose.
            var content = ((IContentBrowsable)pcs).ContentView;
            Assert.Same(pcs, Zensania.SOLVETRA.PCS.PCS.GetPCS(POSTypeEnum.Default, new Version(1, 2), "en-US", logDir, "pcs.config"));
            Assert.True(Cef.IsInitialized);

            pcs.ShutDown();
            Assert.False(Cef.IsInitialized);
            pcs.Dispose();
            Assert.True(content.IsDisposed);
            Assert.Contains("PCS object was loaded successfully", File.ReadAllText(Path.Combine(logDir, "_pcs.log")));
        }

        [Fact]
        public void AMissingOrBrokenConfigurationIsRefused()
        {
            Assert.Throws<ApplicationException>(() => Zensania.SOLVETRA.PCS.PCS.GetPCS(POSTypeEnum.Default, new Version(1, 2), "en-US", "", "missing.config"));
            var broken = Path.GetTempFileName();
            // The bare & in the URL is not a valid XML entity reference, so the file cannot be
            // parsed and GetPCS refuses it.
            File.WriteAllText(broken, "<configuration><appSettings><add key=\"BaseURL\" value=\"http://127.0.0.1/?a=1&b=2\" /></appSettings></configuration>");
            Assert.Throws<ApplicationException>(() => Zensania.SOLVETRA.PCS.PCS.GetPCS(POSTypeEnum.Default, new Version(1, 2), "en-US", "", broken));
        }

        [Fact]
        public void TheLogBuffersItsLinesAndRotatesABigFile()
        {
            var path = Path.GetTempFileName();
            // 1,048,577 bytes is one byte over 1 MiB, so Open moves the file to path + ".bak" with
            // its size unchanged.
            File.WriteAllBytes(path, new byte[1024 * 1024 + 1]);
            var log = new Log(2, true, false, 1);
            Assert.True(log.Open(path));
            Assert.Equal(1024 * 1024 + 1, new FileInfo(path + ".bak").Length);

            log.WriteLine(LogStatus.Warning, "first");
            // The warning line is held back: after it is written, the file holds only two empty
            // lines.
            Assert.Equal("\n\n", File.ReadAllText(path));
            log.WriteLine(LogStatus.Debug, "dropped");
            log.WriteLine(LogStatus.Error, "second");
            // The debug line never appears, and the error line brings the held warning out with
            // it, so the file has 2 empty lines plus 2 text lines.
            var lines = File.ReadAllLines(path);
            Assert.Equal(4, lines.Length);
            Assert.Equal("WARNING : first", lines[2]);
            Assert.Equal("ERROR : second", lines[3]);
        }
    }
}
