using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using CefSharp.WinForms;
using Zensania.SOLVETRA.PCS;

namespace PCS.Tests
{
    /// <summary>
    /// Plays the web page behind the CefSharp stand-in: records each call that the library sends
    /// to the page, answers the synchronous ones, and calls the registered callback object as the
    /// page's script would.
    /// </summary>
    internal sealed class Page : IDisposable
    {
        internal readonly List<Tuple<ChromiumWebBrowser, string, string[]>> Calls = new List<Tuple<ChromiumWebBrowser, string, string[]>>();
        internal Func<string, string[], object> Answer = (fn, args) => null;

        internal Page()
        {
            ChromiumWebBrowser.PageHandler = (browser, script) =>
            {
                var m = Regex.Match(script, @"^\s*\w+\.(\w+)\((.*)\);?\s*$", RegexOptions.Singleline);
                if (!m.Success) { return null; }
                var args = Regex.Matches(m.Groups[2].Value, @"'((?:[^'\\]|\\.)*)'|([^,\s][^,]*)").Cast<Match>()
                    .Select(a => a.Groups[1].Success ? HttpUtility.UrlDecode(Regex.Unescape(a.Groups[1].Value)) : a.Groups[2].Value.Trim()).ToArray();
                lock (Calls) { Calls.Add(Tuple.Create(browser, m.Groups[1].Value, args)); }
                return Answer(m.Groups[1].Value, args);
            };
        }

        internal string[] Last(string fn)
        {
            lock (Calls) { return Calls.LastOrDefault(c => c.Item2 == fn)?.Item3; }
        }

        /// <summary>Calls a callback of the view's registered object by its JS name.</summary>
        internal static object Call(PCSUserControl view, string callback, params object[] args)
        {
            return Call(view.Controls.OfType<ChromiumWebBrowser>().Single(), callback, args);
        }

        /// <summary>Answers the last call of fn through the callback of the page that got it.</summary>
        internal object Reply(string fn, string callback, params object[] args)
        {
            ChromiumWebBrowser browser;
            lock (Calls) { browser = Calls.Last(c => c.Item2 == fn).Item1; }
            return Call(browser, callback, args);
        }

        private static object Call(ChromiumWebBrowser browser, string callback, object[] args)
        {
            var obj = browser.JsObjects[Zensania.SOLVETRA.PCS.PCS.ConfigAppSettings["JSCallbackObj"].Value];
            var method = obj.GetType().GetMethod(callback, BindingFlags.Public | BindingFlags.Instance);
            return method.Invoke(obj, args);
        }

        /// <summary>Runs the message loop until the condition holds or the time runs out.</summary>
        internal static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        public void Dispose()
        {
            ChromiumWebBrowser.PageHandler = null;
        }
    }
}
