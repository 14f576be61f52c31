/*
 * Wraps a native CcgExchangeMarkTitleManagerMain pointer on top of TitleManager and keeps
 * dependents in a map keyed by native pointer. The typed SetScriptObj first gives the pointer to
 * TitleManager, then adds a reference and keeps it in its own field, so both layers agree.
 * Dispose(bool) runs this class's Cleanup and then the base Dispose in a finally block, so the
 * TitleManager layer is released even when Cleanup fails.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
    unsafe public partial class ExchangeMarkTitleManager : TitleManager, ISubscribable, IDisposable
    {
        private CcgExchangeMarkTitleManagerMain* fScriptObj;
        /// <summary>
        /// Map from native pointer (as int) to dependent object; while it is null, Subscribe and
        /// Unsubscribe return without effect.
        /// </summary>
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        private void DisposeManagedResources()
        {
            Cleanup();
        }
        private void DisposeUnmanagedResources()
        {
            // release unmanaged and old-style managed resources
            Cleanup();
            GC.SuppressFinalize(this);
        }

        ~ExchangeMarkTitleManager()
        {
            DisposeUnmanagedResources();
        }
        internal CcgExchangeMarkTitleManagerMain* GetScriptObj()
        {
            return fScriptObj;
        }


        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            var dictionary = fDependencies;
            if (dictionary != null)
            {
                int key = (int)((nint)scriptObj);
                if (dictionary.ContainsKey(key) == false)
                    fDependencies.Add(key, dependency);
            }
        }
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            var dictionary = fDependencies;
            if (dictionary != null)
            {
                int key = (int)((nint)scriptObj);
                // Removal goes by key alone, and the dependency argument is not compared, so any
                // caller passing the same pointer removes the entry.
                if (dictionary.ContainsKey(key) == true)
                    fDependencies.Remove(key);
            }
        }
        protected unsafe void SetScriptObj(CcgExchangeMarkTitleManagerMain* scriptObj)
        {
            // The base pointer is set before the reference is added and the typed field is
            // assigned.
            base.SetScriptObj((CssObject*)scriptObj);
            CssObject.AddReference((CssObject*)scriptObj);
            fScriptObj = (CcgExchangeMarkTitleManagerMain*)scriptObj;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // dispose-only, i.e. non-finalizable logic
                    DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // shared cleanup logic
                    DisposeUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
