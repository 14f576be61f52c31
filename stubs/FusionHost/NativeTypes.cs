// Stand-in for the CAD host's native object types: each begins with the shared CssObject header
// (its reference count), a derived type with its base. No field but the header is ever read.
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CacScriptAutoFeatures { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgBlockGroupTitleManagerMain { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgBlockPreRequisites { public CcgSeriesDependentForRefactoring Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgExchangeMarkTitleManagerMain { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgFMFFactor { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgFMFFactorCollection { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgFMFFactorSet { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgFMFPointsFactor { public CcgFMFFactor Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgFMFTradeRetailFactor { public CcgFMFFactor Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgFactorGroupTitleManagerMain { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSCatalogue { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSCursorMove { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSDLTColourList { public CssObject Header; public void Incref() { fixed (CcgSSDLTColourList* p = &this) CssObject.AddReference((CssObject*)p); } public static CcgSSDLTColourList* New() => Host.New<CcgSSDLTColourList>(); }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSDLTEntry { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSDrawing { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSLLBase { public CssObject Header; public void Incref() { fixed (CcgSSLLBase* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSLLBlock { public CcgSSLLBase Base; public void Incref() { fixed (CcgSSLLBlock* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSLLBlockItemDef { public CcgSSLLBase Base; public void Incref() { fixed (CcgSSLLBlockItemDef* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSLLByType { public CcgSSLLBase Base; public void Incref() { fixed (CcgSSLLByType* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSLLComponent { public CcgSSLLBase Base; public void Incref() { fixed (CcgSSLLComponent* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSLLSidePanel { public CcgSSLLBase Base; public void Incref() { fixed (CcgSSLLSidePanel* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSLLUnitName { public CcgSSLLBase Base; public void Incref() { fixed (CcgSSLLUnitName* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSParam { public CssObject Header; public void Incref() { fixed (CcgSSParam* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSSurface { public CssObject Header; public void Incref() { fixed (CcgSSSurface* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSTable { public CssObject Header; public void Incref() { fixed (CcgSSTable* p = &this) CssObject.AddReference((CssObject*)p); } }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSSUnit { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSeriesDependentForRefactoring { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgSeriesManager { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CcgUnitParameter { public CcgSeriesDependentForRefactoring Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffBlockInfoManager { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffPPSystem { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSAutoDimensions { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSBlockSummary { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSClashInfo { public CssObject Header; public static CffSSClashInfo* CffSSClashInfoCreateZombie(CffSSClashInfo* p) => Host.Construct(p); }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSEdge { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSGraphicViewField { public CssoLayField Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSObjPrices { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSOrder { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSOrderItem { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSOrderTracker { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSProgressBar { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSResourceProfile { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSResourceProfileManager { public CssObject Header; public static CffSSResourceProfileManager* CffSSResourceProfileManagerCreateZombie(CffSSResourceProfileManager* p) => Host.Construct(p); }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSTileAreaObj { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffSSWorktopEdge { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CffScriptedObjDims { public CssObject Header; public static CffScriptedObjDims* CffScriptedObjDimsCreateZombie(CffScriptedObjDims* p) => Host.Construct(p); }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CfnBatchSet { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CfnDLTTable { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CfnHtTableEntry { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CfnManf { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CfnRoom { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CfnRoomObj { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssAttachmentsObj { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssGenDataBlock { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssImage { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssImageConversion { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssPrefList { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssSystem { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssTranslationFile { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoBitMapField { public CssoLayField Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoBoxField { public CssoLayField Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoFont { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoLayField { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoLaySect { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoPageDetailsField { public CssoTextField Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoTableField { public CssoLayField Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct CssoTextField { public CssoLayField Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaAutoFeatureUnit { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaAutoplanTheme { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaAutoplanThemeManager { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaBlockClearingSystem { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaColourType { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaDrawingGroup { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaHeightCat { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaImageManager { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSAutoFeaturesManager { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSBalanceGroupPrice { public ZennotiaSSBasicTradeRetailPrice Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSBasicTradeRetailPrice { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSEnhancedPreviewList { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSImageField { public CssoLayField Base; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSLightingTheme { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSListOfUnits { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSPanormaicBackgroundManager { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSPanormaicImage { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSPointsList { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSPriceTableList { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSTileCombination { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSTileCombinationManager { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSTileInfo { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaSSUnitDLTEntryInfo { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaShader { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaUnitDLTTypeInfo { public CssObject Header; }
    [StructLayout(LayoutKind.Sequential)] public unsafe struct ZennotiaUnitParameterMap { public CssObject Header; }
}
