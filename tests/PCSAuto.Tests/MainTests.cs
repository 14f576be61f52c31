/*
 * Tests PCSAuto's entry point in two ways. Main is invoked in this process through reflection to
 * check the codes it returns for bad arguments. It is also run as separate mono processes, with a
 * host process id passed in hex as the first argument, to check the crash report and the start-up
 * and exit messages. Parallel test runs are switched off for the assembly because tests share the
 * PCSHOST_MESSAGES variable, temp folders and files in the working folder.
 */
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
            // The entry point of the assembly that defines Container, which is PCSAuto's Main; its
            // int result is the exit code.
            var main = typeof(Zensania.SOLVETRA.PCS.Container).Assembly.EntryPoint;
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void MainChecksItsArguments()
        {
            // The current process id in lowercase hex, so the host argument names a live process.
            string self = Process.GetCurrentProcess().Id.ToString("x");
            // With only two arguments Main returns -101; an unknown POS type gives -102; a missing
            // configuration file gives -103.
            Assert.Equal(-101, RunMain("1", "2"));
            Assert.Equal(-102, RunMain(self, "2", "NoSuchPOS", "en-US", "/tmp/", "/tmp/", "pcs.config"));
            Assert.Equal(-103, RunMain(self, "2", "Default", "en-US", "/tmp/", "/tmp/", "missing.config"));
        }

        [Fact]
        public void AnUnhandledExceptionOnAWorkerThreadIsReportedInTheLogFolder()
        {
            // Trailing "/" so file names can be appended directly.
            var logDir = Path.Combine(Path.GetTempPath(), "pcsauto-crash-" + Guid.NewGuid()) + "/";
            Directory.CreateDirectory(logDir);
            // A program that runs PCSAuto's Main while a worker thread of the same process fails.
            File.WriteAllText(logDir + "CrashingHost.cs", "static class CrashingHost { static int Main(string[] args) {"
                + " new System.Threading.Thread(() => { System.Threading.Thread.Sleep(3000); throw new System.InvalidOperationException(\"worker failed\"); }).Start();"
                + " return (int)System.Reflection.Assembly.LoadFrom(\"PCSAuto.exe\").EntryPoint.Invoke(null, new object[] { args }); } }");
            Process.Start(new ProcessStartInfo("mcs", "-out:CrashingHost.exe " + logDir + "CrashingHost.cs") { UseShellExecute = false }).WaitForExit();
            // A .NET program reads the .config file named after its own exe, so CrashingHost gets
            // the same settings as PCSAuto.
            File.Copy("PCSAuto.exe.config", "CrashingHost.exe.config", true);
            // A process that lives for 60 seconds acts as the host; its hex id is passed first and
            // it is killed once the program has ended.
            var host = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
            var program = Process.Start(new ProcessStartInfo("mono", "CrashingHost.exe " + host.Id.ToString("x") + " 1234 Default en-US " + logDir + " " + logDir + " pcs.config") { UseShellExecute = false });
            Assert.True(program.WaitForExit(60000));
            host.Kill();
            // Single requires exactly one .err file in the log folder, holding the worker's
            // exception.
            Assert.Contains("System.InvalidOperationException: worker failed", File.ReadAllText(Directory.GetFiles(logDir, "*.err").Single()));
        }

        [Fact]
        public void TheProgramPostsItsStartUpAndEndsWithItsHost()
        {
            var messages = Path.GetTempFileName();
            // The host ends after 5 seconds, and the program must then end too, well within the
            // 60-second wait.
            var host = Process.Start(new ProcessStartInfo("sleep", "5") { UseShellExecute = false });
            var start = new ProcessStartInfo("mono", "PCSAuto.exe " + host.Id.ToString("x") + " 1234 Default en-US /tmp/ /tmp/ pcs.config") { UseShellExecute = false };
            start.EnvironmentVariables["PCSHOST_MESSAGES"] = messages;
            var program = Process.Start(start);
            Assert.True(program.WaitForExit(60000));
            // Field 2 of each message line is the task number, the same field Host.Posted matches
            // on.
            var tasks = File.ReadAllLines(messages).Select(l => l.Split(' ')[2]).ToList();
            Assert.Equal("0", tasks.First());
            Assert.Contains("7", tasks);
        }
    }
}
