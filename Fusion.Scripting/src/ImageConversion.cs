using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class ImageConversion : ISubscribable, IDisposable
	{
		#region ISubscribable members
        /// <summary>
        /// Adds a dependency keyed by its native pointer. A repeated pointer keeps the first
        /// wrapper, and nothing is added when no table exists.
        /// </summary>
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // Narrowing the pointer to int means pointers that match in their low 32 bits
                // collide.
                int scriptObj2 = (int)scriptObj;
                if (!fDependencies.ContainsKey(scriptObj2))
                {
                    fDependencies.Add(scriptObj2, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer alone, and the dependency argument is not compared. Keys that are not
        /// registered are ignored.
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
		private unsafe CssImageConversion* fScriptObj;
		/// <summary>
		/// Created only by the subscriber-based constructor.
		/// </summary>
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe ImageConversion()
		{
			// Reserves a 48-byte native block for the converter object.
			CssImageConversion* temp = (CssImageConversion*)UnmanagedLibrary.utBaseAllocPtr(48ul);
			bool isExceptionHandling = false;
			CssImageConversion* object2;
			// The finally block frees the block only if creation threw before the flag was set.
			try {
				if ((IntPtr)((void*)temp) != System.IntPtr.Zero) {
					object2 = UnmanagedLibrary.CreateCssImageConversion(temp);
					isExceptionHandling = true;
				} else {
					// A failed allocation leaves a null native object.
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
		/// Adds a native reference for non-null objects, so the wrapper owns a share of the object.
		/// </summary>
		protected unsafe ImageConversion(CssImageConversion* scriptObj)
		{
			fScriptObj = scriptObj;
			if ((IntPtr)((void*)fScriptObj) != System.IntPtr.Zero) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		/// <summary>
		/// Subscribes to the parent first, then creates this wrapper's own table. No reference is
		/// added on this path.
		/// </summary>
		internal unsafe ImageConversion(ISubscribable subscriber, CssImageConversion* scriptObj) {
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

		internal unsafe CssImageConversion* GetScriptObj ( )
		{
			return this.fScriptObj;
		}
		
		/// <summary>
		/// Swaps the pointer with no change to the reference count.
		/// </summary>
		protected unsafe void SetScriptObj(CssImageConversion* scriptObj) {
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
