/*
 * Binds a table field wrapper to its native object on top of LLayField. SetScriptObj shares the
 * native pointer with the base, and Dispose releases this class and then, in a finally block, the
 * base.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a layout table field.</summary>
	public partial class LTableField : LLayField, System.IDisposable, ISubscribable
	{
		unsafe CssoTableField *fScriptObj;
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>
		/// The finally block ensures the LLayField release happens even if Cleanup fails.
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
		internal unsafe CssoTableField *GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Hides the base Subscribe: an LLayField-typed reference reaches the base, while an
		/// ISubscribable reference reaches this one.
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
		/// Sets the base lay-field pointer, adds one reference for this level, and then stores the
		/// typed pointer.
		/// </summary>
		protected unsafe void SetScriptObj(CssoTableField *scriptObj)
		{
			SetScriptObj((CssoLayField *)scriptObj);
			Module1.AddScriptObjRef((CssObject *)scriptObj);
			fScriptObj = scriptObj;
		}

	}
}
