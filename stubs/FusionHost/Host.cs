// Stand-in for the CAD host's native side that the scripting layer calls: its heap, the reference
// count of each native object, object construction, and the catalogue and room calls. Memory comes
// from Marshal.AllocHGlobal; every block is registered so that what is live can be counted. The
// host's many names for one operation are kept as forwarders to one body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CssObject
    {
        /// <summary>The object's reference count; at zero the object is freed.</summary>
        public int RefCount;

        public void Incref() { fixed (CssObject* p = &this) AddReference(p); }

        public static void AddReference(CssObject* obj)
        {
            lock (Host.Sync) { if (obj != null) { obj->RefCount++; } }
        }

        public static void AcceptIncRef(CssObject* obj) => AddReference(obj);

        /// <summary>Drops one reference and frees the object at zero.</summary>
        public static void RemoveReference(CssObject* obj)
        {
            lock (Host.Sync)
            {
                if (obj == null) { return; }
                if (!Host.IsLive(obj) || obj->RefCount <= 0) { Host.OverReleases++; return; }
                if (--obj->RefCount == 0) { Host.Free(obj); }
            }
        }
    }

    public static unsafe class Host
    {
        internal static readonly object Sync = new object();
        private static readonly HashSet<IntPtr> sBlocks = new HashSet<IntPtr>();
        private static readonly Dictionary<IntPtr, string> sOpenCatalogues = new Dictionary<IntPtr, string>();

        /// <summary>Blocks allocated and not yet freed.</summary>
        public static int LiveBlocks { get { lock (Sync) { return sBlocks.Count; } } }

        /// <summary>Releases asked for an object that had no reference left.</summary>
        public static int OverReleases { get; internal set; }

        public static bool IsLive(void* p) { lock (Sync) { return sBlocks.Contains((IntPtr)p); } }

        public static void* Alloc(ulong size)
        {
            var p = Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, (ulong)sizeof(CssObject)));
            for (ulong i = 0; i < size; i++) { ((byte*)p)[i] = 0; }
            lock (Sync) { sBlocks.Add(p); }
            return (void*)p;
        }

        public static void Free(void* p)
        {
            lock (Sync) { if (!sBlocks.Remove((IntPtr)p)) { return; } }
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>Sets up an object in its block, holding one reference.</summary>
        public static T* Construct<T>(T* p) where T : unmanaged
        {
            if (p != null) { ((CssObject*)p)->RefCount = 1; }
            return p;
        }

        /// <summary>Allocates and sets up an object, as the host does for the objects it hands out.</summary>
        public static T* New<T>() where T : unmanaged => Construct((T*)Alloc((ulong)sizeof(T)));

        public static short OpenCatalogue(string file, FileAccess access, out CcgSSCatalogue* catalogue)
        {
            catalogue = null;
            if (string.IsNullOrEmpty(file) || (access == FileAccess.Read && !File.Exists(file))) { return 2; }
            try { using (new FileStream(file, access == FileAccess.Read ? FileMode.Open : FileMode.OpenOrCreate, access, FileShare.ReadWrite)) { } }
            catch (Exception) { return 5; }
            catalogue = New<CcgSSCatalogue>();
            lock (Sync) { sOpenCatalogues.Add((IntPtr)catalogue, file); }
            return 0;
        }

        public static short CloseCatalogue(IntPtr catalogue)
        {
            lock (Sync) { if (!sOpenCatalogues.Remove(catalogue)) { return 1; } }
            CssObject.RemoveReference((CssObject*)catalogue);
            return 0;
        }

        public static short CompactCatalogue(IntPtr catalogue)
        {
            string file;
            lock (Sync) { if (!sOpenCatalogues.TryGetValue(catalogue, out file)) { return 1; } }
            return File.Exists(file) ? (short)0 : (short)2;
        }

        public static short CloseRoom(IntPtr room)
        {
            if (!IsLive((void*)room)) { return 1; }
            CssObject.RemoveReference((CssObject*)room);
            return 0;
        }
    }

    public static unsafe class Module1
    {
        public static void AddScriptObjRef(CssObject* obj) => CssObject.AddReference(obj);
        public static void dxg(CssObject* obj) => CssObject.AddReference(obj);
        public static void* utBaseAllocPtr(ulong size) => Host.Alloc(size);
        public static CssAttachmentsObj* ConstructAttachmentsObj(CssAttachmentsObj* p) => Host.Construct(p);
        public static CssGenDataBlock* ConstructGenDataBlock(CssGenDataBlock* p) => Host.Construct(p);
        public static CcgBlockPreRequisites* ConstructBlockPreRequisites(CcgBlockPreRequisites* p) => Host.Construct(p);
        public static CcgUnitParameter* ConstructUnitParameter(CcgUnitParameter* p) => Host.Construct(p);
        public static CcgFMFPointsFactor* ConstructPointsFactor(CcgFMFPointsFactor* p) => Host.Construct(p);
        public static CcgFMFPointsFactor* ConstructPointsFactor(CcgFMFPointsFactor* p, CcgFMFPointsFactor* source) => Host.Construct(p);
        public static CcgFMFTradeRetailFactor* ConstructTradeRetailFactor(CcgFMFTradeRetailFactor* p) => Host.Construct(p);
        public static CcgFMFTradeRetailFactor* ConstructTradeRetailFactor(CcgFMFTradeRetailFactor* p, CcgFMFTradeRetailFactor* source) => Host.Construct(p);
        public static short cgOpenCat(string file, FileAccess access, out CcgSSCatalogue* catalogue) => Host.OpenCatalogue(file, access, out catalogue);
        public static IntPtr dso(CcgSSCatalogue* catalogue) => (IntPtr)catalogue;
        public static short cgCloseCat(IntPtr catalogue, long flags) => Host.CloseCatalogue(catalogue);
        public static short cgCompactCat(IntPtr catalogue, long flags) => Host.CompactCatalogue(catalogue);
        public static IntPtr dxa(CfnRoom* room) => (IntPtr)room;
        public static IntPtr dxb(IntPtr room) => room;
        public static short rmCloseRoom(IntPtr room) => Host.CloseRoom(room);
    }

    public static unsafe class Program
    {
        public static void CrAddReference(CssObject* obj) => CssObject.AddReference(obj);
        public static void* utBaseAllocPtr(ulong size) => Host.Alloc(size);
        public static void FreeScriptObj(void* p) => Host.Free(p);
        public static ZennotiaBlockClearingSystem* InitBlockClearingSystem(ZennotiaBlockClearingSystem* p) => Host.Construct(p);
        public static ZennotiaUnitParameterMap* InitUnitParameterMap(ZennotiaUnitParameterMap* p) => Host.Construct(p);
        public static ZennotiaSSPanormaicImage* InitPanoramicImage(ZennotiaSSPanormaicImage* p) => Host.Construct(p);
    }

    public static unsafe class NativeMethods
    {
        public static void RetainScriptObject(CssObject* obj) => CssObject.AddReference(obj);
        public static void* utBaseAllocPtr(ulong size) => Host.Alloc(size);
        public static void FreeScriptMemory(void* p) => Host.Free(p);
        public static ZennotiaSSUnitDLTEntryInfo* ConstructUnitDLTEntryInfo(ZennotiaSSUnitDLTEntryInfo* p) => Host.Construct(p);
        public static ZennotiaAutoplanTheme* ConstructAutoplanTheme(ZennotiaAutoplanTheme* p) => Host.Construct(p);
        public static ZennotiaAutoFeatureUnit* CopyAutoFeatureUnit(ZennotiaAutoFeatureUnit* p, ZennotiaAutoFeatureUnit* source) => Host.Construct(p);
    }

    public static unsafe class UnmanagedLibrary
    {
        public static void AddReference(CssObject* obj) => CssObject.AddReference(obj);
        public static void* utBaseAllocPtr(ulong size) => Host.Alloc(size);
        public static void DeleteObject(void* p) => Host.Free(p);
        public static void ___CxxCallUnwindDelDtor(delegate*<void*, void> destructor, void* p) => destructor(p);
        public static CssSystem* CreateCssSystem(CssSystem* p) => Host.Construct(p);
        public static CssImage* CreateCssImage(CssImage* p) => Host.Construct(p);
        public static CssImageConversion* CreateCssImageConversion(CssImageConversion* p) => Host.Construct(p);
        public static CssPrefList* CreateCssPrefList(CssPrefList* p) => Host.Construct(p);
        public static CssTranslationFile* CreateCssTranslationFile(CssTranslationFile* p) => Host.Construct(p);
    }

    public static unsafe class rt
    {
        public static void* utBaseAllocPtr(ulong size) => Host.Alloc(size);
        public static void utBaseFreePtr(void* p) => Host.Free(p);
    }
}
