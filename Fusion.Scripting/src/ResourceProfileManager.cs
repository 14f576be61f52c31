/*
 * Holds a CffSSResourceProfileManager pointer and offers three ways to obtain one. The public
 * constructor creates the native object in newly requested memory. The protected constructor
 * adopts a pointer with AcceptIncRef. The internal constructor registers with a parent
 * ISubscribable and opens a dependency table keyed by pointer address. Only instances from the
 * internal constructor record dependents, and every instance releases through Cleanup on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class ResourceProfileManager : ISubscribable, IDisposable
    {
        private CffSSResourceProfileManager* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        public ResourceProfileManager()
        {
            // Requests sizeof(CffSSResourceProfileManager) bytes from rt.utBaseAllocPtr.
            CffSSResourceProfileManager* scriptObj = (CffSSResourceProfileManager*)rt.utBaseAllocPtr((ulong)sizeof(CffSSResourceProfileManager));
            try
            {
                // Runs CffSSResourceProfileManagerCreateZombie only when the block is not null,
                // and stores what it returns.
                fScriptObj = scriptObj != null ? CffSSResourceProfileManager.CffSSResourceProfileManagerCreateZombie(scriptObj) : null;
            }
            catch
            {
                // On failure the block is passed to rt.utBaseFreePtr and the exception is rethrown
                // unchanged.
                rt.utBaseFreePtr(scriptObj);
                throw;
            }
        }



        /// <summary>
        /// Unlike the public constructor, this adopts an existing pointer and calls AcceptIncRef
        /// when it is not null.
        /// </summary>
        protected ResourceProfileManager(CffSSResourceProfileManager* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal ResourceProfileManager(ISubscribable subscriber, CffSSResourceProfileManager* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;
            // The parent receives this wrapper keyed by the pointer, with no AcceptIncRef on this
            // path.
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
        internal CffSSResourceProfileManager* GetScriptObj()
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
                // Removal matches only the key, e.g. 0x500 as 1280, and ignores the dependency
                // argument.
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        #endregion

        #region IDisposable Members

        protected unsafe void SetScriptObj(CffSSResourceProfileManager* scriptObj)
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
