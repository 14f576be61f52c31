/*
 * Base wrapper for a native CssObject pointer, which the typed title managers extend by storing
 * their own typed pointer alongside it. It keeps dependents in a map keyed by native address. The
 * protected constructor adds a reference to a non-null pointer and leaves the map null; the
 * internal one registers with a parent subscriber and then creates the map. Dispose() runs
 * Dispose(true), which calls Cleanup, and then suppresses finalization.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
    unsafe public partial class TitleManager : ISubscribable, IDisposable
    {
        private CssObject* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        protected TitleManager(CssObject* scriptObj)
        {
            fScriptObj = scriptObj;
            // Derived classes that pass null here set the pointer later through SetScriptObj.
            if (fScriptObj != null)
                CssObject.AddReference(fScriptObj);
        }
        internal TitleManager(ISubscribable subscriber, CssObject* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;
            // Registration comes before the map is created; a null subscriber throws
            // NullReferenceException.
            fSubscriber.Subscribe(this, scriptObj);
            fDependencies = new Dictionary<int, IDisposable>();
        }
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

        ~TitleManager()
        {
            DisposeUnmanagedResources();
        }
        internal CssObject* GetScriptObj()
        {
            return fScriptObj;
        }


        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            var dictionary = fDependencies;
            if (dictionary != null)
            {
                // The cast keeps only the low 32 bits of the address: for example, 0x1_0000_2000
                // and 0x2000 both give key 8192.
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
                if (dictionary.ContainsKey(key) == true)
                    fDependencies.Remove(key);
            }
        }
        protected unsafe void SetScriptObj(CssObject* scriptObj)
        {
            // Only stores the pointer; the typed overloads in derived classes add the reference.
            fScriptObj = scriptObj;
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose-only, i.e. non-finalizable logic
                DisposeManagedResources();
            }
            else
            {
                // shared cleanup logic
                DisposeUnmanagedResources();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
