/*
 * Holds a native CssPrefList for managed callers and keeps dependents keyed by native pointer so
 * it can act as their ISubscribable parent. The public constructor allocates and builds the list.
 * Wrapping an existing pointer adds a reference. Construction under a subscriber registers with
 * the parent and creates the dependency table. Both Dispose paths run Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class PrefList : ISubscribable, IDisposable
	{
		#region ISubscribable members
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                int key = (int)scriptObj;
                if (!fDependencies.ContainsKey(key))
                {
                    fDependencies.Add(key, dependency);
                }
            }
        }

        public unsafe virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // Removal is by pointer only; unsubscribing a pointer that was never added changes
                // nothing.
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }
		#endregion

		#region Class Attributes
		private unsafe CssPrefList* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe PrefList()
		{
			// Requests 64 bytes and passes them to CreateCssPrefList. A null block skips
			// construction and leaves the pointer null.
			CssPrefList* memory = (CssPrefList*)UnmanagedLibrary.utBaseAllocPtr(64ul);
			bool constructed = false;
			CssPrefList* scriptObj;
			try {
				if (memory != null) {
					scriptObj = UnmanagedLibrary.CreateCssPrefList(memory);
					constructed = true;
				} else {
					scriptObj = null;
					constructed = true;
				}
			} finally {
				// Only a throwing CreateCssPrefList leaves the flag false, and in that case the
				// block is released through ___CxxCallUnwindDelDtor with DeleteObject while the
				// exception propagates.
				if (!constructed) {
					UnmanagedLibrary.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&UnmanagedLibrary.DeleteObject), memory);
				}
			}
			// Objects made here have no dependency table, so Subscribe and Unsubscribe on them do
			// nothing.
			fScriptObj = scriptObj;
		}

		protected unsafe PrefList(CssPrefList* scriptObj)
		{
			fScriptObj = scriptObj;
			if (fScriptObj != null) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		internal unsafe PrefList(ISubscribable subscriber, CssPrefList* scriptObj) {
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			fSubscriber.Subscribe(this, (CssObject*)scriptObj);
			fDependencies = new Dictionary<int, IDisposable>();
		}

		private void OnDispose ( )
		{
			this.Cleanup ( );
		}

		private void OnFinalize ( )
		{
			this.Cleanup ( );
			GC.SuppressFinalize ( this );
		}

		internal unsafe CssPrefList* GetScriptObj ( )
		{
			return this.fScriptObj;
		}
		
		protected unsafe void SetScriptObj(CssPrefList* scriptObj) {
			fScriptObj = scriptObj;
		}

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.OnDispose();
                return;
            }
            // The non-disposing path; OnFinalize adds GC.SuppressFinalize after Cleanup.
            this.OnFinalize();
        }

		public void Dispose ( )
		{
			this.Dispose ( true );
			GC.SuppressFinalize ( this );
		}
		#endregion
	}
}
