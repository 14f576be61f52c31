/*
 * Stores an unmanaged CcgSSCursorMove pointer together with a table of dependents keyed by
 * script-object address. Building through the internal constructor subscribes to a parent first
 * and then creates the table. The protected constructor only records the pointer and hands it to
 * Module1.dxg when it is non-null. Disposal funnels through Dispose(bool) into Destructor or
 * Finalizer, and both call Cleanup.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class CursorMove : ISubscribable, IDisposable
  {
    unsafe CcgSSCursorMove* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// No dependency table is created here, so Subscribe and Unsubscribe do nothing for this
    /// instance.
    /// </summary>
    protected unsafe CursorMove( CcgSSCursorMove* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// The parent's Subscribe runs before this object can accept dependencies, since fDependencies
    /// is assigned afterwards.
    /// </summary>
    internal unsafe CursorMove( ISubscribable subscriber, CcgSSCursorMove* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::CursorMove()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::CursorMove()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CcgSSCursorMove* GetScriptObj()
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
        // The address is converted to Int32 to form the key; for example, 0x5000 becomes 20480.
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
    protected unsafe void SetScriptObj( CcgSSCursorMove* scriptObj )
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
    /// Cleanup runs once through Dispose(true), then GC.SuppressFinalize stops finalization.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    #endregion
    #region Nested mess

    /// <summary>
    /// Pre=0, Post=1.
    /// </summary>
    public enum ECursorMoveType : int
    {
      Pre,
      Post
    }

    /// <summary>
    /// SpecifiedDist=0, UnitDistPos=1, UnitDistNeg=2. These are implicit, so inserting a member
    /// shifts the later values.
    /// </summary>
    public enum ECursorMoveFlag : int
    {
      SpecifiedDist,
      UnitDistPos,
      UnitDistNeg
    }

    #endregion

  }
}
