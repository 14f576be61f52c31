/*
 * Wraps native script objects in managed classes, and most classes here pair two constructors that
 * differ in how the native object's lifetime is accounted for. The protected path widens the typed
 * pointer for the base constructor, keeps the typed pointer in fScriptObj and takes a reference
 * with CssObject.AddReference. The internal path passes an ISubscribable down, keeps the pointer
 * and starts an empty dependency map instead of taking a reference. Lifetime.Cleanup later reads
 * that map: a level with no map releases one reference and a level with one releases none, so each
 * constructor's choice must stay matched to it. SeriesDependent and BlockClearingSystem also
 * accept their pointer after construction through SetScriptObj.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
    public unsafe partial class SeriesDependent
    {
        /// <summary>
        /// Does no work of its own: the typed pointer is widened to CssObject* and handed to this
        /// class's CssObject* constructor, so whatever happens to references on this path happens
        /// there, not here.
        /// </summary>
        protected SeriesDependent(CcgSeriesDependentForRefactoring* scriptObj) : this((CssObject*)scriptObj)
        {
        }

        /// <summary>
        /// Sets the native object handed over after construction and takes its reference.
        /// </summary>
        protected void SetScriptObj(CcgSeriesDependentForRefactoring* scriptObj)
        {
            // Stores the pointer through the CssObject* overload first. The reference taken next
            // is the one Lifetime.Cleanup gives back at this level, and only if the level's
            // dependency map is null when Cleanup runs.
            SetScriptObj((CssObject*)scriptObj);
            CssObject.AddReference((CssObject*)scriptObj);
        }
    }

    public unsafe partial class BlockClearingSystem
    {
        protected void SetScriptObj(ZennotiaBlockClearingSystem* scriptObj)
        {
            base.SetScriptObj((CssObject*)scriptObj);
            // The other levels in this file call CssObject.AddReference, but this one calls
            // Program.CrAddReference. This class's Cleanup still goes through Lifetime.Cleanup,
            // which uses CssObject.RemoveReference and only when the dependency map is null.
            Program.CrAddReference((CssObject*)scriptObj);
            // fScriptObj is assigned last. Cleanup reads it, so until this line runs the level's
            // Cleanup sees a null pointer and skips the release step.
            fScriptObj = scriptObj;
        }
    }

    // The derived wrappers: a retained level takes one reference of its own; a level built under a
    // subscriber holds its dependants and takes none.
    public unsafe partial class LBitMapField
    {
        /// <summary>
        /// The protected path widens the pointer to CssoLayField* because that is the type the base
        /// constructor takes, while this level keeps the narrower CssoBitMapField* in fScriptObj.
        /// </summary>
        protected LBitMapField(CssoBitMapField* scriptObj) : base((CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            // This path leaves fDependencies unassigned, so unless something else sets it,
            // Lifetime.Cleanup finds no map at this level and releases this one reference. The
            // same holds for every protected constructor below.
            CssObject.AddReference((CssObject*)scriptObj);
        }

        /// <summary>
        /// On the subscriber path, the same subscriber goes down to the base constructor, and this
        /// level takes no reference of its own.
        /// </summary>
        internal LBitMapField(ISubscribable subscriber, CssoBitMapField* scriptObj) : base(subscriber, (CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            // An empty map is enough to mark this level as subscriber-built, because Cleanup tests
            // the map for null, not for entries, and so it releases nothing here. Adding an
            // AddReference to this constructor would leave that reference unreleased.
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LBoxField
    {
        protected LBoxField(CssoBoxField* scriptObj) : base((CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LBoxField(ISubscribable subscriber, CssoBoxField* scriptObj) : base(subscriber, (CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LTableField
    {
        protected LTableField(CssoTableField* scriptObj) : base((CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LTableField(ISubscribable subscriber, CssoTableField* scriptObj) : base(subscriber, (CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LTextField
    {
        protected LTextField(CssoTextField* scriptObj) : base((CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LTextField(ISubscribable subscriber, CssoTextField* scriptObj) : base(subscriber, (CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LPageDetailsField
    {
        /// <summary>
        /// The base here is LTextField, not the CssoLayField level directly. The pointer is widened
        /// to CssoTextField*, and the protected LTextField constructor above runs first and takes
        /// one reference of its own.
        /// </summary>
        protected LPageDetailsField(CssoPageDetailsField* scriptObj) : base((CssoTextField*)scriptObj)
        {
            fScriptObj = scriptObj;
            // On the retained path this is the second reference for the same native object: one at
            // the LTextField level and one here. Each level's Cleanup gives back only its own.
            CssObject.AddReference((CssObject*)scriptObj);
        }

        /// <summary>
        /// Resolves to the internal LTextField constructor, which passes the subscriber further
        /// down, also assigns a new map and takes no reference. A subscriber-built
        /// LPageDetailsField therefore takes a reference at neither level.
        /// </summary>
        internal LPageDetailsField(ISubscribable subscriber, CssoPageDetailsField* scriptObj) : base(subscriber, (CssoTextField*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LGraphicViewField
    {
        protected LGraphicViewField(CffSSGraphicViewField* scriptObj) : base((CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LGraphicViewField(ISubscribable subscriber, CffSSGraphicViewField* scriptObj) : base(subscriber, (CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LImageField
    {
        protected LImageField(ZennotiaSSImageField* scriptObj) : base((CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LImageField(ISubscribable subscriber, ZennotiaSSImageField* scriptObj) : base(subscriber, (CssoLayField*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LLBlock
    {
        /// <summary>
        /// The LL classes from here to LLUnitName widen to CcgSSLLBase* for their base constructor
        /// and otherwise follow the same two paths.
        /// </summary>
        protected LLBlock(CcgSSLLBlock* scriptObj) : base((CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LLBlock(ISubscribable subscriber, CcgSSLLBlock* scriptObj) : base(subscriber, (CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LLBlockItemDef
    {
        protected LLBlockItemDef(CcgSSLLBlockItemDef* scriptObj) : base((CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LLBlockItemDef(ISubscribable subscriber, CcgSSLLBlockItemDef* scriptObj) : base(subscriber, (CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LLByType
    {
        protected LLByType(CcgSSLLByType* scriptObj) : base((CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LLByType(ISubscribable subscriber, CcgSSLLByType* scriptObj) : base(subscriber, (CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LLComponent
    {
        protected LLComponent(CcgSSLLComponent* scriptObj) : base((CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LLComponent(ISubscribable subscriber, CcgSSLLComponent* scriptObj) : base(subscriber, (CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LLSidePanel
    {
        protected LLSidePanel(CcgSSLLSidePanel* scriptObj) : base((CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LLSidePanel(ISubscribable subscriber, CcgSSLLSidePanel* scriptObj) : base(subscriber, (CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class LLUnitName
    {
        protected LLUnitName(CcgSSLLUnitName* scriptObj) : base((CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal LLUnitName(ISubscribable subscriber, CcgSSLLUnitName* scriptObj) : base(subscriber, (CcgSSLLBase*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class PriceTable
    {
        /// <summary>
        /// PriceTable, BandingTable, OptimiseTable and FrontSizeTable all take the same CcgSSTable*
        /// type but pass it on as plain CssObject*, so their base constructor sees no
        /// table-specific type.
        /// </summary>
        protected PriceTable(CcgSSTable* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal PriceTable(ISubscribable subscriber, CcgSSTable* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class UnitNameTable
    {
        /// <summary>
        /// The parameter is already CssObject*, so the cast changes nothing and fScriptObj receives
        /// the pointer as given. Nothing at this level narrows its native type.
        /// </summary>
        protected UnitNameTable(CssObject* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal UnitNameTable(ISubscribable subscriber, CssObject* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class BandingTable
    {
        protected BandingTable(CcgSSTable* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal BandingTable(ISubscribable subscriber, CcgSSTable* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class OptimiseTable
    {
        protected OptimiseTable(CcgSSTable* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal OptimiseTable(ISubscribable subscriber, CcgSSTable* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class FrontSizeTable
    {
        protected FrontSizeTable(CcgSSTable* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal FrontSizeTable(ISubscribable subscriber, CcgSSTable* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class Unit
    {
        protected Unit(CcgSSUnit* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal Unit(ISubscribable subscriber, CcgSSUnit* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class Parameter
    {
        protected Parameter(CcgSSParam* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal Parameter(ISubscribable subscriber, CcgSSParam* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class HeightCategory
    {
        protected HeightCategory(ZennotiaHeightCat* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal HeightCategory(ISubscribable subscriber, ZennotiaHeightCat* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class BlockGroupTitleManager
    {
        protected BlockGroupTitleManager(CcgBlockGroupTitleManagerMain* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal BlockGroupTitleManager(ISubscribable subscriber, CcgBlockGroupTitleManagerMain* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class ExchangeMarkTitleManager
    {
        protected ExchangeMarkTitleManager(CcgExchangeMarkTitleManagerMain* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal ExchangeMarkTitleManager(ISubscribable subscriber, CcgExchangeMarkTitleManagerMain* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class FactorGroupTitleManager
    {
        protected FactorGroupTitleManager(CcgFactorGroupTitleManagerMain* scriptObj) : base((CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal FactorGroupTitleManager(ISubscribable subscriber, CcgFactorGroupTitleManagerMain* scriptObj) : base(subscriber, (CssObject*)scriptObj)
        {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

    public unsafe partial class BalanceGroupPrice
    {
        /// <summary>
        /// The pointer is widened only to ZennotiaSSBasicTradeRetailPrice*, the type the base
        /// constructor takes, while the reference call below widens it all the way to CssObject*.
        /// If that base constructor also takes a reference, the retained object holds one per
        /// level, as with LPageDetailsField.
        /// </summary>
        protected BalanceGroupPrice(ZennotiaSSBalanceGroupPrice* scriptObj) : base((ZennotiaSSBasicTradeRetailPrice*)scriptObj)
        {
            fScriptObj = scriptObj;
            CssObject.AddReference((CssObject*)scriptObj);
        }

        internal BalanceGroupPrice(ISubscribable subscriber, ZennotiaSSBalanceGroupPrice* scriptObj) : base(subscriber, (ZennotiaSSBasicTradeRetailPrice*)scriptObj)
        {
            fScriptObj = scriptObj;
            // Ends the subscriber path the same way as the other classes, with a new empty map and
            // no reference. Cleanup needs to see that map to skip RemoveReference for this level.
            fDependencies = new Dictionary<int, IDisposable>();
        }
    }

}
