/*
 * Wraps a native CffBlockInfoManager pointer so managed code can hold it, tie it to a parent
 * wrapper and end it through Dispose. A wrapper created for a parent registers itself with that
 * parent under the pointer and keeps its own table of dependents keyed the same way. One created
 * by the protected constructor calls AcceptIncRef on the pointer instead and has no table. Both
 * Dispose paths finish in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class BlockInfoManager : ISubscribable, IDisposable
    {
        private CffBlockInfoManager* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        /// <summary>
        /// For derived types. fDependencies and fSubscriber stay null here, so Subscribe and
        /// Unsubscribe on such an instance return without effect. A null pointer skips
        /// AcceptIncRef.
        /// </summary>
        protected BlockInfoManager(CffBlockInfoManager* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal BlockInfoManager(ISubscribable subscriber, CffBlockInfoManager* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;
            // No AcceptIncRef is called on this path. The parent's Subscribe runs before this
            // instance's own table is created.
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
        internal CffBlockInfoManager* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The pointer value becomes the key: a native object at 0x1A0 is stored under 416.
                // A second Subscribe with the same pointer keeps the first dependency.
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
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        #endregion

        #region IDisposable Members

        protected unsafe void SetScriptObj(CffBlockInfoManager* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
