using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using PCS.Helpers;
using PCS.Models;
using PCS.ProcessingModels;
using PCS.DataService;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        
    }
}
