/*
 * Binds a LinkList subtype to a native CcgSSLLSidePanel. SetScriptObj passes the pointer to
 * LinkList as CcgSSLLBase, then calls Incref and keeps the typed pointer for GetScriptObj.
 * Subscribe and Unsubscribe track dependents in a map keyed by native pointer cast to Int32.
 * Dispose runs Cleanup before the LinkList Dispose.
 */
using System;
using System.Collections.Generic;
using Fusion;

namespace Fusion.Scripting {
	public unsafe partial class LLSidePanel : LinkList, ISubscribable, IDisposable {
		#region Attributes(Private Data)

		private CcgSSLLSidePanel* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		#endregion

		#region Destructor & Cleanup

		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					Cleanup();
				} finally {
					base.Dispose(true);
				}
			} else {
				try {
					Cleanup();
					GC.SuppressFinalize(this);
				} finally {
					base.Dispose(false);
				}
			}
		}

		#endregion

		#region Accessors

		internal CcgSSLLSidePanel* GetScriptObj() {
			return fScriptObj;
		}

		#endregion

		#region ISubscribable Members

		public new virtual void Subscribe(IDisposable dependency, CssObject* scriptObj) {
			if (fDependencies != null) {
				Int32 key = (Int32)scriptObj;
				if (!fDependencies.ContainsKey(key)) {
					fDependencies.Add(key, dependency);
				}
			}
		}

		public new virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj) {
			if (fDependencies != null) {
				Int32 key = (Int32)scriptObj;
				if (fDependencies.ContainsKey(key)) {
					fDependencies.Remove(key);
				}
			}
		}

		#endregion

		#region Mutators

		/// <summary>
		/// scriptObj must be non-null. Unlike the LinkList constructor, nothing here checks it
		/// before calling Incref.
		/// </summary>
		protected void SetScriptObj(CcgSSLLSidePanel* scriptObj) {
			base.SetScriptObj((CcgSSLLBase*)scriptObj); 
			scriptObj->Incref();
			fScriptObj = scriptObj;
		}

		#endregion
	}
}
