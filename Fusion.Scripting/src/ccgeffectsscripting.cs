/*
 * Wraps native script objects in managed classes; each class holds a typed pointer, a map of
 * dependent wrappers keyed by pointer value, and the subscriber it registered with. Allocating
 * constructors reserve a fixed-size native block and run an init routine whose return value
 * replaces the pointer. If init throws, they free the block. Wrapping constructors either add a
 * native reference with CrAddReference, or register with a parent subscriber, which stores the new
 * wrapper in the parent's map. Disposal runs Cleanup and, in derived classes, the base disposal
 * inside a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
namespace Fusion.Scripting
{
    public unsafe partial class BlockClearingSystem : SeriesDependent, ISubscribable, IDisposable
    {
        /// <summary>
        /// Typed view of the native object. The constructor stores it before passing it to
        /// SetScriptObj, so GetScriptObj returns this address even though SetScriptObj is declared
        /// elsewhere.
        /// </summary>
        private ZennotiaBlockClearingSystem* fScriptObj;
        /// <summary>
        /// Maps a native object's address, converted to int, to the wrapper that depends on it.
        /// While this is null, Subscribe and Unsubscribe return without doing anything.
        /// </summary>
        private Dictionary<int, IDisposable> fDependencies;
        /// <summary>
        /// Parent this wrapper registered with. It is kept alongside the native pointer so the
        /// registration can be traced back.
        /// </summary>
        private ISubscribable fSubscriber;
        /// <summary>
        /// The base is built with a null pointer before the native object exists. The real pointer
        /// is attached later through SetScriptObj.
        /// </summary>
        public BlockClearingSystem() : base((CssObject*)null)
        {
            // Stays false until the whole constructor has succeeded. The outer finally reads it to
            // decide whether to undo the base setup.
            var constructed = false;
            try
            {
                // If the allocation returns null, the null check below skips init, initialised
                // still becomes true, and the null pointer is what gets stored and passed to
                // SetScriptObj.
                var scriptObj = (ZennotiaBlockClearingSystem*)Program.utBaseAllocPtr(72UL);
                // Shows whether init returned normally; it is not a check on the pointer's value.
                var initialised = false;
                try
                {
                    if (scriptObj != null)
                    {
                        // The init routine may return a pointer other than the one passed in, so
                        // the returned value replaces scriptObj.
                        scriptObj = Program.InitBlockClearingSystem(scriptObj);
                    }
                    // initialised is set only after initialisation returns, so the inner finally can
                    // tell a thrown init from a completed one.
                    initialised = true;
                }
                finally
                {
                    // Runs with initialised still false only when InitBlockClearingSystem threw.
                    // The block is freed, then the exception continues to the outer finally and
                    // out of the constructor.
                    if (!initialised)
                    {
                        Program.FreeScriptObj(scriptObj);
                    }
                }
                // Assigned before SetScriptObj so the field already holds the initialised pointer
                // if SetScriptObj throws and the outer finally has to run.
                this.fScriptObj = scriptObj;
                this.SetScriptObj(this.fScriptObj);
                // constructed marks full success. Any exception before this point makes the outer
                // finally release what the base already set up.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    // Calls the base implementation directly, not this class's override, so
                    // Cleanup does not run on this path. Only what the base constructor built is
                    // released.
                    base.Dispose(true);
                }
            }
        }
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches run Cleanup first. They differ only in the flag passed on to the base
            // and in the SuppressFinalize call on the false path. For example, disposing = true
            // gives Cleanup then base.Dispose(true); false gives Cleanup, SuppressFinalize, then
            // base.Dispose(false).
            if (disposing)
            {
                try
                {
                    // Cleanup sits in a try so that the finally below still releases the base's
                    // state if Cleanup throws.
                    this.Cleanup();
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
                    this.Cleanup();
                    // Placed inside the try, so it is skipped if Cleanup throws, while
                    // base.Dispose(false) still runs from the finally.
                    GC.SuppressFinalize(this);
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        /// <summary>
        /// Returns the stored pointer as is, so it can be null if allocation failed. No reference
        /// is added for the caller.
        /// </summary>
        internal ZennotiaBlockClearingSystem* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Adds a dependency only when the map exists. The first wrapper registered for an address
        /// wins, and later calls with the same address are ignored. For example, two wrappers over
        /// the same native object leave only the first in the map. The dependency is stored as
        /// given, with no null check.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                // The key is just the address converted to int, so equal keys mean the same native
                // address as seen through this conversion.
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Removes by key alone and never compares the dependency argument with the stored value.
        /// Any caller passing the same address removes the entry, and an address that isn't present
        /// is a no-op.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                // The ContainsKey check keeps the call quiet when the key is absent, although
                // Remove on its own would also return without throwing.
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
    }
    public unsafe partial class HeightCategory : SeriesDependent, ISubscribable, IDisposable
    {
        /// <summary>
        /// Typed pointer for this wrapper. No constructor in this class assigns it, so whatever
        /// sets it is reached through other members.
        /// </summary>
        private ZennotiaHeightCat* fScriptObj;
        /// <summary>
        /// Dependency map for this class. Because nothing here creates it, Subscribe and
        /// Unsubscribe below do nothing until it is assigned.
        /// </summary>
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Same disposal order as the other derived wrappers: Cleanup first, then the base disposal
        /// in a finally so it runs even if Cleanup throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Cleanup();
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
                    this.Cleanup();
                    GC.SuppressFinalize(this);
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        internal ZennotiaHeightCat* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Keyed by the address converted to int. A repeat key is ignored, so the first registered
        /// dependency stays.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// The entry is removed by address only; the dependency argument plays no part in the
        /// lookup.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
    }
    public unsafe partial class ParameterOverrideList : IDisposable, ISubscribable
    {
        /// <summary>
        /// Native map object owned or referenced by this wrapper, depending on which constructor
        /// built it.
        /// </summary>
        private ZennotiaUnitParameterMap* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Allocates a 64-byte native block and initialises it. Unlike BlockClearingSystem, there
        /// is no base class here, so no outer guard is needed. A failure in init just frees the
        /// block and rethrows.
        /// </summary>
        public ParameterOverrideList()
        {
            var scriptObj = (ZennotiaUnitParameterMap*)Program.utBaseAllocPtr(64UL);
            var initialised = false;
            try
            {
                if (scriptObj != null)
                {
                    // The returned pointer replaces scriptObj because init may hand back a different
                    // address.
                    scriptObj = Program.InitUnitParameterMap(scriptObj);
                }
                initialised = true;
            }
            finally
            {
                if (!initialised)
                {
                    // Reached only when InitUnitParameterMap threw. The exception propagates after
                    // the block is freed, so no object is constructed.
                    Program.FreeScriptObj(scriptObj);
                }
            }
            this.fScriptObj = scriptObj;
        }
        /// <summary>
        /// Wraps an existing native object and adds one reference when the pointer is non-null.
        /// This path creates no dependency map, so Subscribe and Unsubscribe on this instance are
        /// no-ops.
        /// </summary>
        protected ParameterOverrideList(ZennotiaUnitParameterMap* scriptObj)
        {
            this.fScriptObj = scriptObj;
            if (this.fScriptObj != null)
            {
                Program.CrAddReference((CssObject*)this.fScriptObj);
            }
        }
        /// <summary>
        /// Registers with the parent before creating its own map. The subscriber is dereferenced
        /// without a check, so it must be non-null. This path adds no native reference with
        /// CrAddReference.
        /// </summary>
        internal ParameterOverrideList(ISubscribable subscriber, ZennotiaUnitParameterMap* scriptObj)
        {
            this.fScriptObj = scriptObj;
            this.fSubscriber = subscriber;
            // Puts this wrapper into the parent's map under the native address. A parent that
            // already holds that address keeps its earlier entry.
            this.fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            // Created last, so this wrapper can take its own dependents only after it has
            // registered with its parent.
            this.fDependencies = new Dictionary<int, IDisposable>();
        }
        /// <summary>
        /// No base class to forward to, so disposal is Cleanup alone, whatever the flag.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaUnitParameterMap* GetScriptObj()
        {
            return this.fScriptObj;
        }
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Only replaces the pointer. It adds no reference and releases none for the previous
        /// value, unlike the SetScriptObj overrides in LImageField and BalanceGroupPrice.
        /// </summary>
        protected void SetScriptObj(ZennotiaUnitParameterMap* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        /// <summary>
        /// Public entry point: runs the full disposal, then stops the finalizer from running it a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class LImageField : LLayField, ISubscribable, IDisposable
    {
        /// <summary>
        /// Typed image-field pointer. The base keeps its own copy as a layout-field pointer, and
        /// SetScriptObj updates both.
        /// </summary>
        private ZennotiaSSImageField* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Runs Cleanup, then forwards to LLayField's disposal in a finally so that the base is
        /// released even when Cleanup throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Cleanup();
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
                    this.Cleanup();
                    GC.SuppressFinalize(this);
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        internal ZennotiaSSImageField* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Uses this class's private map. The base class's members are not touched by this method.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Missing keys are ignored, so calling this twice for the same address is harmless.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Hides the base SetScriptObj. It first hands the pointer to the base as a CssoLayField*,
        /// then adds one native reference, then stores the typed pointer. Each call adds another
        /// reference.
        /// </summary>
        protected new void SetScriptObj(ZennotiaSSImageField* scriptObj)
        {
            // The base is updated first, so if it throws, neither the reference count nor this
            // field has been changed.
            base.SetScriptObj((CssoLayField*)scriptObj);
            Program.CrAddReference((CssObject*)scriptObj);
            this.fScriptObj = scriptObj;
        }
    }
    public unsafe partial class DrawingGroup : ISubscribable, IDisposable
    {
        /// <summary>
        /// Pointer to the native drawing group. It is set only through SetScriptObj, which stores
        /// it without adding a reference.
        /// </summary>
        private ZennotiaDrawingGroup* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// With no base to forward to, both flags lead to Cleanup. The false branch also suppresses
        /// finalization.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaDrawingGroup* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Keeps the first dependency recorded for each address and ignores repeats.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Matches on the address alone, so the dependency object passed in is not checked against
        /// the stored one.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Stores the pointer as given, null included, and leaves reference counting to the caller.
        /// </summary>
        protected void SetScriptObj(ZennotiaDrawingGroup* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        /// <summary>
        /// Disposes with disposing = true and then suppresses finalization, the same pattern used
        /// by every class here that declares its own public Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class TileCombinationManager : ISubscribable, IDisposable
    {
        /// <summary>
        /// Typed pointer to the native tile-combination manager, reached through GetScriptObj by
        /// other wrappers.
        /// </summary>
        private ZennotiaSSTileCombinationManager* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Cleanup runs on both paths; only the false path calls GC.SuppressFinalize.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSTileCombinationManager* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// The key is the address converted to int. An existing key leaves the stored dependency
        /// unchanged.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Removes the entry for that address, whichever dependency was stored under it.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Replaces the pointer without touching any reference count.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSTileCombinationManager* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class TileCombination : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native tile-combination pointer. GetScriptObj returns it unchanged, so it can be null.
        /// </summary>
        private ZennotiaSSTileCombination* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Disposal is Cleanup alone, because this class has no base wrapper to release.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSTileCombination* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// No-op until fDependencies has been assigned. A duplicate key keeps the first entry.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Quietly does nothing when the key is absent.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Plain assignment. Any earlier pointer is overwritten without being released here.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSTileCombination* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class TileInfo : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native tile-info pointer used by this wrapper.
        /// </summary>
        private ZennotiaSSTileInfo* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Same single-step disposal as the other classes here without a base wrapper.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSTileInfo* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Stores the dependency under the address converted to int, once per address.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Removal is keyed by address only.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Sets the pointer with no reference added.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSTileInfo* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class BasicTradeRetailPrice : IDisposable, ISubscribable
    {
        /// <summary>
        /// Typed pointer for the price object. BalanceGroupPrice keeps a separate field of its own
        /// and sets this one through base.SetScriptObj.
        /// </summary>
        private ZennotiaSSBasicTradeRetailPrice* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Wraps an existing object and adds a reference when it is non-null. No dependency map is
        /// made, so this instance cannot take dependents through Subscribe.
        /// </summary>
        protected BasicTradeRetailPrice(ZennotiaSSBasicTradeRetailPrice* scriptObj)
        {
            this.fScriptObj = scriptObj;
            if (this.fScriptObj != null)
            {
                Program.CrAddReference((CssObject*)this.fScriptObj);
            }
        }
        /// <summary>
        /// Registers with the parent first and then creates the map. The subscriber must be
        /// non-null, and no native reference is added on this path.
        /// </summary>
        internal BasicTradeRetailPrice(ISubscribable subscriber, ZennotiaSSBasicTradeRetailPrice* scriptObj)
        {
            this.fScriptObj = scriptObj;
            this.fSubscriber = subscriber;
            this.fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            this.fDependencies = new Dictionary<int, IDisposable>();
        }
        /// <summary>
        /// Virtual so that BalanceGroupPrice's override can run its own Cleanup and then call this
        /// method.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSBasicTradeRetailPrice* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Acts on this class's map only. A derived class that declares its own Subscribe keeps a
        /// separate map.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Removes by address only; a missing key is a no-op.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Only assigns this class's field. The derived SetScriptObj adds the reference itself.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSBasicTradeRetailPrice* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        /// <summary>
        /// Virtual dispatch means a BalanceGroupPrice reaches its override first, which then calls
        /// this class's Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class BalanceGroupPrice : BasicTradeRetailPrice, ISubscribable, IDisposable
    {
        /// <summary>
        /// These private fields shadow the base class's fields of the same names. The base has its
        /// own pointer, map and subscriber, which the base's methods read.
        /// </summary>
        private ZennotiaSSBalanceGroupPrice* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Cleanup first, then BasicTradeRetailPrice.Dispose in a finally, so the base's disposal
        /// runs even if Cleanup throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Cleanup();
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
                    this.Cleanup();
                    GC.SuppressFinalize(this);
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        internal ZennotiaSSBalanceGroupPrice* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Declared virtual without override, so it hides the base Subscribe. A call through a
        /// BasicTradeRetailPrice reference reaches the base version and the base's map.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Like Subscribe, this hides the base method and affects only this class's map.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Stores the same address in both levels: the base field through base.SetScriptObj, then
        /// this class's field. One reference is added per call, after the base assignment.
        /// </summary>
        protected new void SetScriptObj(ZennotiaSSBalanceGroupPrice* scriptObj)
        {
            base.SetScriptObj((ZennotiaSSBasicTradeRetailPrice*)scriptObj);
            Program.CrAddReference((CssObject*)scriptObj);
            this.fScriptObj = scriptObj;
        }
    }
    public unsafe partial class EnhancedPreviewList : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native preview-list pointer, set either by a constructor or by SetScriptObj.
        /// </summary>
        private ZennotiaSSEnhancedPreviewList* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Wraps an existing object and adds a reference when the pointer is non-null. No
        /// dependency map exists afterwards.
        /// </summary>
        protected EnhancedPreviewList(ZennotiaSSEnhancedPreviewList* scriptObj)
        {
            this.fScriptObj = scriptObj;
            if (this.fScriptObj != null)
            {
                Program.CrAddReference((CssObject*)this.fScriptObj);
            }
        }
        /// <summary>
        /// The subscriber is required and is dereferenced immediately. The map is created only
        /// after registration has succeeded.
        /// </summary>
        internal EnhancedPreviewList(ISubscribable subscriber, ZennotiaSSEnhancedPreviewList* scriptObj)
        {
            this.fScriptObj = scriptObj;
            this.fSubscriber = subscriber;
            this.fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            this.fDependencies = new Dictionary<int, IDisposable>();
        }
        /// <summary>
        /// Only Cleanup runs. The flag decides whether finalization is also suppressed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSEnhancedPreviewList* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// First registration per address wins.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Removes the entry for the given address and ignores the dependency argument.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Overwrites the pointer without adding a reference.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSEnhancedPreviewList* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class LightingTheme : ISubscribable, IDisposable
    {
        private ZennotiaSSLightingTheme* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Non-null pointers gain one reference here. Null is stored without any call.
        /// </summary>
        protected LightingTheme(ZennotiaSSLightingTheme* scriptObj)
        {
            this.fScriptObj = scriptObj;
            if (this.fScriptObj != null)
            {
                Program.CrAddReference((CssObject*)this.fScriptObj);
            }
        }
        /// <summary>
        /// Registration makes the parent hold this wrapper under the theme's address. If the parent
        /// already holds that address, its entry is left unchanged.
        /// </summary>
        internal LightingTheme(ISubscribable subscriber, ZennotiaSSLightingTheme* scriptObj)
        {
            this.fScriptObj = scriptObj;
            this.fSubscriber = subscriber;
            this.fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            this.fDependencies = new Dictionary<int, IDisposable>();
        }
        /// <summary>
        /// Disposal is Cleanup, plus SuppressFinalize when disposing is false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSLightingTheme* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Does nothing while fDependencies is null, which is the case after the protected
        /// constructor.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Plain assignment with no reference bookkeeping.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSLightingTheme* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class PanoramicBackgroundManager : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native background-manager pointer, typed as the manager struct used throughout this
        /// class.
        /// </summary>
        private ZennotiaSSPanormaicBackgroundManager* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Adds one reference for a non-null pointer. This instance gets no dependency map.
        /// </summary>
        protected PanoramicBackgroundManager(ZennotiaSSPanormaicBackgroundManager* scriptObj)
        {
            this.fScriptObj = scriptObj;
            if (this.fScriptObj != null)
            {
                Program.CrAddReference((CssObject*)this.fScriptObj);
            }
        }
        /// <summary>
        /// Calls Subscribe on the parent before this wrapper's own map exists. The subscriber must
        /// not be null.
        /// </summary>
        internal PanoramicBackgroundManager(ISubscribable subscriber, ZennotiaSSPanormaicBackgroundManager* scriptObj)
        {
            this.fScriptObj = scriptObj;
            this.fSubscriber = subscriber;
            this.fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            this.fDependencies = new Dictionary<int, IDisposable>();
        }
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSPanormaicBackgroundManager* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Adds the dependency only the first time its address is seen.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Unknown addresses are ignored.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Assigns only; the caller handles reference counting.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSPanormaicBackgroundManager* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public unsafe partial class PanoramicBackground : ISubscribable, IDisposable
    {
        /// <summary>
        /// Native image pointer. The public constructor allocates and initialises it itself; the
        /// other two wrap one that is passed in.
        /// </summary>
        private ZennotiaSSPanormaicImage* fScriptObj;
        private Dictionary<int, IDisposable> fDependencies;
        private ISubscribable fSubscriber;
        /// <summary>
        /// Allocates 120 bytes and runs InitPanoramicImage. The block is freed if init throws, and
        /// a null allocation skips init and leaves the pointer null.
        /// </summary>
        public PanoramicBackground()
        {
            var scriptObj = (ZennotiaSSPanormaicImage*)Program.utBaseAllocPtr(120UL);
            var initialised = false;
            try
            {
                if (scriptObj != null)
                {
                    // The init result replaces scriptObj, since it may differ from the allocated
                    // address.
                    scriptObj = Program.InitPanoramicImage(scriptObj);
                }
                initialised = true;
            }
            finally
            {
                if (!initialised)
                {
                    // Runs only on a throw from InitPanoramicImage. The exception continues after
                    // the free, so construction fails.
                    Program.FreeScriptObj(scriptObj);
                }
            }
            this.fScriptObj = scriptObj;
        }
        /// <summary>
        /// Adds a reference to a non-null pointer it is given. No map is created.
        /// </summary>
        protected PanoramicBackground(ZennotiaSSPanormaicImage* scriptObj)
        {
            this.fScriptObj = scriptObj;
            if (this.fScriptObj != null)
            {
                Program.CrAddReference((CssObject*)this.fScriptObj);
            }
        }
        /// <summary>
        /// Registers with the parent, then creates the map. No native reference is added here.
        /// </summary>
        internal PanoramicBackground(ISubscribable subscriber, ZennotiaSSPanormaicImage* scriptObj)
        {
            this.fScriptObj = scriptObj;
            this.fSubscriber = subscriber;
            this.fSubscriber.Subscribe(this, (CssObject*)scriptObj);
            this.fDependencies = new Dictionary<int, IDisposable>();
        }
        /// <summary>
        /// Both flags run Cleanup, and the false branch also suppresses finalization.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
                GC.SuppressFinalize(this);
            }
        }
        internal ZennotiaSSPanormaicImage* GetScriptObj()
        {
            return this.fScriptObj;
        }
        /// <summary>
        /// Keeps the first dependency recorded for each address.
        /// </summary>
        public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (!this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Add(key, dependency);
                }
            }
        }
        /// <summary>
        /// Matches by address alone.
        /// </summary>
        public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (this.fDependencies != null)
            {
                var key = (int)scriptObj;
                if (this.fDependencies.ContainsKey(key))
                {
                    this.fDependencies.Remove(key);
                }
            }
        }
        /// <summary>
        /// Overwrites the pointer with no reference change.
        /// </summary>
        protected void SetScriptObj(ZennotiaSSPanormaicImage* scriptObj)
        {
            this.fScriptObj = scriptObj;
        }
        /// <summary>
        /// Runs the full disposal and then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
