/*
 * Wraps a native CssImage, which managed code can create outright, adopt from a pointer with an
 * added reference, or attach beneath a parent subscriber. Only the subscriber route creates
 * fDependencies, the table Subscribe and Unsubscribe use to track child wrappers by native
 * address. Cleanup is the common end of both Dispose paths.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class Image : ISubscribable, IDisposable
	{
		#region ISubscribable members
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // An existing key makes Subscribe a no-op, so the first dependent registered for a
                // native object stays.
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
		private unsafe CssImage* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe Image()
		{
			// Requests 104 bytes and passes them to CreateCssImage. A null block yields a null
			// wrapper rather than an exception.
			CssImage* memory = (CssImage*)UnmanagedLibrary.utBaseAllocPtr(104ul);
			bool constructed = false;
			CssImage* scriptObj;
			try {
				if (memory != null) {
					scriptObj = UnmanagedLibrary.CreateCssImage(memory);
					constructed = true;
				} else {
					scriptObj = null;
					constructed = true;
				}
			} finally {
				// The flag stays false only when CreateCssImage throws; the block is then released
				// with DeleteObject through ___CxxCallUnwindDelDtor before the exception leaves
				// the constructor.
				if (!constructed) {
					UnmanagedLibrary.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&UnmanagedLibrary.DeleteObject), memory);
				}
			}
			// No AddReference here, and fDependencies stays null, so Subscribe ignores children of
			// an image made this way.
			fScriptObj = scriptObj;
		}

		protected unsafe Image(CssImage* scriptObj)
		{
			fScriptObj = scriptObj;
			if (fScriptObj != null) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		internal unsafe Image(ISubscribable subscriber, CssImage* scriptObj) {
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

		internal unsafe CssImage* GetScriptObj ( )
		{
			return this.fScriptObj;
		}
		
		protected unsafe void SetScriptObj(CssImage* scriptObj) {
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
