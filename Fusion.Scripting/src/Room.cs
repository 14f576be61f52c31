/*
 * Holds a CfnRoom pointer in a managed wrapper that takes a native reference when adopted
 * directly, or registers with a parent subscriber and tracks its own dependents by native pointer.
 * Dispose routes to Cleanup either way. The nested enums give fixed integer codes for room-related
 * choices such as addresses, phones, block results and export formats.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;

namespace Fusion.Scripting
{
  public partial class Room : ISubscribable, IDisposable
  {
    #region Class Attributes
    private unsafe CfnRoom* fScriptObj;
    private Dictionary<int, IDisposable> fDependencies;
    private ISubscribable fSubscriber;
    #endregion

    #region Class Methods
    protected unsafe Room(CfnRoom* scriptObj)
    {
      fScriptObj = scriptObj;
      if (fScriptObj != null)
      {
        UnmanagedLibrary.AddReference((CssObject*)fScriptObj);
      }
    }

    internal unsafe Room(ISubscribable subscriber, CfnRoom* scriptObj)
    {
      fScriptObj = scriptObj;
      fSubscriber = subscriber;
      // The wrapper becomes a dependent of the parent here. No AddReference is made on this path.
      fSubscriber.Subscribe(this, (CssObject*)scriptObj);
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

    internal unsafe CfnRoom* GetScriptObj()
    {
      return this.fScriptObj;
    }

    public unsafe virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
    {
      if (fDependencies != null)
      {
        // Keyed by the native pointer as int; a second Subscribe for the same pointer keeps the
        // first dependent.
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

    protected unsafe void SetScriptObj(CfnRoom* scriptObj)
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
      this.OnFinalize();
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    /// <summary>
    /// Members are listed alphabetically, not by value, so each number is set explicitly: Home is 1
    /// and Delivery is 2. There is no zero member, so default(EAddressType) matches no named value.
    /// </summary>
    public enum EAddressType : int
    {
      Delivery = 2,
      Home = 1,
      Installation = 3,
      Invoice = 4,
      Other = 5,
    };

    /// <summary>
    /// NoBlockInRoom is 0, so an unset field of this type reads as having no block.
    /// </summary>
    public enum EBlockInRoomType : int
    {
      NoBlockInRoom = 0,
      RetailAndTradeBlock = 2,
      RetailBlockOnly = 1,
      RetailNoTrade = 4,
      TradeBlockOnly = 3,
    };

    /// <summary>
    /// Codes 4 to 7 pair the fate of an existing block with the evaluation outcome: removed and
    /// succeeded is 4, kept and succeeded 5, removed and aborted 6, kept and aborted 7.
    /// </summary>
    public enum EBlockResult : int
    {
      Aborted = 2,
      Succeeded = 1,
      BlockInValid = 3,
      ExistingBlockKeptAndBlockEvalAborted = 7,
      ExistingBlockKeptAndBlockEvalSucceeded = 5,
      ExistingBlockRemovedAndBlockEvalAborted = 6,
      ExistingBlockRemovedAndBlockEvalSucceeded = 4,
    };

    /// <summary>
    /// Starts at 22, one above EPhoneType's highest code (OtherFax is 21), so email and phone codes
    /// do not overlap.
    /// </summary>
    public enum EEmailType : int
    {
      Type1 = 22,
      Type2 = 23,
      Type3 = 24,
    };

    public enum EExportImageFormatType : int
    {
      BMP = 5,
      JPEG = 6,
      PDF = 9,
      PNG = 8,
    };

    /// <summary>
    /// Text is 0 and therefore the default value.
    /// </summary>
    public enum EGenDataType : int
    {
      Boolean = 3,
      Date = 2,
      Numeric = 1,
      Text = 0,
      TextList = 4,
    };

    public enum EGeometryExportType : int
    {
      Axel = 7,
      Collada = 3,
      DXF2D = 2,
      DXF3D = 1,
      Obj = 4,
      Sketchup = 6,
      Stl = 5,
    };

    /// <summary>
    /// Covers 1 through 21 with no gaps; fax variants sit next to their base type, for example
    /// Delivery 14 and DeliveryFax 15.
    /// </summary>
    public enum EPhoneType : int
    {
      Assistant = 1,
      Business = 2,
      Business2 = 3,
      BusinessFax = 4,
      Callback = 5,
      Car = 6,
      Company = 7,
      Delivery = 14,
      DeliveryFax = 15,
      Home = 8,
      Home2 = 9,
      HomeFax = 10,
      ISDN = 11,
      Installation = 16,
      InstallationFax = 17,
      Invoice = 18,
      InvoiceFax = 19,
      Mobile = 12,
      Other = 20,
      OtherFax = 21,
      Pager = 13,
    };
  }
}
