/*
 * Binds a text field wrapper to its native object on top of LLayField and serves as the base of
 * LPageDetailsField. Its SetScriptObj and Dispose pass the same native object and the release down
 * to LLayField.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a text field.</summary>
	public partial class LTextField : LLayField, System.IDisposable, ISubscribable
	{
		unsafe CssoTextField *fScriptObj;
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>
		/// The LLayField release is placed in finally so it survives a throwing Cleanup.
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
		internal unsafe CssoTextField *GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Since this uses new, a caller holding an LLayField reference gets the base method
		/// instead.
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
		/// LPageDetailsField calls this method too, so for a page details field this reference is
		/// one of two added for the same object.
		/// </summary>
		protected unsafe void SetScriptObj(CssoTextField *scriptObj)
		{
			SetScriptObj((CssoLayField *)scriptObj);
			Module1.AddScriptObjRef((CssObject *)scriptObj);
			fScriptObj = scriptObj;
		}

	}
}
