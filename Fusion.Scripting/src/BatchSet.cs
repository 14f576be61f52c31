/*
 * Keeps an unmanaged CfnBatchSet pointer and an address-keyed table of dependent disposables. When
 * the internal constructor builds the object, it first subscribes itself to a parent, then creates
 * the table. When the protected constructor builds it, only the pointer is stored and passed to
 * Module1.dxg, and the table stays null. Cleanup is reached from Dispose(bool) through Destructor
 * (flag true) or Finalizer (flag false).
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class BatchSet : ISubscribable, IDisposable
  {
    unsafe CfnBatchSet* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// Without a dependency table, Subscribe and Unsubscribe on this instance are no-ops. A null
    /// pointer skips Module1.dxg.
    /// </summary>
    protected unsafe BatchSet( CfnBatchSet* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// Passing a null subscriber throws before fDependencies is assigned.
    /// </summary>
    internal unsafe BatchSet( ISubscribable subscriber, CfnBatchSet* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::BatchSet()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::BatchSet()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CfnBatchSet* GetScriptObj()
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
        // Dependencies are identified only by the script object's address as an Int32; for
        // example, address 0x2000 becomes key 8192.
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

        // Removal is by address, so it removes whichever dependency was stored first for that
        // object.
        if ( fDependencies.ContainsKey( key ) )
        {
          fDependencies.Remove( key );
        }
      }
    }

    #endregion

    #region ISubscriber Members


    /// <summary>
    /// This replaces the pointer only. Unlike the protected constructor, it does not call
    /// Module1.dxg.
    /// </summary>
    protected unsafe void SetScriptObj( CfnBatchSet* scriptObj )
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
    /// Calls the virtual Dispose(true) so that an override can run first, then stops finalization.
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
