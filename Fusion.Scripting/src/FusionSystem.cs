/*
 * Gives managed code a CssSystem it can create directly, wrap from an existing pointer, or attach
 * under a parent subscriber. The public constructor allocates native memory and builds the object
 * in it. The pointer-taking constructor adds a native reference. The subscriber constructor
 * registers with the parent and creates the dependency table that Subscribe and Unsubscribe
 * maintain. Disposal ends in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class FusionSystem : ISubscribable, IDisposable
	{
		#region ISubscribable members
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The native address, cast to int, is the key; a duplicate key leaves the existing
                // entry untouched.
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
                int key = (int)scriptObj;
                if (fDependencies.ContainsKey(key))
                {
                    fDependencies.Remove(key);
                }
            }
        }
		#endregion

		#region Class Attributes
		private unsafe CssSystem* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe FusionSystem()
		{
			// Requests a 48-byte native block. If the block comes back null, CreateCssSystem is
			// skipped and the wrapper holds null.
			CssSystem* memory = (CssSystem*)UnmanagedLibrary.utBaseAllocPtr(48ul);
			bool constructed = false;
			CssSystem* scriptObj;
			try {
				if (memory != null) {
					scriptObj = UnmanagedLibrary.CreateCssSystem(memory);
					// The flag is set only after CreateCssSystem returns. If that call throws, the
					// finally block frees the block through ___CxxCallUnwindDelDtor with
					// DeleteObject, and the exception still propagates.
					constructed = true;
				} else {
					scriptObj = null;
					constructed = true;
				}
			} finally {
				if (!constructed) {
					UnmanagedLibrary.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&UnmanagedLibrary.DeleteObject), memory);
				}
			}
			// This path leaves fDependencies null and calls no AddReference.
			fScriptObj = scriptObj;
		}

		protected unsafe FusionSystem(CssSystem* scriptObj)
		{
			fScriptObj = scriptObj;
			if (fScriptObj != null) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		internal unsafe FusionSystem(ISubscribable subscriber, CssSystem* scriptObj) {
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

		internal unsafe CssSystem* GetScriptObj ( )
		{
			return this.fScriptObj;
		}
		
		protected unsafe void SetScriptObj(CssSystem* scriptObj) {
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
