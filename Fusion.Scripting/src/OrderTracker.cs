/*
 * Wraps a CffSSOrderTracker pointer together with the order status values used with it. An
 * instance built for a parent registers with that parent and keeps a table of its own dependents
 * keyed by pointer address. An instance built by a derived type calls AcceptIncRef and has no
 * table. Dispose in either mode runs Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class OrderTracker : ISubscribable, IDisposable
    {
        /// <summary>
        /// Members take the implicit values New = 0, Committed = 1, Acknowledged = 2 and Complete =
        /// 3.
        /// </summary>
        public enum EOrderStatus
        {
            New,
            Committed,
            Acknowledged,
            Complete
        }
        private CffSSOrderTracker* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        /// <summary>
        /// fDependencies stays null, so this instance ignores Subscribe and Unsubscribe.
        /// </summary>
        protected OrderTracker(CffSSOrderTracker* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal OrderTracker(ISubscribable subscriber, CffSSOrderTracker* scriptObj)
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
        internal CffSSOrderTracker* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The key is the address as an int, e.g. 0x3000 gives 12288. An existing key keeps
                // its first dependency.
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
                // The lookup is by key only, so any dependency object passed with a subscribed
                // pointer removes the entry.
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        #endregion

        #region IDisposable Members

        protected unsafe void SetScriptObj(CffSSOrderTracker* scriptObj)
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
