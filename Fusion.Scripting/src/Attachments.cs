/*
 * Wraps a native attachments script object in a managed IDisposable that also acts as a
 * subscription hub for child wrappers. An instance gets its native object in one of three ways: it
 * allocates and constructs a fresh one, it adopts an existing one and adds a reference, or it
 * registers as a child with a parent ISubscribable. Children register under their native address
 * and stay in the dictionary until Unsubscribe removes them.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a collection of layout objects.</summary>
	public partial class Attachments : System.IDisposable, ISubscribable
	{
		unsafe CssAttachmentsObj *fScriptObj;
		/// <summary>
		/// Only the subscriber constructor creates this dictionary, so Subscribe and Unsubscribe do
		/// nothing on instances built by the other two constructors.
		/// </summary>
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>Default constructor.</summary>
		public unsafe Attachments()
		{
			// If the allocation returns null, fScriptObj stays null and no native construction is
			// attempted.
			CssAttachmentsObj *pobj = (CssAttachmentsObj *)Module1.utBaseAllocPtr((uint)sizeof(CssAttachmentsObj));
			fScriptObj = pobj != null ? Module1.ConstructAttachmentsObj(pobj) : null;
		}

		/// <summary>Constructor.</summary>
		protected unsafe Attachments(CssAttachmentsObj *scriptObj)
		{
			fScriptObj = scriptObj;

			if (fScriptObj != null)
            {
				// A null pointer is adopted as-is and no reference is added for it.
				Module1.AddScriptObjRef((CssObject *)scriptObj);
			}
		}

		/// <summary>Constructor.</summary>
		internal unsafe Attachments(ISubscribable subscriber, CssAttachmentsObj *scriptObj)
		{
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			// This runs before fDependencies is created, and a null subscriber throws
			// NullReferenceException here; unlike the protected constructor, no native reference
			// is added.
			fSubscriber.Subscribe(this, (CssObject *)scriptObj);
			fDependencies = new System.Collections.Generic.Dictionary<int, System.IDisposable>();
		}

		/// <summary>
		/// Cleanup runs on both paths; only the false path also suppresses finalization itself.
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
			// Suppresses finalization after the release so the object is not finalized afterwards.
			GC.SuppressFinalize(this);
		}
		internal unsafe CssAttachmentsObj *GetScriptObj()
		{
			return fScriptObj;
		}

		public virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (fDependencies != null)
			{
				// The native address cast to int is the key; a second Subscribe with the same
				// address keeps the first dependency and drops the new one.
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
				// Removal goes by address alone, and the dependency argument is not compared.
				int key = (int)scriptObj;
				
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
		}
		protected unsafe void SetScriptObj(CssAttachmentsObj *scriptObj)
		{
			fScriptObj = scriptObj;
		}

	}
}
