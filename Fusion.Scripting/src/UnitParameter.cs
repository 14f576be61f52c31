/*
 * Creates a native CcgUnitParameter object and wraps it as a SeriesDependent, tracking dependents
 * in a map keyed by native pointer. The constructor starts the base with a null pointer, allocates
 * native memory, constructs the object there when the allocation succeeded, and passes the result
 * to its own field and to the base through SetScriptObj. A failure in these steps disposes the
 * base layer before rethrowing. Dispose(bool) runs this layer's Cleanup and then, in a finally
 * block, the base Dispose with the same flag.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
    public unsafe partial class UnitParameter : SeriesDependent, ISubscribable, IDisposable
    {
        private CcgUnitParameter* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        public UnitParameter() : base((CcgSeriesDependentForRefactoring*)0)
        {
            try
            {
                CcgUnitParameter* scriptObj = (CcgUnitParameter*)Module1.utBaseAllocPtr(112);
                // A null block from the allocator skips the construct call and leaves the wrapper
                // with a null pointer.
                if (scriptObj != (CcgUnitParameter*)null)
                    scriptObj = Module1.ConstructUnitParameter(scriptObj);
                else
                    scriptObj = (CcgUnitParameter*)0;
                this.fScriptObj = scriptObj;
                // The call takes the CcgSeriesDependentForRefactoring overload, so the base layer
                // refers to the same native object.
                this.SetScriptObj((CcgSeriesDependentForRefactoring*)scriptObj);
            }
            catch
            {
                // Releases what the base layer holds before the exception propagates.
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
            Cleanup();
            GC.SuppressFinalize(this);
        }

        ~UnitParameter()
        {
            DisposeUnmanagedResources();
        }
        unsafe internal CcgUnitParameter* GetScriptObj()
        {
            return this.fScriptObj;
        }

        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            Dictionary<int, IDisposable> dictionary = this.fDependencies;
            if (dictionary != null)
            {
                int key = (int)((nint)scriptObj);
                // A repeated address is ignored, keeping the first dependency and sparing
                // Dictionary.Add a duplicate key.
                if (!dictionary.ContainsKey(key))
                    this.fDependencies.Add(key, dependency);
            }
        }
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            Dictionary<int, IDisposable> dictionary = this.fDependencies;
            if (dictionary != null)
            {
                int key = (int)((nint)scriptObj);
                if (dictionary.ContainsKey(key))
                    this.fDependencies.Remove(key);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeManagedResources();
                }
                finally
                {
                    // Runs even if Cleanup throws, so the base layer is always disposed on this
                    // path.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.DisposeUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
