/*
 * Base for the manager classes. It owns a table of dependants keyed by native pointer, the last
 * host status code, and the dispose and finalize pair. Subclasses override Unsubscribe to close
 * native objects as they leave the table. InitializeLifetimeService returns null, so a remoting
 * proxy to a manager gets no lease and does not expire.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Lifetime;

namespace Fusion.Scripting
{
    public partial class Manager : MarshalByRefObject, IDisposable, ISubscribable
    {
        /// <summary>
        /// Written by subclass calls into the host; OpenCatalogue treats 0 as success.
        /// </summary>
        protected short fLastError;
        /// <summary>
        /// The dependants subscribed to this manager, by native pointer; created by the constructor.
        /// </summary>
        protected Dictionary<int, IDisposable> fDependencies = null;

        private IntPtr fMemInfo;

        /// <summary>
        /// memInfo is only stored here. The dependency table is created here, so Subscribe and
        /// Unsubscribe are active for every manager from the start.
        /// </summary>
        protected Manager(IntPtr memInfo)
        {
            fMemInfo = memInfo;
            fDependencies = new Dictionary<int, IDisposable>();
        }

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
            else
            {
                Cleanup();
                GC.SuppressFinalize(this);
            }
        }

        //Support class to cause the destructor to be called
        ~Manager()
        {
            // The finalizer runs the same Cleanup as explicit disposal.
            Dispose( false );
        }

        //Support class to deterministically cause the finalizer to be called
        public void Dispose()
        {
            // Suppressing finalization after disposing keeps the finalizer from running Cleanup a
            // second time.
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        public short LastError
        {
            get { return fLastError; }
        }

        public unsafe virtual void Subscribe(IDisposable @object, CssObject* scriptObj)
        {
            if (null != fDependencies)
            {
				int key = (int)scriptObj;
				// A pointer already registered keeps its first dependant, and the new one is
				// dropped.
				if ( !fDependencies.ContainsKey( key ) )
				fDependencies.Add( key, @object);
            }
        }

        public unsafe virtual void Unsubscribe(IDisposable @object, CssObject* scriptObj)
        {
            if (null != fDependencies)
            {
				int key = (int)scriptObj;
				if ( fDependencies.ContainsKey( key ) )
				fDependencies.Remove(key);
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
