/*
 * Binds a page details field wrapper to its native object on top of LTextField, which sits on
 * LLayField. Setting the pointer and disposing both walk the chain: first this class, then
 * LTextField, then LLayField.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Page details field class.</summary>
	public partial class LPageDetailsField : LTextField, System.IDisposable, ISubscribable
	{
		unsafe CssoPageDetailsField *fScriptObj;
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>
		/// Dispose runs this Cleanup, then LTextField.Dispose, which does its own Cleanup and then
		/// calls LLayField.Dispose.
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
		internal unsafe CssoPageDetailsField *GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// This hides the LTextField method, so the method that runs depends on the static type of
		/// the reference used in the call.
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
		/// Calling LTextField.SetScriptObj also sets the LLayField pointer and adds one native
		/// reference; this line then adds a second reference for the same native object.
		/// </summary>
		protected unsafe void SetScriptObj(CssoPageDetailsField *scriptObj)
		{
			SetScriptObj((CssoTextField *)scriptObj);
			Module1.AddScriptObjRef((CssObject *)scriptObj);
			fScriptObj = scriptObj;
		}

	}
}
