/*
 * SeriesDependent holds a CssObject pointer and a table of dependent disposables keyed by address.
 * Unit derives from it and adds a CcgSSUnit pointer, its own dependency table and its own
 * subscriber field. Unit.SetScriptObj updates SeriesDependent's pointer, calls Module1.dxg, and
 * then stores the typed pointer. Unit's Dispose override runs its own Destructor or Finalizer
 * first, and in a finally block passes the same flag to SeriesDependent.Dispose, so both levels
 * reach Cleanup. Subscribe and Unsubscribe at each level touch only that level's table and are
 * no-ops while it is null.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class SeriesDependent : ISubscribable, IDisposable
  {
    unsafe CssObject* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// Only the pointer is kept; fDependencies stays null. The pointer needs no cast before
    /// Module1.dxg because it is already a CssObject*.
    /// </summary>
    protected unsafe SeriesDependent( CssObject* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( fScriptObj );
      }
    }

    /// <summary>
    /// The parent's Subscribe runs before fDependencies is created. subscriber must be non-null.
    /// </summary>
    internal unsafe SeriesDependent( ISubscribable subscriber, CssObject* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::SeriesDependent()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::SeriesDependent()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CssObject* GetScriptObj()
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
        // A script object at address 0x3000 is keyed as 12288. The first dependency registered for
        // an address is the one kept.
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

        // Lookup is by address alone, so any caller naming the same script object removes the
        // stored entry.
        if ( fDependencies.ContainsKey( key ) )
        {
          fDependencies.Remove( key );
        }
      }
    }

    #endregion

    #region ISubscriber Members


    /// <summary>
    /// This swaps the pointer without calling Module1.dxg and leaves existing subscriptions
    /// untouched.
    /// </summary>
    protected unsafe void SetScriptObj( CssObject* scriptObj )
    {
      fScriptObj = scriptObj;
    }

    #region IDisposable Members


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

    /// <summary>
    /// Non-virtual, but Dispose(true) dispatches to Unit's override when the instance is a Unit.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion


    #endregion
  }

  public partial class Unit : SeriesDependent, ISubscribable, IDisposable
  {
    /// <summary>
    /// These fields are separate from SeriesDependent's private fields with the same names, which
    /// its own methods keep using.
    /// </summary>
    unsafe CcgSSUnit* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    #region Nested mess

    /// <summary>
    /// The values are implicit and run from NormalLeft=0 to PostformNormalRight=8, with Bisector=5
    /// and User=6. Adding a member in the middle shifts every later value.
    /// </summary>
    public enum EJointType : int
    {
      NormalLeft,
      NormalRight,
      Middle,
      ExtrapolateLeft,
      ExtrapolateRight,
      Bisector,
      User,
      PostformNormalLeft,
      PostformNormalRight
    }

    /// <summary>
    /// Dormer=0, Velux=1.
    /// </summary>
    public enum EWindowType : int
    {
      Dormer,
      Velux
    }

    #endregion


    ///
    /// C++ dtor: ~Fusion::Scripting::Unit()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::Unit()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CcgSSUnit* GetScriptObj()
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
      // This hides SeriesDependent.Subscribe rather than overriding it. Re-listing ISubscribable
      // maps interface calls here, while calls through a SeriesDependent reference use the base
      // version.
      if ( fDependencies != null )
      {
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


    protected unsafe void SetScriptObj( CcgSSUnit* scriptObj )
    {
      // The base pointer is set before Module1.dxg runs, and Unit's own typed pointer is stored
      // last.
      base.SetScriptObj( ( CssObject* ) scriptObj );

      Module1.dxg( ( CssObject* ) scriptObj );

      fScriptObj = scriptObj;
    }


    #region IDisposable Members


    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose( [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )] bool blah )
    {
      // For true, Unit.Destructor runs, then SeriesDependent.Dispose(true) in finally. The base
      // step runs even if the derived Cleanup throws.
      if ( blah )
      {
        try
        {
          Destructor();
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
          Finalizer();
        }
        finally
        {
          base.Dispose( false );
        }
      }
    }

    #endregion

    #endregion
  }
}
