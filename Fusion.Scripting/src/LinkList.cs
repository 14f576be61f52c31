/*
 * Base wrapper for native linked-list objects held as CcgSSLLBase. LLBlock, LLBlockItemDef,
 * LLByType, LLComponent, LLSidePanel and LLUnitName derive from it. The protected constructor
 * adopts a pointer and takes a native reference, while the internal one registers the new wrapper
 * with a subscriber and creates the dependency map. Dispose and the finalizer both route to
 * Dispose(bool), which runs Cleanup.
 */
using System;
using System.Collections.Generic;
using Fusion;

namespace Fusion.Scripting {
	public unsafe partial class LinkList : ISubscribable, IDisposable {

		#region Attributes(Private Data)

		private CcgSSLLBase* fScriptObj;
		private Dictionary<int, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		#endregion

		#region Constructors

		protected LinkList(CcgSSLLBase*  scriptObj) {
			fScriptObj = scriptObj;
			if (fScriptObj != null) {
				scriptObj->Incref();
			}
		}

		/// <summary>
		/// Takes no reference on scriptObj. subscriber must be non-null, and its Subscribe sees
		/// this wrapper before fDependencies exists.
		/// </summary>
		internal LinkList(ISubscribable subscriber, CcgSSLLBase* scriptObj)
		{
			fScriptObj = scriptObj;
			fSubscriber = subscriber;
			fSubscriber.Subscribe(this, (CssObject*)scriptObj);
			fDependencies = new Dictionary<int,IDisposable>();
		}

		~LinkList() {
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

		internal CcgSSLLBase* GetScriptObj() {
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

		/// <summary>
		/// Only assigns the field. The LL subclasses pass their pointer here first and call Incref
		/// themselves afterwards.
		/// </summary>
		protected void SetScriptObj(CcgSSLLBase* scriptObj) {
			fScriptObj = scriptObj;
		}

		#endregion
	}
}
