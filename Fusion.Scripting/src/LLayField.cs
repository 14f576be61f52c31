/*
 * Base wrapper for layout fields that holds the native lay-field pointer and a subscription
 * dictionary. Derived field classes route their typed pointers into SetScriptObj here and call
 * this Dispose last from a finally block. Children register with it under their native address.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Rpresents a parent layout field class.</summary>
	public partial class LLayField : System.IDisposable, ISubscribable
	{
		unsafe CssoLayField *fScriptObj;
		/// <summary>
		/// This is non-null only after the subscriber constructor runs, and subscription calls are
		/// no-ops until then.
		/// </summary>
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>Constructor.</summary>
		protected unsafe LLayField(CssoLayField *scriptObj)
		{
			fScriptObj = scriptObj;

			if (fScriptObj != null)
            {
				// Only a non-null pointer gets a native reference.
				Module1.AddScriptObjRef((CssObject *)scriptObj);
			}
		}

		/// <summary>Constructor.</summary>
		internal unsafe LLayField(ISubscribable subscriber, CssoLayField *scriptObj)
		{
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			// Registration with the parent comes before the dictionary is created, and a null
			// subscriber throws at this point.
			fSubscriber.Subscribe(this, (CssObject *)scriptObj);
			fDependencies = new System.Collections.Generic.Dictionary<int, System.IDisposable>();
		}

		/// <summary>
		/// Derived field classes reach this method through base.Dispose after their own Cleanup.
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
				// Finalization is suppressed here as well as in the public Dispose.
				Cleanup();
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		internal unsafe CssoLayField *GetScriptObj()
		{
			return fScriptObj;
		}

		public virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (fDependencies != null)
			{
				// The address cast to int is the key, and a repeated address is ignored.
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
				// Lookup uses only the address; the dependency argument plays no part.
				int key = (int)scriptObj;
				
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
		}
		/// <summary>
		/// Unlike the derived versions, this method only stores the pointer and adds no native
		/// reference.
		/// </summary>
		protected unsafe void SetScriptObj(CssoLayField *scriptObj)
		{
			fScriptObj = scriptObj;
		}

	}
}
