using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class ResourceStrings : ISubscribable, IDisposable
	{
		#region ISubscribable members
        /// <summary>
        /// Adds a dependency keyed by its native pointer. A duplicate pointer keeps the first
        /// entry, and with no table the call does nothing.
        /// </summary>
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // The pointer-to-int cast keeps only 32 bits, so keys can collide.
                int scriptObj2 = (int)scriptObj;
                if (!fDependencies.ContainsKey(scriptObj2))
                {
                    fDependencies.Add(scriptObj2, dependency);
                }
            }
        }

        /// <summary>
        /// Removes by pointer only, and the dependency argument is not checked. Absent keys are
        /// ignored.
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
		private unsafe CssTranslationFile* fScriptObj;
		/// <summary>
		/// Only the subscriber-based constructor creates this table.
		/// </summary>
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe ResourceStrings()
		{
			// The translation file object takes a 384-byte native block.
			CssTranslationFile* temp = (CssTranslationFile*)UnmanagedLibrary.utBaseAllocPtr(384ul);
			bool isExceptionHandling = false;
			CssTranslationFile* object2;
			// The finally block frees the block only when construction threw before the flag was
			// set.
			try {
				if ((IntPtr)((void*)temp) != System.IntPtr.Zero) {
					object2 = UnmanagedLibrary.CreateCssTranslationFile(temp);
					isExceptionHandling = true;
				} else {
					// Allocation failure leaves a null native object and raises no error.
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
		/// Takes its own native reference when the pointer is non-null.
		/// </summary>
		protected unsafe ResourceStrings(CssTranslationFile* scriptObj)
		{
			fScriptObj = scriptObj;
			if ((IntPtr)((void*)fScriptObj) != System.IntPtr.Zero) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		/// <summary>
		/// Registers with the parent first, then creates the table. No native reference is added
		/// here.
		/// </summary>
		internal unsafe ResourceStrings(ISubscribable subscriber, CssTranslationFile* scriptObj) {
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

		internal unsafe CssTranslationFile* GetScriptObj ( )
		{
			return this.fScriptObj;
		}
		
		/// <summary>
		/// Reassigns the pointer without touching reference counts.
		/// </summary>
		protected unsafe void SetScriptObj(CssTranslationFile* scriptObj) {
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
