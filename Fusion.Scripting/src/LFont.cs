/*
 * Wraps a native font script object in a managed IDisposable that other wrappers can subscribe to.
 * A wrapper adopts an existing native pointer in one of two ways: standalone, adding a native
 * reference, or as a child that registers with a parent ISubscribable. Subscribers are kept in a
 * dictionary keyed by native address.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a data block leaf font.</summary>
	public partial class LFont : System.IDisposable, ISubscribable
	{
		unsafe CssoFont *fScriptObj;
		/// <summary>
		/// Only the subscriber constructor sets this; otherwise Subscribe and Unsubscribe have no
		/// effect.
		/// </summary>
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>Constructor.</summary>
		protected unsafe LFont(CssoFont *scriptObj)
		{
			fScriptObj = scriptObj;

			if (fScriptObj != null)
            {
				// A null pointer is stored without adding a reference.
				Module1.AddScriptObjRef((CssObject *)scriptObj);
			}
		}

		/// <summary>Constructor.</summary>
		internal unsafe LFont(ISubscribable subscriber, CssoFont *scriptObj)
		{
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			// A null subscriber throws NullReferenceException; this path relies on the parent's
			// registration instead of adding a native reference.
			fSubscriber.Subscribe(this, (CssObject *)scriptObj);
			fDependencies = new System.Collections.Generic.Dictionary<int, System.IDisposable>();
		}

		/// <summary>
		/// Cleanup runs on both branches, and the false branch also suppresses finalization.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
			}
			else
			{
				Cleanup();
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		internal unsafe CssoFont *GetScriptObj()
		{
			return fScriptObj;
		}

		public virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (fDependencies != null)
			{
				// Duplicate addresses are ignored, so the first dependency registered under an
				// address wins.
				int key = (int)scriptObj;

				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
		}

		public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (fDependencies != null)
			{
				// The entry is found by address only, whatever dependency is passed.
				int key = (int)scriptObj;
				
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
		}
		protected unsafe void SetScriptObj(CssoFont *scriptObj)
		{
			fScriptObj = scriptObj;
		}

	}
}
