/*
 * Holds a CffSSObjPrices pointer for managed callers and links it into a chain of ISubscribable
 * owners. A parent-created instance subscribes itself to that parent and records its own
 * dependents in a dictionary keyed by native address. A derived-type instance calls AcceptIncRef
 * on the pointer and records nothing. Disposal in either mode ends in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class CalculatedPrices : ISubscribable, IDisposable
    {
        private CffSSObjPrices* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        protected CalculatedPrices(CffSSObjPrices* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        /// <summary>
        /// A null scriptObj is still passed to the parent, as key 0 in a parent of this kind.
        /// </summary>
        internal CalculatedPrices(ISubscribable subscriber, CffSSObjPrices* scriptObj)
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
        /// <summary>
        /// Returns the stored pointer unchanged. It is null when construction received null.
        /// </summary>
        internal CffSSObjPrices* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The key is the pointer cast to int, e.g. 0x2000 becomes 8192. Only the first
                // dependency under a key is kept.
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

        /// <summary>
        /// Swaps the pointer with no AcceptIncRef and no new Subscribe call, so the parent's entry
        /// still carries the earlier pointer.
        /// </summary>
        protected unsafe void SetScriptObj(CffSSObjPrices* scriptObj)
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
