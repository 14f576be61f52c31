/*
 * Keeps a CfnHtTableEntry pointer behind a managed, disposable wrapper that also records
 * dependents keyed by their native pointers. The protected constructor adds a native reference to
 * a non-null pointer. The internal constructor registers with a parent subscriber and starts an
 * empty dependency table. Explicit disposal and the disposing-false path both call Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;

namespace Fusion.Scripting
{
  public partial class Height : ISubscribable, IDisposable
  {
    #region Class Attributes
    private unsafe CfnHtTableEntry* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;
    #endregion

    #region Class Methods
    protected unsafe Height(CfnHtTableEntry* scriptObj)
    {
      fScriptObj = scriptObj;
      if (fScriptObj != null)
      {
        UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
      }
    }

    internal unsafe Height(ISubscribable subscriber, CfnHtTableEntry* scriptObj)
    {
      fScriptObj = scriptObj;
      fSubscriber = subscriber;
      fSubscriber.Subscribe(this, (CssObject*)scriptObj);
      // Created after the parent call, so dependents can only be added once this constructor
      // finishes.
      fDependencies = new Dictionary<int, IDisposable>();
    }

    private void OnDispose()
    {
      this.Cleanup();
    }

    private void OnFinalize()
    {
      this.Cleanup();
      GC.SuppressFinalize(this);
    }

    internal unsafe CfnHtTableEntry* GetScriptObj()
    {
      return this.fScriptObj;
    }

    public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
    {
      if (fDependencies != null)
      {
        // Both Subscribe and Unsubscribe use this key, so a pointer added here is removed by
        // passing the same pointer, whatever dependency object accompanies it.
        int key = (int)scriptObj;
        if (!fDependencies.ContainsKey(key))
        {
          fDependencies.Add(key, dependency);
        }
      }
    }

    public unsafe virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
    {
      if (fDependencies != null)
      {
        int key = (int)scriptObj;
        if (fDependencies.ContainsKey(key))
        {
          fDependencies.Remove(key);
        }
      }
    }

    protected unsafe void SetScriptObj(CfnHtTableEntry* scriptObj)
    {
      fScriptObj = scriptObj;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        this.OnDispose();
        return;
      }
      // Reached only with disposing false; unlike OnDispose, it also calls GC.SuppressFinalize.
      this.OnFinalize();
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
