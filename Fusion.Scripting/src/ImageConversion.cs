/*
 * Exposes a native CssImageConversion to managed code as a disposable wrapper that doubles as a
 * subscription parent. There are three ways in. The public constructor allocates and builds the
 * native object. The protected one adopts a pointer and adds a reference. The internal one
 * registers under a parent and opens a dependency table. All disposal ends in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class ImageConversion : ISubscribable, IDisposable
	{
		#region ISubscribable members
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // Keyed by the native address converted to int; repeating a pointer adds nothing.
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
                // The dependency argument plays no part here; any entry under this pointer's key
                // is removed, and a missing key is ignored.
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }
		#endregion

		#region Class Attributes
		private unsafe CssImageConversion* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe ImageConversion()
		{
			// Asks for a 48-byte block, which CreateCssImageConversion turns into the returned
			// object. On a null block the constructor completes with a null pointer.
			CssImageConversion* memory = (CssImageConversion*)UnmanagedLibrary.utBaseAllocPtr(48ul);
			bool constructed = false;
			CssImageConversion* scriptObj;
			try {
				if (memory != null) {
					scriptObj = UnmanagedLibrary.CreateCssImageConversion(memory);
					constructed = true;
				} else {
					scriptObj = null;
					constructed = true;
				}
			} finally {
				// Runs only if CreateCssImageConversion threw before the flag was set.
				// DeleteObject, invoked through ___CxxCallUnwindDelDtor, then frees the block and
				// the exception continues.
				if (!constructed) {
					UnmanagedLibrary.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&UnmanagedLibrary.DeleteObject), memory);
				}
			}
			fScriptObj = scriptObj;
		}

		protected unsafe ImageConversion(CssImageConversion* scriptObj)
		{
			fScriptObj = scriptObj;
			if (fScriptObj != null) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		/// <summary>
		/// Subscribes itself to the parent without adding a native reference, unlike the protected
		/// constructor.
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
