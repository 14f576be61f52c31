/*
 * Provides a managed handle to a CffScriptedObjDims created at construction. The constructor
 * requests memory sized to the native struct, runs CffScriptedObjDimsCreateZombie on it and frees
 * the memory if that throws. No constructor here sets fDependencies, so the Subscribe and
 * Unsubscribe members return without effect. Dispose reaches Cleanup through OnDispose or
 * OnFinalize.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    unsafe public partial class ObjectDimensions : ISubscribable, IDisposable
    {
        private CffScriptedObjDims* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;

        public ObjectDimensions()
        {
            // The size passed is sizeof(CffScriptedObjDims), widened to ulong for
            // rt.utBaseAllocPtr.
            CffScriptedObjDims* scriptObj = (CffScriptedObjDims*)rt.utBaseAllocPtr((ulong)sizeof(CffScriptedObjDims));
            try
            {
                fScriptObj = scriptObj != null ? CffScriptedObjDims.CffScriptedObjDimsCreateZombie(scriptObj) : null;
            }
            catch
            {
                // Hands the block to rt.utBaseFreePtr before rethrowing, so an exception from the
                // create call does not leave it assigned.
                rt.utBaseFreePtr(scriptObj);
                throw;
            }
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
        internal CffScriptedObjDims* GetScriptObj()
        {
            return fScriptObj;
        }

        #region ISubscribable Members

        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            // fDependencies is null after the constructor, so this check fails and nothing is
            // recorded.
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
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        #endregion

        #region IDisposable Members

        protected unsafe void SetScriptObj(CffScriptedObjDims* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // false adds a GC.SuppressFinalize call after Cleanup; true leaves that to the public
            // Dispose.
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
