/*
 * Wraps a native CssTranslationFile behind a managed, disposable object that can also parent other
 * wrappers. It can be created fresh by allocating and building the native object, adopted from a
 * pointer with an added reference, or attached under a subscriber. The subscriber route is the
 * only one here that creates the dependency dictionary. Dispose in either mode reaches Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class ResourceStrings : ISubscribable, IDisposable
	{
		#region ISubscribable members
        public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
        {
            if (fDependencies != null)
            {
                // Each native address maps to one dependent, and the first one registered wins on
                // a repeat.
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
		private unsafe CssTranslationFile* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		#endregion

		#region Class Methods
		public unsafe ResourceStrings()
		{
			// Asks for 384 bytes, a much larger block than the other wrappers here request, and
			// hands it to CreateCssTranslationFile. A null block gives a null pointer with no
			// error.
			CssTranslationFile* memory = (CssTranslationFile*)UnmanagedLibrary.utBaseAllocPtr(384ul);
			bool constructed = false;
			CssTranslationFile* scriptObj;
			try {
				if (memory != null) {
					scriptObj = UnmanagedLibrary.CreateCssTranslationFile(memory);
					constructed = true;
				} else {
					scriptObj = null;
					constructed = true;
				}
			} finally {
				// The flag is still false only if CreateCssTranslationFile threw; the block is
				// then freed via ___CxxCallUnwindDelDtor and DeleteObject, and the constructor
				// fails with that exception.
				if (!constructed) {
					UnmanagedLibrary.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&UnmanagedLibrary.DeleteObject), memory);
				}
			}
			fScriptObj = scriptObj;
		}

		protected unsafe ResourceStrings(CssTranslationFile* scriptObj)
		{
			fScriptObj = scriptObj;
			if (fScriptObj != null) {
				UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
			}
		}
		
		internal unsafe ResourceStrings(ISubscribable subscriber, CssTranslationFile* scriptObj) {
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			fSubscriber.Subscribe(this, (CssObject*)scriptObj);
			// Created last, so the table starts empty once the parent has recorded this wrapper.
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
		/// Replaces the pointer without touching references or any subscription held under the old
		/// one.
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
