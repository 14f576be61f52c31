/*
 * Wraps a native CcgSSDLTColourList and records wrappers that depend on it. The public constructor
 * gets a new native object from New. The protected one adopts a pointer and takes a reference to
 * it, and the internal one registers this wrapper with a subscriber. Dispose and the finalizer
 * both lead to Dispose(bool), which runs Cleanup.
 */
using System;
using System.Collections.Generic;
using Fusion;

namespace Fusion.Scripting {
	public unsafe partial class DLTColourList : ISubscribable, IDisposable {

		#region Attributes(Private Data)

		private CcgSSDLTColourList* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		#endregion

		#region Constructors

		public DLTColourList() {
			fScriptObj = CcgSSDLTColourList.New();
		}

		/// <summary>
		/// A null pointer is accepted, and no reference is taken for it.
		/// </summary>
		protected DLTColourList(CcgSSDLTColourList*  scriptObj) {
			fScriptObj = scriptObj;
			if (fScriptObj != null) {
				scriptObj->Incref();
			}
		}

		/// <summary>
		/// Of these constructors only this one creates fDependencies, so only wrappers built here
		/// accept dependents of their own. subscriber must be non-null, because Subscribe is called
		/// on it.
		/// </summary>
		internal DLTColourList(ISubscribable subscriber, CcgSSDLTColourList* scriptObj)
		{
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			fSubscriber.Subscribe(this, (CssObject*)scriptObj);
			fDependencies = new Dictionary<int,IDisposable>();
		}

		~DLTColourList() {
			Dispose(false);
		}

		#endregion

		#region Destructor & Cleanup

		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				Cleanup();
			} else {
				Cleanup();
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Accessors

		internal CcgSSDLTColourList* GetScriptObj() {
			return fScriptObj;
		}

		#endregion

		#region ISubscribable Members

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj) {
			if (fDependencies != null) {
				Int32 key = (Int32)scriptObj;
				if (!fDependencies.ContainsKey(key)) {
					fDependencies.Add(key, dependency);
				}
			}
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj) {
			if (fDependencies != null) {
				Int32 key = (Int32)scriptObj;
				if (fDependencies.ContainsKey(key)) {
					fDependencies.Remove(key);
				}
			}
		}

		#endregion

		#region Mutators

		protected void SetScriptObj(CcgSSDLTColourList* scriptObj) {
			fScriptObj = scriptObj;
		}

		#endregion
	}
}
