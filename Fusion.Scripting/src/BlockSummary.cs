/*
 * Gives a CffSSBlockSummary pointer a managed owner that can register under a parent
 * ISubscribable, track its own dependents by native address and be disposed. Instances made for a
 * parent subscribe to it and get a dependency table. Instances from the protected constructor take
 * a reference through AcceptIncRef and get neither parent nor table. Dispose, whether or not it is
 * disposing, runs Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class BlockSummary : ISubscribable, IDisposable
    {
        private CffSSBlockSummary* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        protected BlockSummary(CffSSBlockSummary* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal BlockSummary(ISubscribable subscriber, CffSSBlockSummary* scriptObj)
        {
            // The parent is told about this wrapper first, keyed by scriptObj cast to CssObject*,
            // and only then is the empty table created.
            fScriptObj = scriptObj;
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
        internal CffSSBlockSummary* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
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
                // Removal looks only at the pointer key. The dependency argument is not compared,
                // and a pointer that was never subscribed is ignored.
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        #endregion

        #region IDisposable Members

        protected unsafe void SetScriptObj(CffSSBlockSummary* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // true goes through OnDispose; false goes through OnFinalize, which also calls
            // GC.SuppressFinalize. Either way Cleanup runs once per call.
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
            // If Cleanup throws, the exception leaves before SuppressFinalize is reached.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
