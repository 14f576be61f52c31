/*
 * Wraps native script objects in managed classes that all follow one pattern. Each class keeps a
 * raw pointer in fScriptObj and hands it out through GetScriptObj. A wrapper built from a bare
 * pointer retains that object through RetainScriptObject. A wrapper built with a subscriber
 * instead registers itself in that subscriber's fDependencies, keyed by the pointer's address, and
 * then gets its own empty dictionary, so wrappers link from parent to child. Subscribe and
 * Unsubscribe edit that dictionary and do nothing when it was never created, and both branches of
 * Dispose(bool) end in Cleanup.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    public partial class PointsList : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native object this wrapper stands for. It can be null, because the protected constructor
        /// accepts null and then skips the retain.
        /// </summary>
        private unsafe ZennotiaSSPointsList* fScriptObj;

        /// <summary>
        /// Child wrappers registered through Subscribe, keyed by their native pointer's address
        /// narrowed to an int. Only the subscriber constructor creates it, and while it is null
        /// Subscribe and Unsubscribe return without doing anything.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent this wrapper registered with. The subscriber constructor sets it, and the
        /// pointer-only constructor leaves it null.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Takes a bare pointer. A non-null pointer is retained through RetainScriptObject, while
        /// null is stored as is, so GetScriptObj can later return null. No dependency dictionary is
        /// made here.
        /// </summary>
        protected unsafe PointsList(ZennotiaSSPointsList* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Builds a child of subscriber by calling subscriber.Subscribe with this wrapper and its
        /// pointer, which adds an entry to the parent's dictionary. subscriber must not be null, or
        /// the call throws NullReferenceException. Unlike the pointer-only constructor, this one
        /// does not call RetainScriptObject.
        /// </summary>
        internal unsafe PointsList(ISubscribable subscriber, ZennotiaSSPointsList* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            // fScriptObj and fSubscriber are already set, but fDependencies is still null, so any
            // Subscribe call that reaches this object during registration is a no-op.
            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        /// <summary>
        /// Explicit-dispose path; all release work is left to Cleanup.
        /// </summary>
        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Path taken by Dispose(false). After Cleanup it calls GC.SuppressFinalize, so the runtime
        /// will not run a finalizer for this object afterwards.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the raw pointer without retaining it. Callers get null when the wrapper was
        /// built from a null pointer.
        /// </summary>
        internal unsafe ZennotiaSSPointsList* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Values are explicit, so the declaration order does not change them. NotSet is 0, which
        /// is also the value of a new or default EEdgeType field.
        /// </summary>
        public enum EEdgeType
        {
            Back = 3,
            Front = 1,
            NotSet = 0,
            Side = 2,
        }

        /// <summary>
        /// Stores dependency under the address of scriptObj, cast through long to int so that only
        /// the low 32 bits are kept. A key already present is left alone, so the first dependency
        /// for a pointer wins. Example: subscribing A and then B with the same pointer keeps only
        /// A, and the second call does not throw.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            // A wrapper whose dictionary was never created ignores the call.
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                // Checking ContainsKey first avoids the ArgumentException that Dictionary.Add
                // throws on a duplicate key.
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes the entry whose key is derived from scriptObj exactly as in Subscribe. An absent
        /// key or a null dictionary leaves everything unchanged, so a second call has no effect.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Swaps only the stored pointer. It neither retains the new object nor moves a parent
        /// registration that is keyed by the old pointer.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaSSPointsList* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// true goes to DisposeCore and false goes to FinalizeCore, and both reach Cleanup. Only
        /// the false branch calls GC.SuppressFinalize on its own. The MarshalAs(U1) attribute marks
        /// the flag as a one-byte value for marshaling.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                // Returning here keeps the explicit path from also running FinalizeCore, which
                // would call Cleanup a second time.
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Public entry point. SuppressFinalize follows Dispose(true) because DisposeCore does not
        /// call it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class UnitList : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native list object; it can be null through the protected constructor.
        /// </summary>
        private unsafe ZennotiaSSListOfUnits* fScriptObj;

        /// <summary>
        /// Same keyed child registry as in PointsList; it stays null unless the subscriber
        /// constructor ran.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration, null for pointer-only instances.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Retains a non-null pointer through RetainScriptObject and stores null as is. No
        /// dependency dictionary is created.
        /// </summary>
        protected unsafe UnitList(ZennotiaSSListOfUnits* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Registers this wrapper with subscriber under its pointer's address before creating its
        /// own dictionary. A null subscriber throws NullReferenceException, and no retain is done.
        /// </summary>
        internal unsafe UnitList(ISubscribable subscriber, ZennotiaSSListOfUnits* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            // Created last, so this wrapper accepts children only after registration with its
            // parent has returned.
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Reached from Dispose(false); it runs Cleanup and then suppresses finalization.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the stored pointer without a retain; the result may be null.
        /// </summary>
        internal unsafe ZennotiaSSListOfUnits* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Adds dependency under the int form of the pointer's address and skips the add when that
        /// key exists, so duplicates never throw.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                // Casting through long and then int keeps the low 32 bits of the address.
                // Unsubscribe must use the same conversion, or its lookups will miss.
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Drops the entry for the pointer's key if it is present. Absent keys and a null
        /// dictionary are ignored.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Replaces the pointer without retaining it or updating the parent's dictionary entry.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaSSListOfUnits* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Explicit disposal (true) runs DisposeCore and returns, while false runs FinalizeCore.
        /// Either way Cleanup runs once per call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Calls Dispose(true) and then stops finalization, because the explicit path does not do
        /// so.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class PriceTableList : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native price table list behind this wrapper; it may be null.
        /// </summary>
        private unsafe ZennotiaSSPriceTableList* fScriptObj;

        /// <summary>
        /// Children keyed by narrowed pointer address; null means registration calls are ignored.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent set only by the subscriber constructor.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Pointer-only construction: a non-null pointer is retained, and neither a subscriber nor
        /// a dictionary is set.
        /// </summary>
        protected unsafe PriceTableList(ZennotiaSSPriceTableList* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Child construction: the wrapper registers with subscriber, which must be non-null, and
        /// then gets its own empty dictionary. No retain is done.
        /// </summary>
        internal unsafe PriceTableList(ISubscribable subscriber, ZennotiaSSPriceTableList* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            // The parent's Subscribe keeps only the first wrapper for a given pointer key, so a
            // second wrapper over the same pointer is not recorded.
            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Finalization path: Cleanup, then GC.SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Hands out the raw pointer without retaining it.
        /// </summary>
        internal unsafe ZennotiaSSPriceTableList* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Adds dependency only when its pointer key is new and the dictionary exists; otherwise
        /// the call does nothing.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                // The key is the address narrowed to its low 32 bits, and Unsubscribe uses the
                // same conversion.
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes the entry by pointer key. An absent key or a null dictionary is a no-op.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Pointer swap only, with no retain and no re-registration with the parent.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaSSPriceTableList* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Routes true to DisposeCore and false to FinalizeCore; both call Cleanup.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Explicit disposal followed by GC.SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class LinkedColour : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native colour object returned by GetScriptObj.
        /// </summary>
        private unsafe ZennotiaColourType* fScriptObj;

        /// <summary>
        /// Child registry keyed by narrowed pointer address; Subscribe and Unsubscribe skip their
        /// work while it is null.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent this wrapper registered with, if any.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Explicit-dispose path, which goes straight to Cleanup.
        /// </summary>
        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Runs Cleanup, then tells the runtime not to finalize this object.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raw pointer, returned without a retain.
        /// </summary>
        internal unsafe ZennotiaColourType* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// None is 0, the value of an unassigned EAlternateType. Linked and Material carry the
        /// explicit values 1 and 2.
        /// </summary>
        public enum EAlternateType
        {
            Linked = 1,
            Material = 2,
            None = 0,
        }

        /// <summary>
        /// Keeps the first dependency per pointer key; later ones with the same key are dropped
        /// silently. A null dictionary makes the call a no-op.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                // The address is cast through long to int, so only its low 32 bits form the key.
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Deletes the entry for the pointer key when present. It does nothing otherwise.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Changes the stored pointer only; retain counts and parent entries stay as they were.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaColourType* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// true gives DisposeCore and an early return, and false gives FinalizeCore. Cleanup runs
        /// on either branch.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Disposes explicitly, then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class UnitDLTType : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native DLT type info pointer; it may be null.
        /// </summary>
        private unsafe ZennotiaUnitDLTTypeInfo* fScriptObj;

        /// <summary>
        /// Keyed child registry, created only by the subscriber constructor.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration, null unless the subscriber constructor ran.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Retains a non-null pointer and stores null unchanged; no dictionary is made.
        /// </summary>
        protected unsafe UnitDLTType(ZennotiaUnitDLTTypeInfo* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Registers with subscriber, which must not be null, and then creates its own dictionary.
        /// There is no retain on this path.
        /// </summary>
        internal unsafe UnitDLTType(ISubscribable subscriber, ZennotiaUnitDLTTypeInfo* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            // Registration happens while fDependencies is still null, so any child subscription
            // routed here during the call is ignored.
            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Cleanup, followed by GC.SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the pointer as stored, possibly null.
        /// </summary>
        internal unsafe ZennotiaUnitDLTTypeInfo* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Adds dependency when the pointer key is new; duplicates and a null dictionary are
        /// ignored.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer key and tolerates absent keys and a null dictionary.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Reassigns the pointer without a retain or a registry update.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaUnitDLTTypeInfo* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Both branches end in Cleanup; only the false branch suppresses finalization itself.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Explicit disposal, then GC.SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class UnitDLTEntry : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native DLT entry pointer. It is null if the public constructor's allocation returned
        /// null.
        /// </summary>
        private unsafe ZennotiaSSUnitDLTEntryInfo* fScriptObj;

        /// <summary>
        /// Keyed child registry, made only by the subscriber constructor.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration, left null by the other two constructors.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Creates a fresh native entry: utBaseAllocPtr reserves 104 bytes,
        /// ConstructUnitDLTEntryInfo receives that block, and the pointer it returns becomes
        /// fScriptObj. When the allocation returns null, the wrapper ends up with a null pointer
        /// instead of throwing. No retain, subscriber or dependency dictionary is set up.
        /// </summary>
        public unsafe UnitDLTEntry()
        {
            void* memory;
            ZennotiaSSUnitDLTEntryInfo* scriptObj;
            bool constructed;
            memory = NativeMethods.utBaseAllocPtr(104ul);
            // constructed is still false only if construction threw. The finally block then frees the
            // raw block so it is not leaked.
            constructed = false;
            // try/finally rather than try/catch: any exception still reaches the caller, and the
            // finally block only frees memory.
            try
            {
                if (memory != null)
                {
                    // constructed is set only after this call returns, so an exception thrown
                    // inside the call leaves the flag false.
                    scriptObj = NativeMethods.ConstructUnitDLTEntryInfo((ZennotiaSSUnitDLTEntryInfo*)memory);
                    constructed = true;
                }
                else
                {
                    // The allocation gave null, so there is nothing to free; constructed is set so
                    // the finally block skips freeing.
                    scriptObj = default(ZennotiaSSUnitDLTEntryInfo*);
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    NativeMethods.FreeScriptMemory(memory);
                }
            }

            // Assigned after the try block, so a throwing construction never leaves the field
            // pointing at freed memory.
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Pointer-only construction: a non-null pointer is retained and null is stored as is.
        /// </summary>
        protected unsafe UnitDLTEntry(ZennotiaSSUnitDLTEntryInfo* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Registers with subscriber, which must be non-null, under this pointer's key, then
        /// creates the dictionary. No retain is done.
        /// </summary>
        internal unsafe UnitDLTEntry(ISubscribable subscriber, ZennotiaSSUnitDLTEntryInfo* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Finalization path: Cleanup, then SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raw pointer with no retain; it may be null.
        /// </summary>
        internal unsafe ZennotiaSSUnitDLTEntryInfo* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Stores the first dependency per narrowed pointer key and ignores repeats and a missing
        /// dictionary.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer key when present; otherwise it does nothing.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Swaps the pointer only, leaving retain counts and parent entries untouched.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaSSUnitDLTEntryInfo* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// true leads to DisposeCore and false to FinalizeCore; both call Cleanup.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Disposes explicitly, then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class Shader : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native shader pointer; it may be null.
        /// </summary>
        private unsafe ZennotiaShader* fScriptObj;

        /// <summary>
        /// Child registry keyed by narrowed pointer address; null disables Subscribe and
        /// Unsubscribe.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent set by the subscriber constructor only.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Retains a non-null pointer and creates no dictionary.
        /// </summary>
        protected unsafe Shader(ZennotiaShader* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Child construction: registers with subscriber first, then makes its own dictionary. A
        /// null subscriber throws NullReferenceException.
        /// </summary>
        internal unsafe Shader(ISubscribable subscriber, ZennotiaShader* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            // Created after the parent call, so this wrapper cannot take children while that call
            // runs.
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Cleanup, then GC.SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the raw pointer unretained.
        /// </summary>
        internal unsafe ZennotiaShader* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Adds dependency if the pointer key is new and the dictionary exists.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes the pointer key if present; it is a no-op otherwise.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Pointer swap without a retain or re-registration.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaShader* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Explicit disposal returns after DisposeCore, and the false branch runs FinalizeCore.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Dispose(true), then SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class AutoFeaturesManager : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native manager pointer; it may be null.
        /// </summary>
        private unsafe ZennotiaSSAutoFeaturesManager* fScriptObj;

        /// <summary>
        /// Keyed child registry, created only by the subscriber constructor.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration, or null.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Retains a non-null pointer; no subscriber or dictionary is set.
        /// </summary>
        protected unsafe AutoFeaturesManager(ZennotiaSSAutoFeaturesManager* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Registers with subscriber, which must not be null, before creating the dictionary. No
        /// retain is done.
        /// </summary>
        internal unsafe AutoFeaturesManager(ISubscribable subscriber, ZennotiaSSAutoFeaturesManager* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Finalization path: Cleanup, then SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raw pointer, unretained.
        /// </summary>
        internal unsafe ZennotiaSSAutoFeaturesManager* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Plinth is 0, so a default or unassigned EAutoFeatureType reads as Plinth, not as an
        /// empty choice. The values run from 0 to 8 with no gaps.
        /// </summary>
        public enum EAutoFeatureType
        {
            AddOnTable = 6,
            CeilingFiller = 8,
            Cornice = 1,
            FlyOverShelf = 5,
            MidiWorktop = 7,
            Pelmet = 2,
            Plinth = 0,
            SidePanel = 3,
            Worktop = 4,
        }

        /// <summary>
        /// Keeps the first dependency per narrowed pointer key. Repeats and a null dictionary are
        /// ignored.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer key, tolerating absent keys and a null dictionary.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Changes only the stored pointer.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaSSAutoFeaturesManager* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Both branches reach Cleanup; only false suppresses finalization here.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Explicit disposal, then SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class AutoFeatureUnit : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native feature unit pointer. It is null if the copy constructor's allocation returned
        /// null.
        /// </summary>
        private unsafe ZennotiaAutoFeatureUnit* fScriptObj;

        /// <summary>
        /// Keyed child registry. The copy and pointer-only constructors leave it null.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration. For a copy, this is the source unit.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Makes a native copy of autoFeatureUnit: a 192-byte block from utBaseAllocPtr and the
        /// source's pointer go to CopyAutoFeatureUnit, and the result is stored. A null source
        /// passes a null source pointer and leaves fSubscriber null with no registration. Otherwise
        /// the copy records the source as its subscriber and registers in the source's dependencies
        /// under the copy's pointer. The copy gets no dictionary, so its own Subscribe calls do
        /// nothing.
        /// </summary>
        public unsafe AutoFeatureUnit(AutoFeatureUnit autoFeatureUnit)
        {
            void* memory;
            ZennotiaAutoFeatureUnit* scriptObj;
            bool constructed;
            memory = NativeMethods.utBaseAllocPtr(192ul);
            // constructed stays false only if the copy threw. The finally block then frees the raw
            // block.
            constructed = false;
            try
            {
                if (memory != null)
                {
                    // Reading the source's private field is allowed within the same class. A
                    // source that wraps null also yields a null source pointer.
                    scriptObj = NativeMethods.CopyAutoFeatureUnit((ZennotiaAutoFeatureUnit*)memory, autoFeatureUnit != null ? autoFeatureUnit.fScriptObj : null);
                    constructed = true;
                }
                else
                {
                    scriptObj = default(ZennotiaAutoFeatureUnit*);
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    NativeMethods.FreeScriptMemory(memory);
                }
            }

            fScriptObj = scriptObj;
            fSubscriber = autoFeatureUnit;

            // The source records the copy only if its own dictionary exists, so a source built
            // from a bare pointer ignores the call. If the allocation failed, the key here is 0.
            if (autoFeatureUnit != null)
                ((ISubscribable)autoFeatureUnit).Subscribe(this, (CssObject*)scriptObj);
        }

        /// <summary>
        /// Pointer-only construction: a non-null pointer is retained and no dictionary is made.
        /// </summary>
        protected unsafe AutoFeatureUnit(ZennotiaAutoFeatureUnit* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Registers with subscriber, which must be non-null, and then creates its own dictionary.
        /// No retain is done.
        /// </summary>
        internal unsafe AutoFeatureUnit(ISubscribable subscriber, ZennotiaAutoFeatureUnit* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Cleanup, then GC.SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raw pointer, possibly null, returned without a retain.
        /// </summary>
        internal unsafe ZennotiaAutoFeatureUnit* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Adds dependency under its narrowed pointer key unless that key exists or the dictionary
        /// is null.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes the key if present; it does nothing otherwise.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Pointer swap only.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaAutoFeatureUnit* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// true leads to DisposeCore and false to FinalizeCore, each calling Cleanup.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Dispose(true), then suppress finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class ImageManager : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native image manager pointer returned by GetScriptObj.
        /// </summary>
        private unsafe ZennotiaImageManager* fScriptObj;

        /// <summary>
        /// Keyed child registry; while it is null, Subscribe and Unsubscribe are no-ops.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration, if any.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Explicit-dispose path, straight to Cleanup.
        /// </summary>
        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Cleanup, then SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raw pointer, unretained.
        /// </summary>
        internal unsafe ZennotiaImageManager* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// First dependency per narrowed pointer key wins, and repeats are dropped without error.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer key; absent keys are ignored.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Replaces the pointer without a retain or a registry change.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaImageManager* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Both branches end in Cleanup.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Explicit disposal, then SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class AutoPlanTheme : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native theme pointer. It is null if the public constructor's allocation returned null.
        /// </summary>
        private unsafe ZennotiaAutoplanTheme* fScriptObj;

        /// <summary>
        /// Keyed child registry, made only by the subscriber constructor.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration, null for the other constructors.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Creates a fresh native theme: 304 bytes come from utBaseAllocPtr, ConstructAutoplanTheme
        /// receives that block, and its result is kept. A null allocation leaves the pointer null.
        /// No retain, subscriber or dictionary is set up.
        /// </summary>
        public unsafe AutoPlanTheme()
        {
            void* memory;
            ZennotiaAutoplanTheme* scriptObj;
            bool constructed;
            memory = NativeMethods.utBaseAllocPtr(304ul);
            // constructed is false only if construction threw, and then the block is freed.
            constructed = false;
            // The finally block frees the block only when construction threw; the exception still
            // propagates to the caller.
            try
            {
                if (memory != null)
                {
                    // constructed is set only after this returns, so a throw here leaves the flag
                    // false.
                    scriptObj = NativeMethods.ConstructAutoplanTheme((ZennotiaAutoplanTheme*)memory);
                    constructed = true;
                }
                else
                {
                    scriptObj = default(ZennotiaAutoplanTheme*);
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    NativeMethods.FreeScriptMemory(memory);
                }
            }

            // Assigned after the try block, so a failed construction never stores a pointer to
            // freed memory.
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Retains a non-null pointer and stores null as is.
        /// </summary>
        protected unsafe AutoPlanTheme(ZennotiaAutoplanTheme* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Registers with subscriber, which must not be null, before making its own dictionary. No
        /// retain is done.
        /// </summary>
        internal unsafe AutoPlanTheme(ISubscribable subscriber, ZennotiaAutoplanTheme* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Cleanup, then GC.SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raw pointer, possibly null.
        /// </summary>
        internal unsafe ZennotiaAutoplanTheme* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Adds dependency for a new pointer key only; a null dictionary makes the call a no-op.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes the pointer key when present.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Pointer swap without a retain.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaAutoplanTheme* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// true leads to DisposeCore and false to FinalizeCore, and both call Cleanup.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Dispose(true), then SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class AutoPlanThemeManager : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native theme manager pointer; it may be null.
        /// </summary>
        private unsafe ZennotiaAutoplanThemeManager* fScriptObj;

        /// <summary>
        /// Keyed child registry, created only by the subscriber constructor.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, IDisposable> fDependencies;

        /// <summary>
        /// Parent registration, or null.
        /// </summary>
        private ISubscribable fSubscriber;

        /// <summary>
        /// Retains a non-null pointer; no subscriber or dictionary is set.
        /// </summary>
        protected unsafe AutoPlanThemeManager(ZennotiaAutoplanThemeManager* scriptObj)
        {
            fScriptObj = scriptObj;

            if (fScriptObj != null)
                NativeMethods.RetainScriptObject((CssObject*)fScriptObj);
        }

        /// <summary>
        /// Child construction: registers with subscriber, which must be non-null, and then creates
        /// its own dictionary.
        /// </summary>
        internal unsafe AutoPlanThemeManager(ISubscribable subscriber, ZennotiaAutoplanThemeManager* scriptObj)
        {
            fScriptObj = scriptObj;
            fSubscriber = subscriber;

            // The parent keeps only the first wrapper per pointer key, so a second wrapper over
            // the same pointer is not stored.
            fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            fDependencies = new System.Collections.Generic.Dictionary<int, IDisposable>();
        }

        private void DisposeCore()
        {
            Cleanup();
        }

        /// <summary>
        /// Cleanup, then SuppressFinalize.
        /// </summary>
        private void FinalizeCore()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raw pointer, unretained.
        /// </summary>
        internal unsafe ZennotiaAutoplanThemeManager* GetScriptObj()
        {
            return fScriptObj;
        }

        /// <summary>
        /// Stores dependency under its narrowed pointer key unless the key exists or the dictionary
        /// is null.
        /// </summary>
        public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (!dict.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer key; absent keys and a null dictionary are ignored.
        /// </summary>
        public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            System.Collections.Generic.Dictionary<int, IDisposable> dict;
            int key;

            dict = fDependencies;
            if (dict != null)
            {
                key = (int)(long)scriptObj;
                if (dict.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Changes only the stored pointer.
        /// </summary>
        protected unsafe void SetScriptObj(ZennotiaAutoplanThemeManager* scriptObj)
        {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// Both branches reach Cleanup; only false suppresses finalization itself.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
                return;
            }

            FinalizeCore();
        }

        /// <summary>
        /// Explicit disposal, then GC.SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
