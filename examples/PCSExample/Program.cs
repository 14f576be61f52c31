/*
 * Drives the PCS library against a scripted page. The page handler answers a getProductsByType
 * script by calling the named method on the object registered as PCSAPI, passing two fixed
 * products. Main gets a PCS, browses content, searches for backsplashes, prints the results and
 * shuts down.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using CefSharp.WinForms;
using Zensania.SOLVETRA.PCS;

namespace PCSExample
{
    /// <summary>Gets the PCS, browses content, and prints the products that a product search brings.</summary>
    internal static class Program
    {
        private static void Main()
        {
            // The page: it answers a product search by calling back the host's object.
            ChromiumWebBrowser.PageHandler = (browser, script) =>
            {
                // Group 1 is the callback's method name and group 2 its URL-encoded data; any
                // other script gets null.
                var call = Regex.Match(script, @"\.getProductsByType\('(\w+)','([^']*)'");
                if (call.Success)
                {
                    // The decoded data is handed back with "result":0 turned into "result":1.
                    string callbackData = HttpUtility.UrlDecode(call.Groups[2].Value).Replace("\"result\":0", "\"result\":1");
                    string products = "[{\"Code\":\"BS-600\",\"Name\":\"Backsplash 600\"},{\"Code\":\"BS-900\",\"Name\":\"Backsplash 900\"}]";
                    object page = browser.JsObjects["PCSAPI"];
                    page.GetType().GetMethod(call.Groups[1].Value).Invoke(page, new object[] { products, callbackData });
                }
                return null;
            };

            var pcs = PCS.GetPCS(POSTypeEnum.Default, new Version(1, 0), "en-US", Path.GetTempPath(), "pcs.config");
            var content = (IContentBrowsable)pcs;
            content.ContentView.CreateControl();
            // The handler is attached before SearchProducts, so a completion raised during that
            // call still reaches it.
            content.SearchProductsCompleted += (sender, e) =>
            {
                foreach (Product product in e.Products)
                    Console.WriteLine(product.Code + " " + product.Name);
            };
            pcs.BrowseContent();
            content.SearchProducts(new SearchRequest(ProductType.Backsplash));
            pcs.ShutDown();
            pcs.Dispose();
        }
    }
}
