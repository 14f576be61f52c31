/*
 * Managed wrapper for a native graphic view field, layered on LLayField. It keeps its own typed
 * native pointer next to the base one, plus a table of dependants keyed by native pointer that
 * children join and leave through Subscribe and Unsubscribe. SetScriptObj attaches a native object
 * at both levels, so the two pointers stay in step. Disposal runs Cleanup before the base
 * disposal.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Collections.Generic;

namespace Fusion.Scripting
{
    /// <summary>
    ///   Class describing generic graphics field.
    /// </summary>
    public partial class LGraphicViewField : LLayField, ISubscribable, System.IDisposable
    {
        #region Private implementation

        // Native object
        private unsafe CffSSGraphicViewField* fScriptObj = null;

        // Object dependencies
        private Dictionary<int, IDisposable> fDependencies = null;

        // Parent dependency
        private ISubscribable fSubscriber = null;
        #endregion

        #region Public methods

        internal unsafe CffSSGraphicViewField* GetScriptObj()
        {
            return fScriptObj;
        }

        public virtual unsafe void Subscribe(System.IDisposable dependency,
                                             CssObject* scriptObj)
        {
            // While the table is null, subscriptions are ignored without error, and a pointer
            // already present keeps its first dependant.
            if (null != fDependencies)
            {
                // The pointer value, cast to int, is the key, so the same native object always
                // maps to the same entry.
                int key = (int)scriptObj;

                if (!fDependencies.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        public virtual unsafe void Unsubscribe(System.IDisposable dependency,
                                               CssObject* scriptObj)
        {
            if (null != fDependencies)
            {
                int key = (int)scriptObj;

                // Unknown pointers are ignored, so unsubscribing twice has no further effect.
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }

        /// <summary>
        /// Sets the base pointer first, then calls Module1.dxg on the new object, and only then
        /// stores it here, so both levels refer to the same native object.
        /// </summary>
        protected unsafe void SetScriptObj(CffSSGraphicViewField* scriptObj)
        {
            base.SetScriptObj((CssoLayField*)scriptObj);

            Module1.dxg((CssObject*)scriptObj);
            fScriptObj = scriptObj;
        }

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Same order as the disposing branch: Cleanup first, then the base disposal in the
                // finally block.
                try
                {
                    Cleanup();
                    GC.SuppressFinalize(this);
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion
    }
}
