/*
 * Holds an unmanaged CffPPSystem pointer and an address-keyed table of dependent disposables. When
 * the internal constructor is used, the object first subscribes itself to a parent and then
 * creates the table. When the protected constructor is used, the table stays null and Subscribe
 * and Unsubscribe return without effect. Cleanup is reached through Dispose(bool) via Destructor
 * for true or Finalizer for false.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class PPSystem : ISubscribable, IDisposable
  {
    unsafe CffPPSystem* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// A null pointer is stored and is not passed to Module1.dxg.
    /// </summary>
    protected unsafe PPSystem( CffPPSystem* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// The call on subscriber is unchecked, so it must be non-null.
    /// </summary>
    internal unsafe PPSystem( ISubscribable subscriber, CffPPSystem* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::PPSystem()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::PPSystem()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CffPPSystem* GetScriptObj()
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
        // Address 0x9000, for example, gives key 36864. A second Subscribe for it keeps the first
        // entry.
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

        // Entries are found by address only.
        if ( fDependencies.ContainsKey( key ) )
        {
          fDependencies.Remove( key );
        }
      }
    }

    #endregion

    #region ISubscriber Members


    protected unsafe void SetScriptObj( CffPPSystem* scriptObj )
    {
      fScriptObj = scriptObj;
    }

    #region IDisposable Members


    /// <summary>
    /// The false path's Finalizer also suppresses finalization. The flag is marshalled as one byte.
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
    /// Cleanup runs once through Dispose(true), then finalization is suppressed.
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
