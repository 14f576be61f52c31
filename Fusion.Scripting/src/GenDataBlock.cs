/*
 * Wraps a native general-purpose data block script object in a managed IDisposable and lets child
 * wrappers register with it. The object is built in one of three ways: from a newly allocated and
 * constructed native block, by adopting an existing pointer with an added reference, or as a child
 * that announces itself to a parent ISubscribable. Registered dependencies are kept in a
 * dictionary keyed by their native address.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a general purpose data block.</summary>
	public partial class GenDataBlock : System.IDisposable, ISubscribable
	{
		unsafe CssGenDataBlock *fScriptObj;
		/// <summary>
		/// This is created only by the subscriber constructor; on any other instance it stays null,
		/// and subscription calls are ignored.
		/// </summary>
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>Default constructor.</summary>
		public unsafe GenDataBlock()
		{
			CssGenDataBlock *pobj = (CssGenDataBlock *)Module1.utBaseAllocPtr((uint)sizeof(CssGenDataBlock));
			// A failed allocation leaves fScriptObj null without calling the constructor function.
			fScriptObj = pobj != null ? Module1.ConstructGenDataBlock(pobj) : null;
		}

		/// <summary>Constructor.</summary>
		protected unsafe GenDataBlock(CssGenDataBlock *scriptObj)
		{
			fScriptObj = scriptObj;

			if (fScriptObj != null)
            {
				// The reference is taken only for a non-null pointer.
				Module1.AddScriptObjRef((CssObject *)scriptObj);
			}
		}

		/// <summary>Constructor.</summary>
		internal unsafe GenDataBlock(ISubscribable subscriber, CssGenDataBlock *scriptObj)
		{
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			// The parent is told about this wrapper before this wrapper's own dictionary exists,
			// and a null subscriber throws here; no native reference is added on this path.
			fSubscriber.Subscribe(this, (CssObject *)scriptObj);
			fDependencies = new System.Collections.Generic.Dictionary<int, System.IDisposable>();
		}

		/// <summary>
		/// Both branches call Cleanup; the false branch additionally suppresses finalization.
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
		internal unsafe CssGenDataBlock *GetScriptObj()
		{
			return fScriptObj;
		}

		public virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (fDependencies != null)
			{
				// The key is the native address cast to int; if that key is already present, the
				// call is ignored and the earlier dependency is kept.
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
				// Only the address is used to find the entry to remove; the dependency passed in
				// is not checked.
				int key = (int)scriptObj;
				
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
		}
		protected unsafe void SetScriptObj(CssGenDataBlock *scriptObj)
		{
			fScriptObj = scriptObj;
		}

	}
}
