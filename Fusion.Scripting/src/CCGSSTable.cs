/*
 * Table holds a CssObject pointer and an address-keyed dependency table. PriceTable derives from
 * it and keeps its own CcgSSTable pointer, dependency table and subscriber field, separate from
 * Table's private ones. PriceTable.SetScriptObj stores the base pointer first, then calls
 * Module1.dxg, then stores its own typed pointer, so both views name the same object. Disposing a
 * PriceTable runs its own Destructor or Finalizer, then Table.Dispose with the same flag inside
 * finally, so the base cleanup still runs if the derived step throws.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Scripting
{
  public partial class Table : ISubscribable, IDisposable
  {
    unsafe CssObject* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    /// <summary>
    /// fDependencies stays null on this path, so Subscribe and Unsubscribe on this instance have no
    /// effect.
    /// </summary>
    protected unsafe Table( CssObject* scriptObj )
    {
      fScriptObj = scriptObj;

      if ( fScriptObj != null )
      {
        Module1.dxg( ( CssObject* ) fScriptObj );
      }
    }

    /// <summary>
    /// The subscriber must be non-null. It receives this instance keyed by scriptObj's address.
    /// </summary>
    internal unsafe Table( ISubscribable subscriber, CssObject* scriptObj )
    {
      fScriptObj = scriptObj;

      fSubscriber = subscriber;

      //Subscribe ourselves to the parent
      fSubscriber.Subscribe( this, ( CssObject* ) scriptObj );

      fDependencies = new Dictionary<int, IDisposable>();
    }

    ///
    /// C++ dtor: ~Fusion::Scripting::Table()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::Table()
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
        // The key is the address as an Int32, for example 0x1000 gives 4096. Duplicates keep the
        // first entry.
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
    /// This method is not virtual, but its call to Dispose(true) dispatches to an override such as
    /// PriceTable's.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    #endregion
  }

  public partial class PriceTable : Table, ISubscribable, IDisposable
  {
    /// <summary>
    /// These fields are distinct from Table's private fields of the same names, and Table's methods
    /// keep using Table's own fields.
    /// </summary>
    unsafe CcgSSTable* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;

    ///
    /// C++ dtor: ~Fusion::Scripting::PriceTable()
    /// 
    private void Destructor()
    {
      Cleanup();
    }

    ///
    /// C++ finalizer: !Fusion::Scripting::PriceTable()
    /// 
    private void Finalizer()
    {
      Cleanup();
      GC.SuppressFinalize( this );
    }

    #region Methods

    internal unsafe CcgSSTable* GetScriptObj()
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
      // These methods re-declare Table's with the same signature, which hides them rather than
      // overriding them. Because PriceTable lists ISubscribable again, calls made through the
      // interface reach these versions, while calls through a Table reference reach Table's. They
      // act on PriceTable's fDependencies and do nothing while it is null.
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


    /// <summary>
    /// The order matters because Table's pointer is set before Module1.dxg runs, and PriceTable's
    /// typed pointer is set last.
    /// </summary>
    protected unsafe void SetScriptObj( CcgSSTable* scriptObj )
    {
      base.SetScriptObj( ( CssObject* ) scriptObj );

      Module1.dxg( ( CssObject* ) scriptObj );

      fScriptObj = scriptObj;
    }

    #region IDisposable Members


    /// <summary>
    /// PriceTable.Dispose() runs Dispose(true) here, which calls PriceTable.Destructor and Cleanup,
    /// and then Table.Dispose(true) in finally, which runs Table.Destructor.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose( [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )] bool blah )
    {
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
    #region Nested mess

    /// <summary>
    /// The values are implicit: Normal=0, Exclusion=1, Surcharge=2. Inserting a member before
    /// Surcharge would renumber it.
    /// </summary>
    public enum EBlockTableType : int
    {
      Normal,
      Exclusion,
      Surcharge
    }

    #endregion

  }
}
