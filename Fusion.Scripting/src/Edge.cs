/*
 * Keeps an unmanaged CffSSEdge pointer and a table of dependent disposables keyed by script-object
 * address, and defines the EEdgeShape values. The internal constructor registers with a parent
 * before the table is created. The protected constructor builds no table, so Subscribe and
 * Unsubscribe do nothing for that instance. Disposal passes through Dispose(bool) to Destructor or
 * Finalizer, both of which call Cleanup.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class Edge : ISubscribable, IDisposable
  {
    unsafe CffSSEdge* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// The values are explicit, from Normal=0 to EdgeArcConcave=4, so reordering the members keeps
    /// each value.
    /// </summary>
    public enum EEdgeShape : int
    {
      Normal = 0,
      ArcConvex = 1,
      ArcConcave = 2,
      EdgeArcConvex = 3,
      EdgeArcConcave = 4
    }


    /// <summary>
    /// Module1.dxg runs only for a non-null pointer.
    /// </summary>
    protected unsafe Edge( CffSSEdge* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// subscriber must be non-null. It is given this instance and the script object's address.
    /// </summary>
    internal unsafe Edge( ISubscribable subscriber, CffSSEdge* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::Edge()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::Edge()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CffSSEdge* GetScriptObj()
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
        // The key is the address as Int32, for example 0x8000 gives 32768. Duplicates are ignored.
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
    /// This replaces the pointer without calling Module1.dxg.
    /// </summary>
    protected unsafe void SetScriptObj( CffSSEdge* scriptObj )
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
    /// Dispose(true) reaches Cleanup through Destructor, then finalization is suppressed.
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
