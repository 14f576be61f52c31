/*
 * Wraps a CffSSOrderItem pointer so that managed code can hold it and link it to a parent. When
 * made for a parent, the wrapper subscribes itself under the pointer and keeps its own dictionary
 * of dependents keyed by address. When made by a derived type, it calls AcceptIncRef and keeps
 * none. Both Dispose modes end in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class RoomOrderItemObj : ISubscribable, IDisposable
    {
        private CffSSOrderItem* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        /// <summary>
        /// fSubscriber and fDependencies stay null, so dependency tracking on this instance does
        /// nothing.
        /// </summary>
        protected RoomOrderItemObj(CffSSOrderItem* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal RoomOrderItemObj(ISubscribable subscriber, CffSSOrderItem* scriptObj)
        {
            // The pointer is stored first and then passed to the parent's Subscribe; the table is
            // created last.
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
        /// Returns the stored pointer unchanged.
        /// </summary>
        internal CffSSOrderItem* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // Keys are addresses cast to int, e.g. 0x600 as 1536. The first dependency under a
                // key is kept.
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

        protected unsafe void SetScriptObj(CffSSOrderItem* scriptObj)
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
