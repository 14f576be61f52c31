using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// The delegates of the events raised by the PCS interfaces and managers.
    /// </summary>
    public static class PCSEvents
    {
        /// <summary>Handles the ConfigurationChanged event.</summary>
        public delegate void ConfigurationHandler(IPCS sender, ConfigurationEventArgs e);
        /// <summary>Handles the ConfigurationInformationCompleted event.</summary>
        public delegate void ConfigurationInformationHandler(IPCS sender, ConfigurationInformationEventArgs e);
        /// <summary>Handles the ConsoleMessage event.</summary>
        public delegate void ConsoleMessageHandler(IPCS sender, string message);
        /// <summary>Handles the ContentSelection event.</summary>
        public delegate void ContentSelectionHandler(IPCS sender, ContentEventArgs e);
        /// <summary>Handles the DocumentStateChanged event.</summary>
        public delegate void DocumentStateHandler(IPCS sender, DocumentStateArgs e);
        /// <summary>Handles the DynamicProfilesReceived event.</summary>
        public delegate void DynamicProfilesHandler(IPCS sender, IDictionary<string, string> profiles, ApiCallResult result);
        /// <summary>Handles the GraphicalAssetsCompleted and GraphicalAssetsReceived events.</summary>
        public delegate void GraphicalAssetsHandler(IPCS sender, GraphicalAssetsArgs e);
        /// <summary>Handles the HighlightProductChanged event.</summary>
        public delegate void HighlightProductHandler(IPCS sender, HighlightProductEventArgs e);
        /// <summary>Handles the ReportCompleted event.</summary>
        public delegate void JSONReportHandler(IPCS sender, ReportEventArgs e);
        /// <summary>Handles the LanConnected event.</summary>
        public delegate void LanConnectionHandler(IPCS sender, LanConnectionEventArgs e);
        /// <summary>Handles the TokenRenewed event.</summary>
        public delegate void LoginTokenHandler(IPCS sender, AuthenticationEventArgs e);
        /// <summary>Handles the PreferenceCreated, PreferenceDeleted and PreferenceUpdated events.</summary>
        public delegate void PreferenceHandler(IPCS sender, PreferenceEventArgs e);
        /// <summary>Handles the PreferenceGotten event.</summary>
        public delegate void PreferenceValueHandler(IPCS sender, PreferenceValueEventArgs e);
        /// <summary>Handles the AddProduct and ReplaceProduct events.</summary>
        public delegate void ProductHandler(IPCS sender, ProductEventArgs e);
        /// <summary>Handles the SearchCatalogsCompleted event.</summary>
        public delegate void SearchCatalogHandler(IPCS sender, SearchCatalogEventArgs e);
        /// <summary>Handles the SearchProductsCompleted event.</summary>
        public delegate void SearchProductHandler(IPCS sender, SearchProductEventArgs e);
        /// <summary>Handles the SessionRenewalCompleted and SessionRenewalRequested events.</summary>
        public delegate void SessionRenewalHandler(IPCS sender, SessionRenewalArgs e);
        /// <summary>Handles the SwitchItemCompleted event.</summary>
        public delegate void SwitchItemHandler(IPCS sender, SwitchItemEventArgs<Product> e);
        /// <summary>Handles the SwitchItemReportCompleted event.</summary>
        public delegate void SwitchItemReportHandler(IPCS sender, SwitchItemReportEventArgs e);
        /// <summary>Handles the SynchronizationCompleted event.</summary>
        public delegate void SynchronizationHandler(IPCS sender, SynchronizationEventArgs e);
        /// <summary>Handles the UndoRedoCompleted event.</summary>
        public delegate void UndoRedoHandler(IPCS sender, UndoRedoEventArgs e);
        /// <summary>Handles the UrlLinkClicked event.</summary>
        public delegate void UrlLinkHandler(IPCS sender, UrlEventArgs e);
        /// <summary>Handles the UserLogged and UserUnlogged events.</summary>
        public delegate void UserHandler(IPCS sender, UserEventArgs e);
        /// <summary>Handles the LicenseChanged event.</summary>
        public delegate void UserLicenseHandler(IPCS sender, string licenseId);
        /// <summary>Handles the AccountViewReady, ConfigurationViewReady, ContentViewReady, LoginViewReady and SwitchItemViewReady events.</summary>
        public delegate void ViewReadyHandler(IPCS sender, ViewReadyEventArgs e);
        /// <summary>Handles the JavascriptJSONStringCallback event.</summary>
        public delegate void JavascriptJSONStringHandler(string json, string callbackData);
    }

    /// <summary>
    /// The data of the AddProduct and ReplaceProduct events.
    /// </summary>
    public class ProductEventArgs : EventArgs
    {
        internal ProductEventArgs(Product product, bool isDrag, ApiCallResult result, MetricsInformation metrics)
        {
            ProductInfo = product;
            IsDrag = isDrag;
            Result = result;
            Metrics = metrics;
        }
        public Product ProductInfo { get; }
        public bool IsDrag { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    /// <summary>
    /// The data of the ContentSelection event.
    /// </summary>
    public class ContentEventArgs : EventArgs
    {
        internal ContentEventArgs(Product product, ApiCallResult result)
        {
            ProductInfo = product;
            Result = result;
        }
        public Product ProductInfo { get; }
        public ApiCallResult Result { get; }
    }

    /// <summary>
    /// The data of the SearchCatalogsCompleted event.
    /// </summary>
    public class SearchCatalogEventArgs : EventArgs
    {
        internal SearchCatalogEventArgs(uint transactionId, SearchProductType type, string subType, IList<CatalogVersion> catalogs, ApiCallResult result)
        {
            TransactionId = transactionId;
            Type = type;
            SubType = subType;
            Catalogs = catalogs;
            Result = result;
        }
        public uint TransactionId { get; }
        public SearchProductType Type { get; }
        public string SubType { get; }
        public IList<CatalogVersion> Catalogs { get; }
        public ApiCallResult Result { get; }
    }

    /// <summary>
    /// The data of the SearchProductsCompleted event.
    /// </summary>
    public class SearchProductEventArgs : EventArgs
    {
        internal SearchProductEventArgs(uint transactionId, SearchProductType type, string subType, IList<Product> products, ApiCallResult result)
        {
            TransactionId = transactionId;
            Type = type;
            SubType = subType;
            Products = products;
            Result = result;
        }
        public uint TransactionId { get; }
        public SearchProductType Type { get; }
        public string SubType { get; }
        public IList<Product> Products { get; }
        public ApiCallResult Result { get; }
    }

    /// <summary>
    /// The data of the AccountViewReady, ConfigurationViewReady, ContentViewReady, LoginViewReady and SwitchItemViewReady events.
    /// </summary>
    public class ViewReadyEventArgs : EventArgs
    {
        internal ViewReadyEventArgs(PCSUserControl view, bool isReady)
        {
            View = view;
            IsReady = isReady;
        }
        public PCSUserControl View { get; }
        public bool IsReady { get; }
    }

    /// <summary>
    /// The data of the GraphicalAssetsCompleted event.
    /// </summary>
    public class GraphicalAssetsArgs : EventArgs
    {
        internal GraphicalAssetsArgs(uint transactionId, List<GraphicalAsset> assets, Product sourceProduct, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId;
            Assets = assets;
            SourceProduct = sourceProduct;
            Result = result;
            Metrics = metrics;
            AssetCode = transactionId.ToString();
        }
        public uint TransactionId { get; }
        public List<GraphicalAsset> Assets { get; }
        public Product SourceProduct { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
        public string AssetCode { get; }
    }

    /// <summary>
    /// The data of the SynchronizationCompleted event.
    /// </summary>
    public class SynchronizationEventArgs : EventArgs
    {
        internal SynchronizationEventArgs(uint transactionId, SynchronizationType type, uint subType, IList<Product> products, string undoTransactionId, ApiCallResult result, MetricsInformation metrics)
            : this(transactionId, type, subType, (string)null, undoTransactionId, result, metrics)
        {
            Products = products;
        }
        internal SynchronizationEventArgs(uint transactionId, SynchronizationType type, uint subType, string jsonData, string undoTransactionId, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId;
            Type = type;
            SubType = subType;
            JsonData = jsonData;
            UndoTransactionId = undoTransactionId;
            Result = result;
            Metrics = metrics;
        }
        public uint TransactionId { get; }
        public SynchronizationType Type { get; }
        public uint SubType { get; }
        public IList<Product> Products { get; }
        public string JsonData { get; }
        public string UndoTransactionId { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    /// <summary>
    /// The data of the ConfigurationChanged event.
    /// </summary>
    public class ConfigurationEventArgs : EventArgs
    {
        internal ConfigurationEventArgs(IList<Product> products, string documentState, ConfigurationChangeType changeType, string undoTransactionId, string documentId, ApiCallResult result, MetricsInformation metrics)
        {
            Products = products;
            DocumentState = documentState;
            ChangeType = changeType;
            UndoTransactionId = undoTransactionId;
            DocumentId = documentId;
            Result = result;
            Metrics = metrics;
        }
        public IList<Product> Products { get; }
        public string DocumentState { get; }
        public ConfigurationChangeType ChangeType { get; }
        public string UndoTransactionId { get; }
        public string DocumentId { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    /// <summary>
    /// The data of the ConfigurationInformationCompleted event.
    /// </summary>
    public class ConfigurationInformationEventArgs : EventArgs
    {
        internal ConfigurationInformationEventArgs(uint transactionId, ConfigurationInformation information, ApiCallResult result)
        {
            TransactionId = transactionId;
            Information = information;
            Result = result;
        }
        public uint TransactionId { get; }
        public ConfigurationInformation Information { get; }
        public ApiCallResult Result { get; }
    }

    /// <summary>
    /// The data of the DocumentStateChanged event.
    /// </summary>
    public class DocumentStateArgs : EventArgs
    {
        internal DocumentStateArgs(string docUID, string documentState, int changeSource, string undoTransactionId, ApiCallResult result)
        {
            DocUID = docUID;
            DocumentState = documentState;
            ChangeSource = changeSource;
            UndoTransactionId = undoTransactionId;
            Result = result;
        }
        public string DocUID { get; }
        public string DocumentState { get; }
        public int ChangeSource { get; }
        public string UndoTransactionId { get; }
        public ApiCallResult Result { get; }
    }

    /// <summary>
    /// The data of the HighlightProductChanged event.
    /// </summary>
    public class HighlightProductEventArgs : EventArgs
    {
        internal HighlightProductEventArgs(IList<string> productUIDs, ApiCallResult result)
        {
            ProductUIDs = productUIDs;
            Result = result;
        }
        public IList<string> ProductUIDs { get; }
        public ApiCallResult Result { get; }
    }

    /// <summary>
    /// The data of the UndoRedoCompleted event.
    /// </summary>
    public class UndoRedoEventArgs : EventArgs
    {
        internal UndoRedoEventArgs(uint transactionId, string documentState, RollbackActionType type, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId;
            DocumentState = documentState;
            Type = type;
            Result = result;
            Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string DocumentState { get; }
        public RollbackActionType Type { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    /// <summary>
    /// The data of the UserLogged and UserUnlogged events.
    /// </summary>
    public class UserEventArgs : EventArgs
    {
        internal UserEventArgs(User user, LoginMode mode)
        {
            UserInfo = user;
            Mode = mode;
        }
        public User UserInfo { get; }
        public LoginMode Mode { get; }
    }

    /// <summary>
    /// The data of the TokenRenewed event.
    /// </summary>
    public class AuthenticationEventArgs : EventArgs
    {
        internal AuthenticationEventArgs(string tokenKey, string tokenValue)
        {
            TokenKey = tokenKey;
            TokenValue = tokenValue;
        }
        public string TokenKey { get; }
        public string TokenValue { get; }
    }

    /// <summary>
    /// The data of the SessionRenewalCompleted and SessionRenewalRequested events.
    /// </summary>
    public class SessionRenewalArgs : EventArgs
    {
        internal SessionRenewalArgs(LoginMode mode)
        {
            Mode = mode;
        }
        public LoginMode Mode { get; }
    }

    /// <summary>
    /// The data of the UrlLinkClicked event.
    /// </summary>
    public class UrlEventArgs : EventArgs
    {
        internal UrlEventArgs(Uri url)
        {
            Url = url;
        }
        public Uri Url { get; }
        /// <summary>Set by a handler to let the PCS open the link itself.</summary>
        public bool UrlManagedByPCS { get; set; }
    }

    /// <summary>
    /// The data of the LanConnected event.
    /// </summary>
    public class LanConnectionEventArgs : EventArgs
    {
        internal LanConnectionEventArgs(bool connected, ErrorInfo error)
        {
            Connected = connected;
            Error = error;
        }
        public bool Connected { get; }
        public ErrorInfo Error { get; }
    }

    /// <summary>
    /// The data of the PreferenceCreated, PreferenceDeleted and PreferenceUpdated events.
    /// </summary>
    public class PreferenceEventArgs : EventArgs
    {
        internal PreferenceEventArgs(uint transactionId, string preferenceId, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId;
            PreferenceId = preferenceId;
            Result = result;
            Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string PreferenceId { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    /// <summary>
    /// The data of the PreferenceGotten event.
    /// </summary>
    public class PreferenceValueEventArgs : EventArgs
    {
        internal PreferenceValueEventArgs(uint transactionId, string jsonValue, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId;
            JsonValue = jsonValue;
            Result = result;
            Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string JsonValue { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    /// <summary>
    /// The data of the ReportCompleted event.
    /// </summary>
    public class ReportEventArgs : EventArgs
    {
        internal ReportEventArgs(uint transactionId, string docUID, string jsonReport, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId;
            DocUID = docUID;
            JsonReport = jsonReport;
            Result = result;
            Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string DocUID { get; }
        public string JsonReport { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    /// <summary>
    /// The data of the SwitchItemReportCompleted event.
    /// </summary>
    public class SwitchItemReportEventArgs : EventArgs
    {
        internal SwitchItemReportEventArgs(uint transactionId, ApiCallResult result)
        {
            TransactionId = transactionId;
            Result = result;
        }
        public uint TransactionId { get; }
        public ApiCallResult Result { get; set; }
        /// <summary>The report of each item, by its session id.</summary>
        public IDictionary<string, SwitchItemContextInfo> Items { get; } = new Dictionary<string, SwitchItemContextInfo>();
        internal void AddItem(string sessionId, SwitchItemContextInfo info)
        {
            if (!Items.ContainsKey(sessionId)) { Items.Add(sessionId, info); }
        }
    }

    /// <summary>
    /// The answer to an apply request; the products switched are also given by product in SwitchInfo.
    /// </summary>
    public class SwitchItemEventArgs : SwitchItemEventArgs<Product>
    {
        internal SwitchItemEventArgs(uint transactionId, ApiCallResult result)
        {
            TransactionId = transactionId;
            Result = result;
        }
        public uint TransactionId { get; }
        public ApiCallResult Result { get; set; }
        /// <summary>The result of each item, by its session id.</summary>
        public IDictionary<string, SwitchItemResultInfo> Items { get; } = new Dictionary<string, SwitchItemResultInfo>();
        internal void AddItem(string sessionId, SwitchItemResultInfo info)
        {
            if (!Items.ContainsKey(sessionId)) { Items.Add(sessionId, info); }
        }
    }
}
