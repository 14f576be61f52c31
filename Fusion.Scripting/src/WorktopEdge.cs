/*
 * Keeps a CffSSWorktopEdge pointer for managed code and links it to a parent wrapper. A
 * parent-created instance subscribes to the parent under its pointer and holds its own dependents
 * in a table keyed by address. A derived-type instance calls AcceptIncRef and holds none. Both
 * Dispose modes end in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class WorktopEdge : ISubscribable, IDisposable
    {
        private CffSSWorktopEdge* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        /// <summary>
        /// fDependencies is left null, so Subscribe and Unsubscribe on this instance do nothing.
        /// </summary>
        protected WorktopEdge(CffSSWorktopEdge* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal WorktopEdge(ISubscribable subscriber, CffSSWorktopEdge* scriptObj)
        {
            fScriptObj = scriptObj;
            // Assigning fSubscriber before the call lets the parent be recorded even if Subscribe
            // throws.
            fSubscriber = subscriber;
            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new Dictionary<int, IDisposable>();
        }

        private void OnDispose()
        {
            Cleanup();
        }

        private void OnFinalize()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }
        internal CffSSWorktopEdge* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The key is the address as an int, e.g. 0x900 gives 2304. Repeats are skipped.
                int key = (int)scriptObj;
                if (!fDependencies.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The dependency argument is not compared; the key alone finds the entry.
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        #endregion

        #region IDisposable Members

        protected unsafe void SetScriptObj(CffSSWorktopEdge* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // true runs OnDispose; false runs OnFinalize, which also suppresses finalization.
            if (disposing)
            {
                    this.OnDispose();
            }
            else
            {
                    this.OnFinalize();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
