/*
 * Keeps a CffSSResourceProfile pointer behind a managed object that can join a parent's dependency
 * table and hold its own. A parent-created instance subscribes to the parent under its pointer and
 * gets an empty table. One from the protected constructor instead calls AcceptIncRef when the
 * pointer is not null. Dispose, in either mode, ends in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class ResourceProfile : ISubscribable, IDisposable
    {
        private CffSSResourceProfile* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        protected ResourceProfile(CffSSResourceProfile* scriptObj)
        {
            fScriptObj = scriptObj;
            if (fScriptObj != null) CssObject.AcceptIncRef((CssObject*)fScriptObj);
        }



        internal ResourceProfile(ISubscribable subscriber, CffSSResourceProfile* scriptObj)
        {
            // The pointer is stored before the parent is called, and the table is created after.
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
        /// Returns the stored pointer unchanged. It can be null.
        /// </summary>
        internal CffSSResourceProfile* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The address cast to int is the key, e.g. 0x40 becomes 64. A repeated address is
                // skipped.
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
        /// Replaces the pointer without AcceptIncRef or any change to the parent's entry.
        /// </summary>
        protected unsafe void SetScriptObj(CffSSResourceProfile* scriptObj)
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

        /// <summary>
        /// GC.SuppressFinalize follows Dispose(true) and is only reached if Cleanup returns
        /// normally.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
