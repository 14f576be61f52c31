/*
 * Owns a CffSSClashInfo pointer, either created here or received from native code, and lets other
 * wrappers register against it. The public constructor obtains memory and turns it into a native
 * object with CffSSClashInfoCreateZombie. The protected constructor adopts an existing pointer
 * with AcceptIncRef. The internal one subscribes to a parent and opens a dependency table. Dispose
 * routes to Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class ClashInfo : ISubscribable, IDisposable
    {
        private CffSSClashInfo* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        /// <summary>
        /// This constructor leaves fDependencies null, so Subscribe and Unsubscribe do nothing on
        /// the resulting instance.
        /// </summary>
        public ClashInfo()
        {
            // The block is sized by sizeof(CffSSClashInfo) and requested from rt.utBaseAllocPtr.
            CffSSClashInfo* scriptObj = (CffSSClashInfo*)rt.utBaseAllocPtr((ulong)sizeof(CffSSClashInfo));
            try
            {
                // A null block leaves fScriptObj null and CffSSClashInfoCreateZombie is not
                // called. The stored pointer is whatever that call returns.
                fScriptObj = scriptObj != null ? CffSSClashInfo.CffSSClashInfoCreateZombie(scriptObj) : null;
            }
            catch
            {
                // If creation throws, the block goes back through rt.utBaseFreePtr and the same
                // exception is rethrown, so the block is not kept by the failed object.
                rt.utBaseFreePtr(scriptObj);
                throw;
            }
        }



        protected ClashInfo(CffSSClashInfo* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal ClashInfo(ISubscribable subscriber, CffSSClashInfo* scriptObj)
        {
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
        internal CffSSClashInfo* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // Two subscriptions with the same pointer map to one key, so the second is
                // ignored.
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

        protected unsafe void SetScriptObj(CffSSClashInfo* scriptObj)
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
