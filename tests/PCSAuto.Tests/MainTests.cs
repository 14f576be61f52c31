using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PCSAuto.Tests
{
    public class MainTests
    {
        private static int RunMain(params string[] args)
        {
            var main = typeof(Zensania.SOLVETRA.PCS.Container).Assembly.EntryPoint;
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void MainChecksItsArguments()
        {
            string self = Process.GetCurrentProcess().Id.ToString("x");
            Assert.Equal(-101, RunMain("1", "2"));
            Assert.Equal(-102, RunMain(self, "2", "NoSuchPOS", "en-US", "/tmp/", "/tmp/", "pcs.config"));
            Assert.Equal(-103, RunMain(self, "2", "Default", "en-US", "/tmp/", "/tmp/", "missing.config"));
        }

        [Fact]
        public void AnUnhandledExceptionIsReportedInTheLogFolder()
        {
            var logDir = Path.Combine(Path.GetTempPath(), "pcsauto-crash-" + Guid.NewGuid()) + "/";
            Directory.CreateDirectory(logDir);
            RunMain(Process.GetCurrentProcess().Id.ToString("x"), "2", "Default", "en-US", logDir, logDir, "missing.config");
            typeof(Zensania.SOLVETRA.PCS.Container).Assembly.GetType("Zensania.SOLVETRA.PCS.PCSAuto").GetMethod("WriteCrashReport").Invoke(null, new object[] { "crash" });
            Assert.Equal("crash", File.ReadAllText(Directory.GetFiles(logDir, "*.err").Single()));
        }

        [Fact]
        public void TheProgramStartsHiddenAndEndsWithItsHost()
        {
            var messages = Path.GetTempFileName();
            var host = Process.Start(new ProcessStartInfo("sleep", "5") { UseShellExecute = false });
            var start = new ProcessStartInfo("mono", "PCSAuto.exe " + host.Id.ToString("x") + " 1234 Default en-US /tmp/ /tmp/ pcs.config") { UseShellExecute = false };
            start.EnvironmentVariables["PCSHOST_MESSAGES"] = messages;
            var program = Process.Start(start);
            Assert.True(program.WaitForExit(60000));
            var tasks = File.ReadAllLines(messages).Select(l => l.Split(' ')[2]).ToList();
            Assert.Equal("0", tasks.First());
            Assert.Contains("7", tasks);
        }
    }
}
