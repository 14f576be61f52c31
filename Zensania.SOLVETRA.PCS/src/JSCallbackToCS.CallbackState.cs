/*
 * Holds four public fields for one callback: strings callbackData, jsonData and undoTransactionId,
 * plus the JSCallbackToCS instance they belong to.
 */
using CefSharp;
using CefSharp.WinForms;
using Microsoft.ApplicationInsights;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        private sealed partial class CallbackState
        {
            public string callbackData;
            public JSCallbackToCS owner;
            public string jsonData;
            public string undoTransactionId;

            /// <summary>
            /// Sets nothing, so all four fields start as null until assigned.
            /// </summary>
            public CallbackState()
            {
            }
        }
    }
}
