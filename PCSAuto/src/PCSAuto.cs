/*
 * Runs as a helper process that a host program starts with seven arguments: a hex process id, a
 * hex parent window handle, a POS type, a language code, a log path, a temp path and a config
 * file. Main checks the arguments, ties this process's life to the host process, and runs a hidden
 * Container form that wraps the PCS control. The host sends commands with a registered window
 * message to the form: wParam holds the command and lParam holds a window handle or a pointer to
 * an ANSI string. Container answers by posting the same message id to the host window with a
 * pointer to a message header and a JSON payload. Product, switch and graphical-asset events from
 * the control are turned into JSON this way, and graphical assets are first saved as files under
 * the temp path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Zensania.SOLVETRA.PCS;

/// <summary>
/// Values count up from 8106, so Activated is 8107, Deactivated 8108 and Discontinued 8109.
/// </summary>
internal enum ermCatalogueAvailabilityStatus { NoStatus = 8106, Activated, Deactivated, Discontinued }

/// <summary>
/// Main returns one of these as the exit code: 0 on success or a negative code for the first check
/// that failed.
/// </summary>
internal enum ermSolveTraErrors
  {
    None = 0,
    MinError = -100,
    Args = -101,
    PosType = -102,
    NoControl = -103,
    NoProcess = -104,
    NoHandle = -105,
    MaxError = -106
  }

/// <summary>
/// Command ids arrive in wParam of the registered message: GraphicalAssets 0, ProductInfo 1,
/// BrowseProducts 2, Resize 3, GetProducts 4, GetSwitchableCatalogues 5.
/// </summary>
internal enum ermCommandMessage { GraphicalAssets = 0, ProductInfo, BrowseProducts, Resize, GetProducts, GetSwitchableCatalogues }

/// <summary>
/// The explicit values leave gaps, giving StartUp 0, AddProduct 1, GotGraphicalAsset 4,
/// AddProductOnDrag 6, ShowBrowser 7, GotChangedProducts 8, UserUnlogged 9, ReplaceProduct 10 and
/// GotSwitchedCatalogues 11.
/// </summary>
internal enum ermTaskMessage {
  StartUp = 0,
  AddProduct,
  GotGraphicalAsset = 4,
  AddProductOnDrag = 6,
  ShowBrowser,
  GotChangedProducts,
  UserUnlogged,
  ReplaceProduct,
  GotSwitchedCatalogues
}

namespace Zensania.SOLVETRA.PCS {
  /// <summary>
  /// Sequential layout lets the host read this as two consecutive 32-bit ints, the task message
  /// followed by the payload length.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)] internal struct trmSolvetraMessageData {
    public global::ermTaskMessage fMessage;
    public int fLength;
  }
}

namespace Zensania.SOLVETRA.PCS {
  /// <summary>
  /// Invisible form that owns the PCS views until the host asks for them. It also acts as the
  /// window the host addresses its commands to.
  /// </summary>
  internal class Container : Form {
    [DllImport("user32", EntryPoint = "SetParent")]
    private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
    [DllImport("user32", EntryPoint = "GetWindowRect")]
    private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
    [DllImport("user32", EntryPoint = "GetClassName")]
    private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
    [DllImport("user32", EntryPoint = "RegisterWindowMessage")]
    private static extern int RegisterWindowMessage(string message);
    [DllImport("user32", EntryPoint = "PostMessage")]
    private static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    [DllImport("user32", EntryPoint = "EnumChildWindows")]
    private static extern bool EnumChildWindows(IntPtr hWnd, IntPtr enumFunc, IntPtr lParam);
    [DllImport("user32", EntryPoint = "MoveWindow")]
    private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);
    [DllImport("kernel32.dll", EntryPoint = "VirtualFreeEx")]
    static extern bool VirtualFreeEx(IntPtr hProcess, IntPtr lpAddress, int dwSize, int dwFreeType);
    const int MEM_RELEASE = 0x8000;//The VirtualFreeEx function can be used to release or decommit committed pages. It can also be used to release an address range caused by a calling to VirtualAlloc.

    private const int MAX_PATH = 260;
    private const string kTaskExMessageName = "Tech.2020.PCS.PCSAuto";
    /// <summary>
    /// Message id shared with the host, since RegisterWindowMessage returns the same id to every
    /// process that registers the same name; it is set in the constructor.
    /// </summary>
    private static int fTaskMessage = 0;
    private IPCS fControl = null;
    private IntPtr fParent = IntPtr.Zero;
    private string fLogPath = string.Empty;
    private string fTempPath = string.Empty;

    private struct RECT {
      public int Left, Top, Right, Bottom;
    }

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="parent">Window to which the PCS has to nest</param>
    /// <param name="posType">Point-Of-Sale type</param>
    /// <param name="posVersion">Supported POS version</param>
    /// <param name="cultureCode">Current language in SOLVETRA</param>
    /// <param name="logDirPath">Path where logs must be stored</param>
    /// <param name="tempDirPath">path where temp files must reside</param>
    /// <param name="configFile">Configuration file containing the URL to the Catalog</param>
    public Container(IntPtr parent, POSTypeEnum posType, Version posVersion, string cultureCode, string logDirPath, string tempDirPath, string configFile) {
      fParent = parent;
      fControl = PCS.GetPCS(posType, posVersion, cultureCode, logDirPath, configFile);
      fTaskMessage = RegisterWindowMessage(kTaskExMessageName);
      fLogPath = logDirPath;
      fTempPath = tempDirPath;
      base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      base.ShowInTaskbar = false;
      // Both views start hidden as children of this form. BrowseContent later reparents the
      // content view into a host window.
      UserControl[] controls = {
        ((IContentBrowsable)fControl).ContentView,
        ((IItemSwitchable)fControl).SwitchItemView
      };
      foreach(UserControl control in controls) {
        control.Visible = false;
        Controls.Add(control);
      }
    }

    protected override void OnLoad(EventArgs args) {
      base.OnLoad(args);
      // The form itself stays hidden; only its handle is needed so the host has a target for
      // commands.
      this.Visible = false;
      // StartUp hands the host this form's handle so it knows where to send commands, and
      // ShowBrowser hands over the content view's handle. Both carry no payload, so the length is
      // 0.
      PostWindowMessage(ermTaskMessage.StartUp, 0, this.Handle);
      PostWindowMessage(ermTaskMessage.ShowBrowser, 0, ((IContentBrowsable)fControl).ContentView.Handle);
      ((IContentBrowsable)fControl).AddProduct += new PCSEvents.ProductHandler(OnAddProduct);
      ((IContentBrowsable)fControl).GraphicalAssetsReceived += (IPCS s, GraphicalAssetsArgs e) => { StreamGraphicalAssets(e.SourceProduct, e.Assets, e.AssetCode); };
      ((IItemSwitchable)fControl).SwitchItemCompleted += (IPCS s, SwitchItemEventArgs<Product> e) => { OnGotProducts(e.SwitchInfo); };
      ((IContentBrowsable)fControl).ReplaceProduct += (IPCS s, ProductEventArgs e) => { OnReplaceProducts(e.ProductInfo); };
    }

    protected override void OnClosed(EventArgs e) {
      // Disposes the two views taken from the control before the base close runs, including a view
      // that was reparented into a host window.
      UserControl[] controls = {
        ((IContentBrowsable)fControl).ContentView,
        ((IItemSwitchable)fControl).SwitchItemView
      };
      foreach(UserControl control in controls) {
        control.Dispose();
      }
      base.OnClosed(e);
    }

    protected override void WndProc(ref Message m) {
      // Only the registered message addressed to this form's own handle is treated as a command;
      // everything else goes through normal WinForms processing.
      if(m.HWnd == this.Handle && fTaskMessage == m.Msg) {
        ermCommandMessage message = (ermCommandMessage)(int)m.WParam;
        switch(message) {
          // BrowseProducts and Resize carry a host window handle in lParam, while every other
          // command carries a pointer to an ANSI string.
          case ermCommandMessage.BrowseProducts: BrowseContent(m.LParam); break;
          case ermCommandMessage.Resize: FixCefWindows(m.LParam); break;
          default: try {
              // Exceptions from data commands are swallowed here. Otherwise they would reach
              // Application.ThreadException, whose handler in Main ends the process.
              HandleDataMessage(message, m.LParam);
            } catch(Exception) { } break;
        }
      } else {
        base.WndProc(ref m);
      }
    }

    private void BrowseContent(IntPtr parentWindow) {
      try {
        // Embeds the content view in the host window and sizes it to that window's rectangle; for
        // example, a rectangle of (100, 50, 900, 650) gives 800 by 600.
        SetParent(((IContentBrowsable)fControl).ContentView.Handle, parentWindow);
        RECT r;
        GetWindowRect(parentWindow, out r);
        ((IContentBrowsable)fControl).ContentView.Width = r.Right - r.Left;
        ((IContentBrowsable)fControl).ContentView.Height = r.Bottom - r.Top;
        ((IContentBrowsable)fControl).ContentView.AutoSize = true;
        ((IContentBrowsable)fControl).ContentView.Visible = true;
        FixCefWindows(parentWindow);
        fControl.BrowseContent();
        ((IItemSwitchable)fControl).SwitchItemView.Width = 1;
        ((IItemSwitchable)fControl).SwitchItemView.Height = 1;
        ((IItemSwitchable)fControl).SwitchItemView.Visible = true;
        fControl.BrowseSwitchItem();
      } catch(System.Configuration.ConfigurationException) {
      }
    }

    private void HandleDataMessage(ermCommandMessage command, IntPtr buffer) {
      // Reads the null-terminated ANSI string at lParam before any command is matched.
      string data = Marshal.PtrToStringAnsi(buffer);
      try {
        switch(command) {
          case ermCommandMessage.ProductInfo:
            // A product payload is used only when it starts with the control's drag-drop prefix.
            // The JSON after that prefix is parsed, and any other text is ignored.
            if(data.StartsWith(((IContentBrowsable)fControl).DragDropIdentifier)) {
              string jsonproduct = data.Substring(((IContentBrowsable)fControl).DragDropIdentifier.Length);
              Product product = ((IContentBrowsable)fControl).GetDraggedProduct(jsonproduct);
              this.PostTaskMessage(ermTaskMessage.AddProductOnDrag, product);
            }
            break;
          case ermCommandMessage.GetProducts: {
              // MaxJsonLength is raised to int.MaxValue so large payloads are not rejected by the
              // serializer's default length limit.
              System.Web.Script.Serialization.JavaScriptSerializer JSS = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue };
              Product[] products = JSS.Deserialize<Product[]>(data);
              GetProducts(products);
              break;
            }
          case global::ermCommandMessage.GraphicalAssets: {
              System.Web.Script.Serialization.JavaScriptSerializer JSS = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue };
              Product product = JSS.Deserialize<Product>(data);
              ((IContentBrowsable)fControl).GetGraphicalAssets(product);
              break;
            }
          case ermCommandMessage.GetSwitchableCatalogues: {
              System.Web.Script.Serialization.JavaScriptSerializer JSS = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue };
              CatalogVersion[] cats = JSS.Deserialize<CatalogVersion[]>(data);
              GetSwitchableCatalogues(cats);
              break;
            }
        }
      } finally {
        // The finally releases the buffer even when parsing or the control call throws, so the
        // buffer is given up once per command.
        VirtualFreeEx(System.Diagnostics.Process.GetCurrentProcess().Handle, buffer, 0, MEM_RELEASE);
      }
    }

    /// <summary>
    /// Builds the header in unmanaged memory and posts it as wParam, with data as lParam. The block
    /// is not freed here because PostMessage returns at once and the host reads it later.
    /// </summary>
    private void PostWindowMessage(ermTaskMessage message, int length, object data) {
      trmSolvetraMessageData solvetraMessage = new trmSolvetraMessageData();
      solvetraMessage.fMessage = message;
      solvetraMessage.fLength = length;
      IntPtr rawSOLVETRAMessage = Marshal.AllocHGlobal(Marshal.SizeOf(solvetraMessage));
      Marshal.StructureToPtr(solvetraMessage, rawSOLVETRAMessage, false);
      PostMessage(fParent, fTaskMessage, rawSOLVETRAMessage, (IntPtr)data);
    }

    /// <summary>
    /// A null object posts a zero pointer with length 0. Otherwise the object goes out as ANSI JSON
    /// in unmanaged memory, and length counts the JSON characters without the terminator that
    /// StringToHGlobalAnsi adds.
    /// </summary>
    private void PostTaskMessage(ermTaskMessage message, object obj) {
      int length = 0;
      IntPtr data = IntPtr.Zero;
      if(null != obj) {
        System.Web.Script.Serialization.JavaScriptSerializer JSS = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        string serializedObject = JSS.Serialize(obj);
        data = Marshal.StringToHGlobalAnsi(serializedObject);
        length = serializedObject.Length;
      }
      PostWindowMessage(message, length, data);
    }

    private void OnAddProduct(object sender, ProductEventArgs e) {
      Product product = e.ProductInfo;
      PostTaskMessage(ermTaskMessage.AddProduct, product);
    }

    /// <summary>
    /// Downloads run one after another on the thread that raised the event.
    /// </summary>
    private void StreamGraphicalAssets(Product product, List<GraphicalAsset> assets, string assetCode) {
      /**
       * Transforms graphicalAsset downloads into a more workable deserializable object and then fires a tasmessage with the collected data. 
       * No need to transport the list as pointer into the request (which cost a lot of work due to crazy svn properties...), potential delay when 
       * waiting for housekeeper to free the memory...
       **/
      List<StreamedGraphicalAsset> downloadedAssets = new List<StreamedGraphicalAsset>();
      // Despite its name, this flag marks that the first asset has been handled. Only the first
      // asset gets assetCode; the rest keep an empty code.
      bool isfirst = false;
      foreach(GraphicalAsset asset in assets) {
        StreamedGraphicalAsset downloadedAsset = new StreamedGraphicalAsset(product, asset, fTempPath);
        if(!isfirst) {
          downloadedAsset.AssetCode = assetCode;
          isfirst = true;
        }
        downloadedAsset.Download();
        downloadedAssets.Add(downloadedAsset);
      }
      // An empty asset list posts nothing.
      if(downloadedAssets.Count > 0)
        PostTaskMessage(ermTaskMessage.GotGraphicalAsset, downloadedAssets);
    }

    private void GetProducts(IList<Product> products) {
      ((IItemSwitchable)fControl).SwitchItems(products, SwitchMode.Limited);
    }

    /// <summary>
    /// Flattens the map into one record per replacement; for example, key A with items B and C
    /// gives (A, status, B) and (A, status, C). A key with no items gives a single record whose To
    /// is null.
    /// </summary>
    private void GetSwitchableCatalogues(IList<CatalogVersion> cats) {
      IDictionary<CatalogVersion, SwitchItemContextInfo<CatalogVersion>> res = ((IItemSwitchable)fControl).GetSwitchableCatalogVersions(cats);
      List<CatalogueSwitch> switchInfo = new List<CatalogueSwitch>();
      foreach(System.Collections.Generic.KeyValuePair<CatalogVersion, SwitchItemContextInfo<CatalogVersion>> kvp in res) {
        SwitchItemContextInfo<CatalogVersion> switchCtx = kvp.Value;
        if(switchCtx.Items.Count > 0) {
          foreach(CatalogVersion cv in switchCtx.Items) {
            switchInfo.Add(new CatalogueSwitch(kvp.Key, switchCtx.Status, cv));
          }
        } else {
          switchInfo.Add(new CatalogueSwitch(kvp.Key, switchCtx.Status, null));
        }
      }
      this.PostTaskMessage(ermTaskMessage.GotSwitchedCatalogues, switchInfo);
    }

    /// <summary>
    /// Uses the same flattening as GetSwitchableCatalogues, applied to products instead of
    /// catalogue versions.
    /// </summary>
    private void OnGotProducts(IDictionary<Product, SwitchItemContextInfo<Product>> products) {
      List<ProductSwitch> switchInfo = new List<ProductSwitch>();
      foreach(System.Collections.Generic.KeyValuePair<Product, SwitchItemContextInfo<Product>> kvp in products) {
        SwitchItemContextInfo<Product> switchCtx = kvp.Value;
        if(switchCtx.Items.Count > 0) {
          foreach(Product p in switchCtx.Items) {
            switchInfo.Add(new ProductSwitch(kvp.Key, switchCtx.Status, p));
          }
        } else {
          switchInfo.Add(new ProductSwitch(kvp.Key, switchCtx.Status, null));
        }
      }
      this.PostTaskMessage(ermTaskMessage.GotChangedProducts, switchInfo);
    }

    private void OnReplaceProducts(Product product) {
      PostTaskMessage(ermTaskMessage.ReplaceProduct, product);
    }

    /// <summary>
    /// Resizes the content view to the container, then walks the content view's child windows with
    /// the container handle as lParam, so the embedded browser window can be matched to the
    /// container's size.
    /// </summary>
    private void FixCefWindows(IntPtr container) {
      RECT r;
      GetWindowRect(container, out r);
      ((IContentBrowsable)fControl).ContentView.Width = r.Right - r.Left;
      ((IContentBrowsable)fControl).ContentView.Height = r.Bottom - r.Top;
      try {
        EnumProc proc = new EnumProc(FixCefWindow);
        EnumChildWindows(((IContentBrowsable)fControl).ContentView.Handle, Marshal.GetFunctionPointerForDelegate(proc), container);
        // The native call holds only a function pointer, so the delegate is kept alive until
        // EnumChildWindows returns.
        GC.KeepAlive(proc);
      } catch(NullReferenceException) {
      }
    }
    delegate bool EnumProc(IntPtr hWnd, IntPtr lParam);

    /// <summary>
    /// Callback for each child window. Returning false stops the walk, so only the first window of
    /// class CefBrowserWindow is moved, to the origin at the container's width and height.
    /// </summary>
    private bool FixCefWindow(IntPtr hWnd, IntPtr container) {
      bool ret = true;
      StringBuilder text = new StringBuilder(MAX_PATH);
      GetClassName(hWnd, text, MAX_PATH);
      if("CefBrowserWindow" == text.ToString()) {
        RECT r;
        GetWindowRect(container, out r);
        MoveWindow(hWnd, 0, 0, r.Right - r.Left, r.Bottom - r.Top, true);
        ret = false;
      }
      return ret;
    }

  }
}

namespace Zensania.SOLVETRA.PCS {
/// <summary>
/// Main entry point.
/// </summary>
internal class PCSAuto {
  // ENTRY ACTUALS - Keep track for further expansion
  private const int kArgHProcess = 0;
  /// <summary>
  /// Indexes into args, in the order the host passes them.
  /// </summary>
  private const int kArgHwndParent = 1;
  private const int kArgPosType = 2;
  private const int kArgLangCode = 3;
  private const int kArgLogPath = 4;
  private const int kArgTempPath = 5;
  private const int kArgConfigFile = 6;
  /// <summary>
  /// The number of arguments required; fewer than 7 fails with Args (-101).
  /// </summary>
  private const int kArgMax = 7;
  private static string sLogPath = string.Empty;

  /// <summary>
  /// Each check runs only while error is still None, so the first failure decides the exit code.
  /// </summary>
  private static int Main(string[] args) {
    ermSolveTraErrors error = ermSolveTraErrors.None;
    Container container = null;
    POSTypeEnum posType = (POSTypeEnum)0;
    //
    if(args.Length < kArgMax) {
      error = ermSolveTraErrors.Args;
    }
    //
    if(error == ermSolveTraErrors.None && !System.Enum.TryParse<POSTypeEnum>(args[kArgPosType], out posType)) {
      error = ermSolveTraErrors.PosType;
    }
    //
    if(error == ermSolveTraErrors.None) {
      // The host process id is hex; for example, "1A2C" becomes 6700. A process that is not
      // running makes GetProcessById throw ArgumentException, which leads to NoProcess (-104).
      int pid = int.Parse(args[kArgHProcess], System.Globalization.NumberStyles.HexNumber);
      Process proc = null;
      try {
        proc = Process.GetProcessById(pid);
      } catch(ArgumentException) {
      }
      if(null == proc)
        error = ermSolveTraErrors.NoProcess;
      else {
        // When the host process exits, this helper kills itself too. Unhandled exceptions also end
        // it, and only exceptions from non-UI threads are written to a crash report first.
        proc.EnableRaisingEvents = true;
        proc.Exited += (object s, EventArgs e) => {
          PCSAuto.HaveANiceDeath();
        };
        Application.ThreadException += (object s, ThreadExceptionEventArgs e) => {
          PCSAuto.HaveANiceDeath();
        };
        AppDomain.CurrentDomain.UnhandledException += (object s, UnhandledExceptionEventArgs e) => {
          PCSAuto.WriteCrashReport(e.ExceptionObject.ToString());
          PCSAuto.HaveANiceDeath();
        };
      }
    }
    //
    if(error == ermSolveTraErrors.None) {
      string languageCode = args[kArgLangCode];
      sLogPath = args[kArgLogPath];
      // TrimStart removes every leading backslash, not just one, so a path that starts with two
      // backslashes loses both.
      if (sLogPath.StartsWith("\\"))
      {
          sLogPath = sLogPath.TrimStart('\\');
      }
      string tempPath = args[kArgTempPath];
      if (tempPath.StartsWith("\\"))
      {
          tempPath = tempPath.TrimStart('\\');
      }
      string configFile = args[kArgConfigFile];
      // The parent window handle is hex text parsed as a 32-bit int before it becomes an IntPtr.
      IntPtr parent = (IntPtr)int.Parse(args[kArgHwndParent], System.Globalization.NumberStyles.HexNumber);
      // The POS version passed to the control is this assembly's own version.
      Version posVersion = Assembly.GetExecutingAssembly().GetName().Version;
      try {
        container = new Container(parent, posType, posVersion, languageCode, sLogPath, tempPath, configFile);
        if(null == container)
          error = ermSolveTraErrors.NoControl;
      } catch(Exception) {
        error = ermSolveTraErrors.NoControl;
      }
    }
    //
    if(error == ermSolveTraErrors.None && null != container)
      Application.Run(container);
    return (int)error;
  }

  /// <summary>
  /// The file name is sLogPath followed directly by 14 digits of local time and ".err", so sLogPath
  /// needs a trailing separator. The file is opened in append mode, so reports within the same
  /// second go into one file.
  /// </summary>
  public static void WriteCrashReport(string message)
  {
      using (System.IO.StreamWriter writer = new System.IO.StreamWriter(sLogPath + System.DateTime.Now.ToString("yyyyMMddHHmmss.err"), true))
      {
          writer.Write(message);
      }
  }

  /// <summary>
  /// ExitThread ends the message loop, and the Kill in finally ends the process even if ExitThread
  /// throws.
  /// </summary>
  private static void HaveANiceDeath() {
    try {
      Application.ExitThread();
    } catch(Exception) {
    } finally {
      Process.GetCurrentProcess().Kill();
    }
  }
}

/// <summary>
/// One graphical asset, saved as a local file. Its public properties are what the JSON posted to
/// the host contains.
/// </summary>
internal class StreamedGraphicalAsset {

  private string fSessionId;
  private string fProductName;
  private string fItemType;
  private string fAxis;
  private string fUrl;
  private HttpStatusCode fErrorCode;
  private string fErrorDescription;
  private bool fShapeInline;
  private string fAssetCode;

  public StreamedGraphicalAsset(Product product, GraphicalAsset asset, string tempPath) {
    fItemType = asset.ItemType;
    fUrl = asset.ShapeUrl;
    fSessionId = product.SessionId;
    fProductName = product.Code;
    // The local file path is the temp path joined directly with the file name from the shape URL,
    // so a URL ending in a.png maps to the temp path plus a.png.
    fAxis = tempPath + Path.GetFileName(asset.ShapeUrl);
    // A zero code means no error has been recorded.
    fErrorCode = (HttpStatusCode)0;
    fErrorDescription = string.Empty;
    // Inline base64 data is written to the file at once, and the shape is marked inline so
    // Download skips the network.
    if(!string.IsNullOrEmpty(asset.Shape64)) {
      byte[] tmp = System.Convert.FromBase64String(asset.Shape64);
      System.IO.File.WriteAllBytes(fAxis, tmp);
      fShapeInline = true;
    }
    fAssetCode = "";
  }

  /// <summary>
  /// Returns true when the shape is inline or the request succeeded, and false after a
  /// WebException, whose status is then stored in ErrorCode and ErrorDescription.
  /// </summary>
  public bool Download() {
    HttpWebRequest request = null;
    HttpWebResponse response = null;
    bool ret = false;
    if(!fShapeInline) {
      try {
        request = (HttpWebRequest)WebRequest.Create(fUrl);
        // The request uses HTTP/1.0 without keep-alive.
        request.KeepAlive = false;
        request.ProtocolVersion = HttpVersion.Version10;
        response = (HttpWebResponse)request.GetResponse();
        ret = true;
      } catch(WebException exc) {
        // If the NPC is deactivated, the response will be null, from the server.
        if(exc.Response != null) {
          fErrorCode = ((HttpWebResponse)exc.Response).StatusCode;
          fErrorDescription = ((HttpWebResponse)exc.Response).StatusDescription;
        } else
          fErrorCode = HttpStatusCode.InternalServerError; // Unfortunatly there is no specific error code for this scenario so we take Internal Server error.
      }
      if(ret && request != null && response != null)
        if(!File.Exists(fAxis)) {
          using(Stream responseStream = response.GetResponseStream()) {
            long length = response.ContentLength;
            byte[] wholeFile = ReadFullStream(responseStream, length);
            using(var fileStream = new FileStream(fAxis, FileMode.CreateNew)) {
              fileStream.Write(wholeFile, 0, wholeFile.Length);
            }
          }
        }
    } else
        ret = true;
    if(null != response)
      response.Close();
    return ret;
  }

  public string SessionId {
    get { return fSessionId; }
  }

  public string ProductName {
    get { return fProductName; }
  }

  public string ItemType {
    get { return fItemType; }
  }

  public string Axis {
    get { return fAxis; }
  }

  public string URL {
    get { return fUrl; }
  }

  public string AssetCode {
    get { return fAssetCode; }
    set { fAssetCode = value; }
  }

  public HttpStatusCode ErrorCode {
    get { return fErrorCode; }
  }

  public string ErrorDescription {
    get { return fErrorDescription; }
  }

  /// <summary>
  /// Reads to the end of the stream into an exact-size array. For example, with length 10 and 25
  /// bytes, the buffer grows to 20 and then 40 and is finally cut to 25.
  /// </summary>
  private byte[] ReadFullStream(Stream stream, long length) {
    // An unknown (-1) or zero length starts with a 32 KB buffer that grows as it fills.
    if(length < 1)
      length = 32768;
    byte[] buffer = new byte[length];
    int read = 0;
    int chunk;
    while((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0) {
      read += chunk;

      // If we've reached the end of our buffer, check to see if there's
      // any more information
      if(read == buffer.Length) {
        // A full buffer may mean the stream ended exactly there, so one byte is probed before
        // growing the buffer.
        int nextByte = stream.ReadByte();

        // End of stream? If so, we're done
        if(nextByte == -1) {
          return buffer;
        }

        // Nope. Resize the buffer, put in the byte we've just
        // read, and continue
        byte[] newBuffer = new byte[buffer.Length * 2];
        Array.Copy(buffer, newBuffer, buffer.Length);
        newBuffer[read] = (byte)nextByte;
        buffer = newBuffer;
        read++;
      }
    }
    // Buffer is now too big. Shrink it.
    byte[] ret = new byte[read];
    Array.Copy(buffer, ret, read);
    return ret;
  }

}

  /// <summary>
  /// Class used on PCS Swith dll (obsolete)
  /// </summary>
  [Serializable]
  public class ProductSwitch {
    private Product fFrom;
    private SwitchStatus fStatus;
    private Product fTo;

    public ProductSwitch(Product from, SwitchStatus status, Product to) {
      fFrom = from;
      fStatus = status;
      fTo = to;
    }

    public Product From {
      get { return fFrom; }
    }

    public SwitchStatus Status {
      get { return fStatus; }
    }

    public Product To {
      get { return fTo; }
    }
  }

  /// <summary>
  /// Class used on PCS Swith dll
  /// </summary>
  [Serializable]
  public class CatalogueSwitch {
    private CatalogVersion fFrom;
    private SwitchStatus fStatus;
    private CatalogVersion fTo;

    public CatalogueSwitch(CatalogVersion from, SwitchStatus status, CatalogVersion to) {
      fFrom = from;
      fStatus = status;
      fTo = to;
    }

    public CatalogVersion From {
      get { return fFrom; }
    }

    public SwitchStatus Status {
      get { return fStatus; }
    }

    public CatalogVersion To {
      get { return fTo; }
    }
  }
}
