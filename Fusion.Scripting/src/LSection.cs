using System;
using System.Runtime.ExceptionServices;

namespace Fusion.Scripting
{
	/// <summary>Represents a section within a layout.</summary>
	public partial class LSection : System.IDisposable, ISubscribable
	{
		/// <summary>Enumeration of available section positions.</summary>
		public enum EPosition
		{
			/// <summary>Use last field visible in script as a relative for this new field.</summary>
			LastFieldAdded = -1,
			/// Relative to the bottom left of the last field added.
			RelBL = 6,
			/// Relative to the bottom middle of the last field added.
			RelBM = 7,
			/// Relative to the bottom right of the last field added.
			RelBR = 8,
			/// Relative to the middle left of the last field added.
			RelML = 3,
			/// Relative to the middle of the last field added.
			RelMM = 4,
			/// Relative to the middle right of the last field added.
			RelMR = 5,
			/// Relative to the top left of the last field added.
			RelTL = 0,
			/// Relative to the top middle of the last field added.
			RelTM = 1,
			/// Relative to the top right of the last field added.
			RelTR = 2
		}

		/// <summary>
		/// fDependencies exists only when built through the subscriber constructor; with the
		/// protected one, Subscribe and Unsubscribe are no-ops.
		/// </summary>
		unsafe CssoLaySect *fScriptObj;
		System.Collections.Generic.Dictionary<int, System.IDisposable> fDependencies;
		ISubscribable fSubscriber;

		/// <summary>Constructor.</summary>
		protected unsafe LSection(CssoLaySect *scriptObj)
		{
			// Takes a native reference only when a pointer is supplied.
			fScriptObj = scriptObj;

			if (fScriptObj != null)
            {
				Module1.AddScriptObjRef((CssObject *)scriptObj);
			}
		}

		/// <summary>Constructor.</summary>
		internal unsafe LSection(ISubscribable subscriber, CssoLaySect *scriptObj)
		{
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			// Registers this section with its owner before its own dependency map exists, so the
			// owner sees it first.
			fSubscriber.Subscribe(this, (CssObject *)scriptObj);
			// Fields within this section subscribe into this map.
			fDependencies = new System.Collections.Generic.Dictionary<int, System.IDisposable>();
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Same Cleanup runs whichever way Dispose is reached.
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
		internal unsafe CssoLaySect *GetScriptObj()
		{
			return fScriptObj;
		}

		public virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (fDependencies != null)
			{
				// Pointer as int is the key, so each native object maps to one wrapper.
				int key = (int)scriptObj;

				// Duplicates are skipped rather than replacing the earlier wrapper.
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
				int key = (int)scriptObj;
				
				// Missing keys are ignored.
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
		}
		protected unsafe void SetScriptObj(CssoLaySect *scriptObj)
		{
			fScriptObj = scriptObj;
		}

	}
}
