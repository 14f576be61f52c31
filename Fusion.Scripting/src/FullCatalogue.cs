/*
 * Wraps an opened native catalogue, as built by CatalogueManager.OpenCatalogue, and adds
 * compaction plus a set of viewing defaults fixed at construction. Disposal runs Cleanup and then
 * the base Catalogue disposal inside a finally block, so the base step runs even if Cleanup
 * throws.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Fusion.Scripting
{
	public partial class FullCatalogue : Catalogue
	{
		#region Constructor(s) and destructor

        public readonly static DateTime EmptyDateTime;
	 	private int kpsCubeSize;
        private int kpsProviderSize;
		private int kpsWorldSize;
        private double kpsOrigin;
        private double kpsCubeViewpointX;
        private double kpsCubeViewpointY;
        private double kpsCubeViewpointZ;
        private double kpsCubeViewAngle;
        private double kpsEyePositionOffset;

		/// <summary>
		/// Initialises a new instance of the <see cref="FullCatalogue"/> class.
		/// </summary>
		/// <param name="subscriber">Subscription service of the parent object, which must not be <var>null</var>.</param>
		/// <param name="scriptObj">Underlying script pointer to the <see cref="CcgSSCatalogue"/> class.</param>
		public unsafe FullCatalogue(ISubscribable subscriber, CcgSSCatalogue* scriptObj)
			: base(subscriber, scriptObj)
		{
				// Fixed defaults, identical for every instance; none of them are read from the
				// native catalogue.
				kpsProviderSize = 9;
                kpsCubeSize = 1500;
                kpsWorldSize = 50000000;
                kpsOrigin = 0;
                kpsCubeViewpointX = 0;  // default values
                kpsCubeViewpointY = 0;
                kpsCubeViewpointZ = 200000;
                kpsCubeViewAngle = 30;
                kpsEyePositionOffset = 0.136; 
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs( UnmanagedType.U1)] bool disposing ) 
		{
			if ( disposing ) 
			{
				// The finally block makes base.Dispose run even when Cleanup throws, so the base
				// part is released either way.
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose( true );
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
					base.Dispose( false );
                }	
            }
	    }

        #endregion

        /// <summary>
        /// Returns the host's status code for the compaction directly; unlike the manager calls, it
        /// is not stored in any LastError.
        /// </summary>
        public unsafe short Compact()
        {
            return Module1.cgCompactCat(Module1.dso(GetScriptObj()), 0L);
        }

        /// <summary>
        /// Scales by a fixed factor with no rounding, for example 30 gives 5460.
        /// </summary>
        private double DegreeToLensAngle(int angle)
        {
            return angle * 182;
        }
    }
}
