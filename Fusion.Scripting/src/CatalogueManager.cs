using System;
using System.Runtime.Remoting.Contexts;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;

namespace Fusion.Scripting
{
	/// <include file='doc/LibDoc.xml' path='Doc/CatalogueManager/Class/*' />
    public partial class CatalogueManager : Manager
    {
		#region Constructor(s)
		/// <include file='doc/LibDoc.xml' path='Doc/CatalogueManager/Constructor/*' />
        public CatalogueManager()
            : base(System.IntPtr.Zero)
        {
        }
		#endregion

		#region Instance methods
		/// <include file='doc/LibDoc.xml' path='Doc/CatalogueManager/OpenCatalogue/*' />
        /// <include file='doc/LibDoc.xml' path='Doc/CatalogueManager/Shared/*' />
		public FullCatalogue OpenCatalogue(string fileName)
		{
			// Opening by file name alone always asks for read-only access.
			return OpenCatalogue(fileName, FileAccess.Read);
		}

		/// <summary>
		/// Opens a catalogue file with the given access; null when the host can't open it, with the
		/// host's code in LastError.
		/// </summary>
		public unsafe FullCatalogue OpenCatalogue(string fileName, FileAccess access)
		{
			CcgSSCatalogue* scriptObj;
			fLastError = Module1.cgOpenCat(fileName, access, out scriptObj);
			return (0 == fLastError) ? new FullCatalogue(this, scriptObj) : null;
		}

		/// <include file='doc/LibDoc.xml' path='Doc/CatalogueManager/CloseCatalogue/*' />
        /// <include file='doc/LibDoc.xml' path='Doc/CatalogueManager/Shared/*' />
        /// <param name="catalogue"> The Catalogue object to close.</param>
		public void CloseCatalogue(Catalogue catalogue)
		{
			// A null catalogue is ignored; closing is done by disposing it, which unsubscribes it
			// from this manager.
			if (null != catalogue)
				((IDisposable)catalogue).Dispose();
		}

		public unsafe void ForceCloseCatalogue(Catalogue catalogue)
		{
			// This closes the native catalogue directly without disposing the wrapper or touching
			// fDependencies.
			Module1.cgCloseCat(Module1.dso(catalogue.GetScriptObj()), 0L);
		}

        public unsafe override void Unsubscribe(IDisposable @object, CssObject* scriptObj)
        {
			if (null != fDependencies)
            {
                // The native close and the removal run only for a catalogue registered here.
                if (fDependencies.ContainsKey((int)scriptObj))
                {
                    if (@object is Catalogue)
                    {
						short result = 0;

						CcgSSCatalogue* scriptObject = ((Catalogue)@object).GetScriptObj(); 
						if (null != scriptObject)
						{
							result = Module1.cgCloseCat(Module1.dso(scriptObject), 0L);
						}
						// fLastError is set even when the catalogue has no native object, and is
						// then 0.
						fLastError = result;
					}

					fDependencies.Remove((int)scriptObj);
                }
            }
		}

		#endregion
    }
}
