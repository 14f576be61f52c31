using System; 
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;

namespace Fusion.Scripting
{
	public partial class ProgressDialog : ISubscribable, IDisposable
	{
		#region Private implementation

        // Native object
        private unsafe CffSSProgressBar*  fScriptObj = null;
		
        // Object dependencies
        private Dictionary<int, IDisposable> fDependencies = null;		

        // Parent dependency
        private ISubscribable fSubscriber = null;

		#endregion

		/// <summary>
		/// Constructs the <see cref="ProgressDialog"/> class.
		/// </summary>
		/// <param name="scriptObj">Script pointer</param>
		protected unsafe ProgressDialog(CffSSProgressBar*  scriptObj)
		{
			// The protected constructor leaves fDependencies null, so Subscribe and Unsubscribe do
			// nothing on such an instance.
			fScriptObj = scriptObj;

			// dxg is only called for a non-null pointer.
			if (null != fScriptObj)
			{
				Module1.dxg((CssObject*)fScriptObj);
			}
		}

		/// <summary>
		/// Constructs the <see cref="ProgressDialog"/> class.
		/// </summary>
		/// <param name="subscriber">Object containing this object.</param>
		/// <param name="scriptObj">Script pointer</param>
		internal unsafe ProgressDialog(ISubscribable subscriber,
		                               CffSSProgressBar*  scriptObj)
		{
			fScriptObj = scriptObj;

			fSubscriber = subscriber;

			// The parent is told about this object before the dependency table exists, so the
			// parent must not call back into this object's Subscribe.
			subscriber.Subscribe(this, (CssObject*)scriptObj);

			// Only instances built through this constructor can hold dependencies.
			fDependencies = new Dictionary<int,IDisposable>();
		}

		//Support class to cause the destructor to be called
		~ProgressDialog()
		{
			Dispose( false );
		}

		//Support class to deterministically cause the finalizer to be called
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

        internal unsafe CffSSProgressBar* GetScriptObj()
        {
        return fScriptObj;
        }

        public virtual unsafe void Subscribe(IDisposable dependency,
		                                     CssObject* scriptObj)
		{
			if (null != fDependencies)
			{
				int key = (int)scriptObj;

				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
		}

		public virtual unsafe void Unsubscribe(IDisposable dependency,
		                                       CssObject* scriptObj)
		{
			if (null != fDependencies)
			{
				int key = (int)scriptObj;

				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
		}

        protected unsafe void SetScriptObj(CffSSProgressBar* scriptObj)
        {
                 // Unlike the constructor, this does not pass the new pointer to dxg.
                 fScriptObj = scriptObj;
        }

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose( [MarshalAs( UnmanagedType.U1)] bool disposing )
		{
			// Both branches run Cleanup, so Cleanup is reached from Dispose and from the finaliser
			// alike.
			if (disposing)
			{
				Cleanup();
			}
			else
			{
				Cleanup();
				GC.SuppressFinalize( this );
			}
		}
	}
}
