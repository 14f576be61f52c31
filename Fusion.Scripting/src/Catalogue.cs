/*
 * Keeps a pointer to an unmanaged CcgSSCatalogue object and a dependency table keyed by the Int32
 * form of each dependent script object's address. The internal constructor subscribes this
 * instance to a parent before creating that table. The protected constructor creates no table, so
 * Subscribe and Unsubscribe then do nothing. Dispose(true) runs Destructor and Dispose(false) runs
 * Finalizer, and each calls Cleanup. Several nested enums carry explicit numeric values.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class Catalogue : ISubscribable, IDisposable
  {
    unsafe CcgSSCatalogue* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// A null pointer is stored but is not passed to Module1.dxg.
    /// </summary>
    protected unsafe Catalogue( CcgSSCatalogue* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// subscriber must be non-null because it is called unchecked.
    /// </summary>
    internal unsafe Catalogue( ISubscribable subscriber, CcgSSCatalogue* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::Catalogue()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::Catalogue()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CcgSSCatalogue* GetScriptObj()
    {
      return fScriptObj;
    }

    #endregion

    #region ISubscribable Members

    /// <summary>
    /// Adds a dependency on the given script object
    /// </summary>
    public unsafe virtual void Subscribe( IDisposable dependency, CssObject* scriptObj )
    {
      if ( fDependencies != null )
      {
        // For example, address 0x4000 gives key 16384. A repeat Subscribe for it is ignored.
        var key = ( Int32 ) scriptObj;

        if ( !fDependencies.ContainsKey( key ) )
        {
          fDependencies.Add( key, dependency );
        }
      }
    }

    /// <summary>
    /// Removes the dependency on the given script object
    /// </summary>
    public unsafe virtual void Unsubscribe( IDisposable dependency, CssObject* scriptObj )
    {
      if ( fDependencies != null )
      {
        var key = ( Int32 ) scriptObj;

        if ( fDependencies.ContainsKey( key ) )
        {
          fDependencies.Remove( key );
        }
      }
    }

    #endregion

    #region ISubscriber Members


    protected unsafe void SetScriptObj( CcgSSCatalogue* scriptObj )
    {
      fScriptObj = scriptObj;
    }

    #region IDisposable Members


    /// <summary>
    /// Finalizer also calls GC.SuppressFinalize, so the false path suppresses finalization just as
    /// the public Dispose does.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected virtual void Dispose( [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )] bool blah )
    {
      if ( blah )
      {
        Destructor();
      }
      else
      {
        Finalizer();
      }
    }

    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    #endregion
    #region Nested mess

    /// <summary>
    /// The values are explicit and form two ranges, 201–203 and 301–316, with 305 absent. Casting
    /// 305 to this type yields a value that is not a named member. Reordering the members does not
    /// change any value.
    /// </summary>
    public enum EUnitListType : int
    {
      WorktopSlab = 201,
      SinkUnit = 202,
      HobUnit = 203,
      DoubleCut = 301,
      AngledCut = 302,
      TripleCut = 303,
      CentreCutOut = 304,
      PreMouldedSink = 306,
      UserJoint = 307,
      ConcaveRadius = 308,
      ConvexRadius = 309,
      Arc = 310,
      CornerCurve = 311,
      CornerJoint = 312,
      Edging = 313,
      Upstand = 314,
      ConcaveEdgeArc = 315,
      ConvexEdgeArc = 316
    }

    /// <summary>
    /// No members are defined between Cancelled=4 and InvalidAxes=20.
    /// </summary>
    public enum EImportDrawingStatus : int
    {
      Succeeded = 0,
      InvalidDrawingFormat = 1,
      FileNotFound = 2,
      UnknownFailure = 3,
      Cancelled = 4,
      InvalidAxes = 20,
      DrawingGroupDoesNotExist = 21,
      DrawingAlreadyExists = 22,
      InvalidDrawingNumber = 23,
      NoSuitableSurfacesInDrawing = 24,
      UnsupportDrawingFileFormat = 25
    }

    public enum ECatalogueType : int
    {
      Main = 0,
      Appliance = 1,
      Graphic = 2,
      Base = 3,
      Master = 4,
      Child = 5
    }

    /// <summary>
    /// The values are implicit: Standard=0, Default=1, Never=2.
    /// </summary>
    public enum EDLTTypePromptStatus : int
    {
      Standard,
      Default,
      Never
    }

    #endregion

  }
}
