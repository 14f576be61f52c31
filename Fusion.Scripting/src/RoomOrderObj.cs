/*
 * Wraps a CffSSOrder pointer and defines the delivery address kinds used with it. A parent-created
 * wrapper registers with the parent under its pointer and keeps its own dependents in a dictionary
 * keyed by address. A wrapper from the protected constructor calls AcceptIncRef instead and keeps
 * no dictionary. Disposal in either mode reaches Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class RoomOrderObj : ISubscribable, IDisposable
    {
        /// <summary>
        /// Members take the implicit values Customer = 0, Dealer = 1 and Other = 2.
        /// </summary>
        public enum EDeliveryAddressType
        {
            Customer,
            Dealer,
            Other
        }
        private CffSSOrder* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        /// <summary>
        /// A null pointer skips AcceptIncRef, and fDependencies stays null either way.
        /// </summary>
        protected RoomOrderObj(CffSSOrder* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal RoomOrderObj(ISubscribable subscriber, CffSSOrder* scriptObj)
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
        internal CffSSOrder* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The key is the address as an int, e.g. 0x700 gives 1792. A repeated key is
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
                // Only the key decides removal. An unknown key leaves the table unchanged.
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
        /// No AcceptIncRef and no Subscribe accompany the new pointer.
        /// </summary>
        protected unsafe void SetScriptObj(CffSSOrder* scriptObj)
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
