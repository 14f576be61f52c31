/*
 * Binds a box field wrapper to its native object on top of LLayField. SetScriptObj passes the
 * pointer down to the base as a lay field and keeps the typed copy here, and Dispose releases this
 * level before handing off to the base.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a layout box field.</summary>
	public partial class LBoxField : LLayField, System.IDisposable, ISubscribable
	{
		unsafe CssoBoxField *fScriptObj;
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>
		/// The base release is in finally, so it runs even when Cleanup throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try 
				{
					Cleanup();
					GC.SuppressFinalize(this);
				} 
				finally 
				{
					base.Dispose(disposing: false);
				}
			}
		}
		internal unsafe CssoBoxField *GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Because this uses new rather than override, a call made through an LLayField variable
		/// runs the base method, while a call made through ISubscribable runs this one.
		/// </summary>
		public new virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (fDependencies != null)
			{
				int key = (int)scriptObj;

				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
		}

		public new virtual unsafe void Unsubscribe(IDisposable dependency, CssObject *scriptObj)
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
		/// <summary>
		/// Order: the base pointer is set, one native reference is added for this level, and then
		/// the typed pointer is stored.
		/// </summary>
		protected unsafe void SetScriptObj(CssoBoxField *scriptObj)
		{
			SetScriptObj((CssoLayField *)scriptObj);
			Module1.AddScriptObjRef((CssObject *)scriptObj);
			fScriptObj = scriptObj;
		}

	}
}
