/*
 * Creates a native points-factor object and wraps it on top of Factor, either new or built from an
 * existing PointsFactor. Both constructors call the Factor constructor with a null pointer,
 * allocate a native block, construct into it when the allocation succeeded, and then store the
 * result in both layers and add a reference. The copying constructor also records the source as
 * its subscriber and registers itself in the source's dependency map. On any exception the Factor
 * layer is disposed and the exception rethrown; Dispose(bool) likewise runs this layer's Cleanup
 * before Factor's Dispose.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
    public unsafe partial class PointsFactor : Factor, ISubscribable, IDisposable
    {
        private CcgFMFPointsFactor* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// The base receives null, so its constructor adds no reference; the real pointer is set in
        /// the body.
        /// </summary>
        public PointsFactor(PointsFactor TPointsFactor) : base((CcgFMFFactor*)0)
        {
            try
            {
                CcgFMFPointsFactor* scriptObj = (CcgFMFPointsFactor*)Module1.utBaseAllocPtr(152);
                // When the source is null, the native construct call receives null in place of its
                // object.
                if (scriptObj != (CcgFMFPointsFactor*)null)
                    scriptObj = Module1.ConstructPointsFactor(scriptObj, TPointsFactor != null ? TPointsFactor.fScriptObj : null);
                else
                    scriptObj = (CcgFMFPointsFactor*)0;
                this.fScriptObj = scriptObj;
                // Factor's SetScriptObj only stores the pointer, so the reference is added here,
                // once for the object both layers share.
                base.SetScriptObj((CcgFMFFactor*)scriptObj);
                CssObject.AddReference((CssObject*)scriptObj);
                this.fScriptObj = (CcgFMFPointsFactor*)scriptObj;
                this.fSubscriber = (ISubscribable)TPointsFactor;
                // Registers the new object in the source's map under its native pointer; the
                // source adds it only when its own map is not null.
                if (TPointsFactor != null)
                    ((ISubscribable)TPointsFactor).Subscribe((IDisposable)this, (CssObject*)scriptObj);
            }
            catch
            {
                // Disposing the Factor layer releases what it holds before the failure propagates.
                base.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Same steps as the copying constructor without a source, so fSubscriber stays null.
        /// </summary>
        public PointsFactor() : base((CcgFMFFactor*)0)
        {
            try
            {
                CcgFMFPointsFactor* scriptObj = (CcgFMFPointsFactor*)Module1.utBaseAllocPtr(152);
                if (scriptObj != (CcgFMFPointsFactor*)null)
                    scriptObj = Module1.ConstructPointsFactor(scriptObj);
                else
                    scriptObj = (CcgFMFPointsFactor*)0;
                this.fScriptObj = scriptObj;
                base.SetScriptObj((CcgFMFFactor*)scriptObj);
                CssObject.AddReference((CssObject*)scriptObj);
                this.fScriptObj = (CcgFMFPointsFactor*)scriptObj;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        private void DisposeManagedResources()
        {
            Cleanup();
        }
        private void DisposeUnmanagedResources()
        {
            // release unmanaged and old-style managed resources
            Cleanup();
            GC.SuppressFinalize(this);
        }

        ~PointsFactor()
        {
            DisposeUnmanagedResources();
        }
        internal CcgFMFPointsFactor* GetScriptObj()
        {
            return fScriptObj;
        }


        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            var dictionary = fDependencies;
            if (dictionary != null)
            {
                int key = (int)((nint)scriptObj);
                if (dictionary.ContainsKey(key) == false)
                    fDependencies.Add(key, dependency);
            }
        }
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            var dictionary = fDependencies;
            if (dictionary != null)
            {
                int key = (int)((nint)scriptObj);
                if (dictionary.ContainsKey(key) == true)
                    fDependencies.Remove(key);
            }
        }
        protected unsafe void SetScriptObj(CcgFMFPointsFactor* scriptObj)
        {
            // Stores the pointer in Factor first, then adds a reference and keeps the typed
            // pointer, the same order the constructors use.
            base.SetScriptObj((CcgFMFFactor*)scriptObj);
            CssObject.AddReference((CssObject*)scriptObj);
            this.fScriptObj = scriptObj;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // dispose-only, i.e. non-finalizable logic
                    DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // shared cleanup logic
                    DisposeUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
