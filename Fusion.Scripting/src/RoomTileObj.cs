/*
 * Gives a CffSSTileAreaObj pointer a managed owner linked into a chain of ISubscribable wrappers.
 * If built for a parent, it subscribes to that parent under its pointer and gets an empty
 * dependency table. If built by a derived type, it calls AcceptIncRef and gets no table. Dispose,
 * in either mode, runs Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class RoomTileObj : ISubscribable, IDisposable
    {
        private CffSSTileAreaObj* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        protected RoomTileObj(CffSSTileAreaObj* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal RoomTileObj(ISubscribable subscriber, CffSSTileAreaObj* scriptObj)
        {
            // The parent learns of this wrapper before fDependencies exists. No AcceptIncRef is
            // called here.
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
        /// Returns the stored pointer unchanged; it can be null.
        /// </summary>
        internal CffSSTileAreaObj* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The address cast to int is the key, e.g. 0x800 becomes 2048. Only the first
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
        /// Only the field changes; the parent's entry still uses the earlier pointer.
        /// </summary>
        protected unsafe void SetScriptObj(CffSSTileAreaObj* scriptObj)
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
            // If Cleanup throws, SuppressFinalize is skipped.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
