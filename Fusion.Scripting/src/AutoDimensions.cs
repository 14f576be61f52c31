/*
 * Holds a pointer to an unmanaged CffSSAutoDimensions script object and a table of dependent
 * disposables keyed by script-object address. The internal constructor registers this instance
 * with a parent ISubscribable before its own dependency table exists. Subscribe and Unsubscribe
 * edit that table, and both do nothing while it is null, which it is after the protected
 * constructor. Disposal goes through Dispose(bool): true is routed to Destructor and false to
 * Finalizer, and both of them call Cleanup.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class AutoDimensions : ISubscribable, IDisposable
  {
    unsafe CffSSAutoDimensions* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// fDependencies is left null here, so later Subscribe and Unsubscribe calls have no effect.
    /// Module1.dxg is called only when the pointer is non-null.
    /// </summary>
    protected unsafe AutoDimensions( CffSSAutoDimensions* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// subscriber must be non-null, because its Subscribe is called without a check.
    /// </summary>
    internal unsafe AutoDimensions( ISubscribable subscriber, CffSSAutoDimensions* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::AutoDimensions()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::AutoDimensions()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CffSSAutoDimensions* GetScriptObj()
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
        // The key is the pointer's address converted to Int32, so an object at address 0x1000 gets
        // key 4096.
        var key = ( Int32 ) scriptObj;

        // A second Subscribe for the same address keeps the first dependency and drops the new
        // one.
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


    protected unsafe void SetScriptObj( CffSSAutoDimensions* scriptObj )
    {
      fScriptObj = scriptObj;
    }

    #region IDisposable Members


    /// <summary>
    /// The public Dispose passes true here. false runs Finalizer, which also calls
    /// GC.SuppressFinalize. The flag is marshalled as one byte.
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

    /// <summary>
    /// Dispose(true) runs first, then finalization is suppressed, so this path reaches Cleanup
    /// exactly once.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    #endregion
  }
}
