/*
 * Binds a bitmap field wrapper to its native object on top of LLayField. SetScriptObj hands the
 * same pointer to the base as a lay field before keeping the typed pointer, and Dispose releases
 * this class before the base.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a bitmap layout field.</summary>
	public partial class LBitMapField : LLayField, System.IDisposable, ISubscribable
	{
		unsafe CssoBitMapField *fScriptObj;
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>
		/// base.Dispose sits in finally, so the LLayField release still runs if Cleanup throws.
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
		internal unsafe CssoBitMapField *GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// This hides the LLayField method: calls through an LLayField reference reach the base
		/// version, while calls through ISubscribable reach this one because the interface is
		/// re-listed.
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
		/// The base field gets the same native object first; this class then adds its own reference
		/// and keeps the typed pointer.
		/// </summary>
		protected unsafe void SetScriptObj(CssoBitMapField *scriptObj)
		{
			SetScriptObj((CssoLayField*)scriptObj);
			Module1.AddScriptObjRef((CssObject *)scriptObj);
			fScriptObj = scriptObj;
		}

	}
}
