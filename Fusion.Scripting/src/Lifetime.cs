/*
 * Gives the wrapper classes one shared teardown. All but Manager and FullCatalogue have a private
 * Cleanup that passes its own fScriptObj, fDependencies and fSubscriber to Lifetime.Cleanup, with
 * the last two by ref so they are cleared in place, and then sets fScriptObj to null itself. The
 * steps run in a fixed order: dependants are disposed, the subscriber is left, the native
 * reference is released, and the fields are cleared. Manager passes a null pointer and a throwaway
 * null subscriber, so for it only the dependants are disposed; FullCatalogue's Cleanup does
 * nothing. Whether a reference is released depends only on whether the level's dependency map was
 * null on entry, mirroring which constructor built that level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fusion.Scripting
{
    /// <summary>
    /// The teardown that every wrapper level runs once, from Dispose or from the finalizer thread:
    /// it disposes the dependants it holds, leaves its subscriber, releases the reference that its
    /// own constructor took (none on the subscriber path, where the level holds a dependency map),
    /// and forgets both, so that a second call does nothing.
    /// </summary>
    internal static unsafe class Lifetime
    {
        /// <summary>
        /// self and scriptObj are handed to Unsubscribe unchanged. Because dependencies and
        /// subscriber are ref, the caller's fields are nulled here, but scriptObj is passed by
        /// value, so clearing the pointer is left to the caller. Example: a retained level with no
        /// map, no subscriber and a non-null pointer skips the first two steps and only releases
        /// its reference. A subscriber-built level with an empty map disposes nothing, unsubscribes
        /// if a subscriber is recorded, and releases nothing.
        /// </summary>
        internal static void Cleanup(IDisposable self, CssObject* scriptObj, ref Dictionary<int, IDisposable> dependencies, ref ISubscribable subscriber)
        {
            // The map is read once into a local, so the release decision below rests on whether
            // the level had a map on entry, not on anything disposing the dependants does in
            // between. The caller's field itself is only nulled at the very end.
            Dictionary<int, IDisposable> dependants = dependencies;
            // A null map means the level was built on the retained path, where the protected
            // constructors leave it unassigned, or that Cleanup has already run. In either case
            // there are no dependants to dispose.
            if (null != dependants)
            {
                // Each dependant unsubscribes from this map while it is disposed.
                foreach (IDisposable dependant in dependants.Values.ToList())
                {
                    // The values are copied with ToList before the loop, because removing an entry
                    // from a Dictionary while its Values are being enumerated throws
                    // InvalidOperationException. The copy lets entries leave the map freely during
                    // the loop. If any Dispose throws, the exception leaves Cleanup here: the
                    // subscriber is not told, no reference is released, and both fields keep their
                    // values.
                    dependant.Dispose();
                }
            }
            // Checked only after the dependants are gone, so a level leaves its owner once nothing
            // it holds is still alive through it. A null here means no subscriber was recorded, or
            // Cleanup has already run and cleared it.
            if (null != subscriber)
            {
                // Passes the same self and pointer the caller gave. The pointer is still non-null
                // at this point for the standard callers, because they clear fScriptObj only after
                // Cleanup returns.
                subscriber.Unsubscribe(self, scriptObj);
            }
            // Releases only on the retained path, matching the single AddReference each protected
            // constructor takes at its own level. The subscriber constructors take none and create
            // a map, so a non-null map, even an empty one, means there is nothing to release. A
            // null pointer is skipped, as for Manager or for a level whose pointer was never set.
            // A second call reaches here with a null map, so it is the caller clearing fScriptObj
            // that keeps this from releasing again, or releasing once on the subscriber path where
            // nothing was taken.
            if (null != scriptObj && null == dependants)
            {
                // Each retained level releases only its own reference. One native object built
                // through two retained levels took two references, one per level, and each level's
                // call here drops one.
                CssObject.RemoveReference(scriptObj);
            }
            // Clearing the map comes last, after every dependant has been disposed, so the map
            // stays in place for the whole loop above. Together with the next line, this makes a
            // repeated call find both null and skip the dispose and unsubscribe steps.
            dependencies = null;
            // Clearing the subscriber means a later call cannot unsubscribe this object a second
            // time.
            subscriber = null;
        }
    }

    partial class Attachments { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class AutoDimensions { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class AutoFeatures { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BandingTable { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BatchSet { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BlockGroupTitleManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BlockInfoManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BlockPreRequisite { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BlockSummary { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Table { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class PriceTable { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class SeriesDependent { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Unit { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class CalculatedPrices { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class CatRef { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Catalogue { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ClashInfo { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class CursorMove { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class DLTBlock { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class DLTColourList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class DLTEntry { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Drawing { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Edge { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ExchangeMarkTitleManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Factor { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class FactorCollection { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class FactorGroupTitleManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class FactorSet { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class FrontSizeTable { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    public partial class FullCatalogue { private void Cleanup() { } }
    partial class PointsList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class UnitList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class PriceTableList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LinkedColour { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class UnitDLTType { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class UnitDLTEntry { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Shader { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class AutoFeaturesManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class AutoFeatureUnit { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ImageManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class AutoPlanTheme { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class AutoPlanThemeManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class GenDataBlock { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Height { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LBitMapField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LBoxField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LFont { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LGraphicViewField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LLBlock { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LLBlockItemDef { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LLByType { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LLComponent { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LLSidePanel { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LLUnitName { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LLayField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LPageDetailsField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LSection { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LTableField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LTextField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LinkList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    public unsafe partial class Manager { private void Cleanup() { ISubscribable none = null; Lifetime.Cleanup(this, null, ref fDependencies, ref none); } }
    partial class ObjectDimensions { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class OptimiseTable { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class OrderTracker { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class PPSystem { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Parameter { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class PointsFactor { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ProgressDialog { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ResourceProfile { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ResourceProfileManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Room { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class RoomObj { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class RoomOrderItemObj { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class RoomOrderObj { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class RoomTileObj { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class SeriesManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Surface { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class TitleManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class TradeRetailFactor { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class UnitNameTable { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class UnitParameter { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class WorktopEdge { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BlockClearingSystem { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class HeightCategory { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ParameterOverrideList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LImageField { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class DrawingGroup { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class TileCombinationManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class TileCombination { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class TileInfo { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BasicTradeRetailPrice { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class BalanceGroupPrice { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class EnhancedPreviewList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class LightingTheme { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class PanoramicBackgroundManager { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class PanoramicBackground { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class FusionSystem { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class Image { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ImageConversion { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class PrefList { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
    partial class ResourceStrings { private unsafe void Cleanup() { Lifetime.Cleanup(this, (CssObject*)fScriptObj, ref fDependencies, ref fSubscriber); fScriptObj = null; } }
}
