/*
 * Creates a native CcgBlockPreRequisites object and wraps it as a SeriesDependent, tracking
 * dependents by native pointer. The constructor starts the base with a null pointer, allocates
 * native memory, constructs the object in that memory when the allocation succeeded, and passes
 * the result to its own field and, through SetScriptObj, to the base layer. If any of these steps
 * throws, the base layer is disposed before the exception is rethrown. Dispose(bool) runs this
 * layer's Cleanup and then, in a finally block, the base Dispose with the same flag.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
    public unsafe partial class BlockPreRequisite : 
      SeriesDependent, ISubscribable, IDisposable
    {
        private CcgBlockPreRequisites* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        public BlockPreRequisite() : base((CcgSeriesDependentForRefactoring*)0)
        {
            try
            {
                CcgBlockPreRequisites* memory = (CcgBlockPreRequisites*)(Module1.utBaseAllocPtr(72uL));
                CcgBlockPreRequisites* scriptObj;
                // A null block from the allocator is never passed to the construct call; the
                // wrapper then holds a null pointer.
                if (memory == null)
                {
                    scriptObj = null;
                }
                else
                {
                    scriptObj = Module1.ConstructBlockPreRequisites(memory);
                }
                fScriptObj = scriptObj;
                // The same pointer goes to the base under its CcgSeriesDependentForRefactoring
                // type, so both layers refer to one native object.
                SetScriptObj((CcgSeriesDependentForRefactoring*)scriptObj);
            }
            catch
            {
                // Releases what the base layer holds before the exception leaves the constructor.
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

        ~BlockPreRequisite()
        {
            DisposeUnmanagedResources();
        }
        internal CcgBlockPreRequisites* GetScriptObj()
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

        /// <summary>
        /// The values are explicit, so ByValue converts to 0 and ByWidth converts to 1.
        /// </summary>
        public enum EBlockPreRequisiteType : int
        {
            ByValue = 0,
            ByWidth = 1
        }
    }
}
