/*
 * Holds an unmanaged CcgSSDrawing pointer and a table of dependents keyed by script-object
 * address. The internal constructor subscribes to a parent before building that table. The
 * protected constructor stores the pointer, passes it to Module1.dxg if it is non-null, and builds
 * no table. Dispose(bool) leads to Cleanup through Destructor when the flag is true and through
 * Finalizer when it is false.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class Drawing : ISubscribable, IDisposable
  {
    unsafe CcgSSDrawing* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// Without fDependencies, this instance ignores Subscribe and Unsubscribe.
    /// </summary>
    protected unsafe Drawing( CcgSSDrawing* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// A null subscriber throws before the dependency table exists.
    /// </summary>
    internal unsafe Drawing( ISubscribable subscriber, CcgSSDrawing* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::Drawing()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::Drawing()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CcgSSDrawing* GetScriptObj()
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
        // For example, address 0x7000 maps to key 28672. Only the first dependency per address is
        // kept.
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


    /// <summary>
    /// Only the pointer changes here; Module1.dxg is not called and subscriptions are untouched.
    /// </summary>
    protected unsafe void SetScriptObj( CcgSSDrawing* scriptObj )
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
    /// Routes through the virtual Dispose(true), then suppresses finalization.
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
