using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class PrefList : ISubscribable, IDisposable
	{
		#region ISubscribable members
        /// <summary>
        /// Adds a dependency keyed by its native pointer. The first wrapper for a pointer wins, and
        /// nothing is added without a table.
        /// </summary>
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // Truncating the pointer to int can make different objects share a key.
                int scriptObj2 = (int)scriptObj;
                if (!fDependencies.ContainsKey(scriptObj2))
                {
                    fDependencies.Add(scriptObj2, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer key only. Unknown keys are ignored.
        /// </summary>
        public unsafe virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                int scriptObj2 = (int)scriptObj;
                if (fDependencies.ContainsKey(scriptObj2))
                {
                    fDependencies.Remove(scriptObj2);
                }
            }
        }
		#endregion

		#region Class Attributes
		private unsafe CssPrefList* fScriptObj;
		/// <summary>
		/// Created only by the subscriber-based constructor.
		/// </summary>
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe PrefList()
		{
			// The preference list takes a 64-byte native block, constructed in place.
			CssPrefList* temp = (CssPrefList*)UnmanagedLibrary.utBaseAllocPtr(64ul);
			bool isExceptionHandling = false;
			CssPrefList* object2;
			// The raw block is released only if construction throws.
			try {
				if ((IntPtr)((void*)temp) != System.IntPtr.Zero) {
					object2 = UnmanagedLibrary.CreateCssPrefList(temp);
					isExceptionHandling = true;
				} else {
					// A null allocation leaves the wrapper holding null.
					object2 = null;
					isExceptionHandling = true;
				}
			} finally {
				if (!isExceptionHandling) {
					UnmanagedLibrary.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&UnmanagedLibrary.DeleteObject), (void*)temp);
				}
			}
			fScriptObj = object2;
		}

		/// <summary>
		/// Adds a native reference for a non-null pointer.
		/// </summary>
		protected unsafe PrefList(CssPrefList* scriptObj)
		{
			fScriptObj = scriptObj;
			if ((IntPtr)((void*)fScriptObj) != System.IntPtr.Zero) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		/// <summary>
		/// Subscribes to the parent before this wrapper's table exists. No reference is taken on
		/// this path.
		/// </summary>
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
		
		/// <summary>
		/// Pointer swap with no reference-count change.
		/// </summary>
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
