/*
 * Wraps an unmanaged CcgSSDLTEntry pointer and tracks dependent disposables in a table keyed by
 * script-object address. The internal constructor subscribes to a parent, then creates the table.
 * After the protected constructor the table is null, and Subscribe and Unsubscribe return without
 * effect. Dispose(bool) sends true to Destructor and false to Finalizer, and each calls Cleanup.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class DLTEntry : ISubscribable, IDisposable
  {
    unsafe CcgSSDLTEntry* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// Module1.dxg is skipped when the pointer is null.
    /// </summary>
    protected unsafe DLTEntry( CcgSSDLTEntry* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// subscriber must be non-null.
    /// </summary>
    internal unsafe DLTEntry( ISubscribable subscriber, CcgSSDLTEntry* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::DLTEntry()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::DLTEntry()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CcgSSDLTEntry* GetScriptObj()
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
        // Keys are the Int32 form of the address, for example 0x6000 gives 24576.
        var key = ( Int32 ) scriptObj;

        // An existing entry wins, so re-subscribing the same object leaves the stored dependency
        // unchanged.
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


    protected unsafe void SetScriptObj( CcgSSDLTEntry* scriptObj )
    {
      fScriptObj = scriptObj;
    }

    #region IDisposable Members


    /// <summary>
    /// The flag is marshalled as a single byte. The false path also suppresses finalization inside
    /// Finalizer.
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
    /// The values are explicit and declared out of numeric order, so Available is 0 and is the
    /// default value of this type, while Preferred is 1.
    /// </summary>
    public enum EDependState : int
    {
      Preferred = 1,
      Available = 0
    }

    #endregion

  }
}
