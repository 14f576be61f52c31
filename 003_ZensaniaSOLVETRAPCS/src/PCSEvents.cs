using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// The delegates of the events raised by the PCS interfaces and managers.
    /// </summary>
    public static class PCSEvents
    {
        public delegate void ConfigurationHandler(IPCS sender, ConfigurationEventArgs e);
        public delegate void ConfigurationInformationHandler(IPCS sender, ConfigurationInformationEventArgs e);
        public delegate void ConsoleMessageHandler(IPCS sender, string message);
        public delegate void ContentSelectionHandler(IPCS sender, ContentEventArgs e);
        public delegate void DocumentStateHandler(IPCS sender, DocumentStateArgs e);
        public delegate void DynamicProfilesHandler(IPCS sender, IDictionary<string, string> profiles, ApiCallResult result);
        public delegate void GraphicalAssetsHandler(IPCS sender, GraphicalAssetsArgs e);
        public delegate void HighlightProductHandler(IPCS sender, HighlightProductEventArgs e);
        public delegate void JSONReportHandler(IPCS sender, ReportEventArgs e);
        public delegate void LanConnectionHandler(IPCS sender, LanConnectionEventArgs e);
        public delegate void LoginTokenHandler(IPCS sender, AuthenticationEventArgs e);
        public delegate void PreferenceHandler(IPCS sender, PreferenceEventArgs e);
        public delegate void PreferenceValueHandler(IPCS sender, PreferenceValueEventArgs e);
        public delegate void ProductHandler(IPCS sender, ProductEventArgs e);
        public delegate void SearchCatalogHandler(IPCS sender, SearchCatalogEventArgs e);
        public delegate void SearchProductHandler(IPCS sender, SearchProductEventArgs e);
        public delegate void SessionRenewalHandler(IPCS sender, SessionRenewalArgs e);
        public delegate void SwitchItemHandler(IPCS sender, SwitchItemEventArgs<Product> e);
        public delegate void SwitchItemReportHandler(IPCS sender, SwitchItemReportEventArgs e);
        public delegate void SynchronizationHandler(IPCS sender, SynchronizationEventArgs e);
        public delegate void UndoRedoHandler(IPCS sender, UndoRedoEventArgs e);
        public delegate void UrlLinkHandler(IPCS sender, UrlEventArgs e);
        public delegate void UserHandler(IPCS sender, UserEventArgs e);
        public delegate void UserLicenseHandler(IPCS sender, string licenseId);
        public delegate void ViewReadyHandler(IPCS sender, ViewReadyEventArgs e);
        public delegate void JavascriptJSONStringHandler(string json, string callbackData);
    }

    public class ProductEventArgs : EventArgs
    {
        internal ProductEventArgs(Product product, bool isDrag, ApiCallResult result, MetricsInformation metrics)
        {
            ProductInfo = product; IsDrag = isDrag; Result = result; Metrics = metrics;
        }
        public Product ProductInfo { get; }
        public bool IsDrag { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    public class ContentEventArgs : EventArgs
    {
        internal ContentEventArgs(Product product, ApiCallResult result) { ProductInfo = product; Result = result; }
        public Product ProductInfo { get; }
        public ApiCallResult Result { get; }
    }

    public class SearchCatalogEventArgs : EventArgs
    {
        internal SearchCatalogEventArgs(uint transactionId, SearchProductType type, string subType, IList<CatalogVersion> catalogs, ApiCallResult result)
        {
            TransactionId = transactionId; Type = type; SubType = subType; Catalogs = catalogs; Result = result;
        }
        public uint TransactionId { get; }
        public SearchProductType Type { get; }
        public string SubType { get; }
        public IList<CatalogVersion> Catalogs { get; }
        public ApiCallResult Result { get; }
    }

    public class SearchProductEventArgs : EventArgs
    {
        internal SearchProductEventArgs(uint transactionId, SearchProductType type, string subType, IList<Product> products, ApiCallResult result)
        {
            TransactionId = transactionId; Type = type; SubType = subType; Products = products; Result = result;
        }
        public uint TransactionId { get; }
        public SearchProductType Type { get; }
        public string SubType { get; }
        public IList<Product> Products { get; }
        public ApiCallResult Result { get; }
    }

    public class ViewReadyEventArgs : EventArgs
    {
        internal ViewReadyEventArgs(PCSUserControl view, bool isReady) { View = view; IsReady = isReady; }
        public PCSUserControl View { get; }
        public bool IsReady { get; }
    }

    public class GraphicalAssetsArgs : EventArgs
    {
        internal GraphicalAssetsArgs(uint transactionId, List<GraphicalAsset> assets, Product sourceProduct, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId; Assets = assets; SourceProduct = sourceProduct; Result = result; Metrics = metrics;
            AssetCode = transactionId.ToString();
        }
        public uint TransactionId { get; }
        public List<GraphicalAsset> Assets { get; }
        public Product SourceProduct { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
        public string AssetCode { get; }
    }

    public class SynchronizationEventArgs : EventArgs
    {
        internal SynchronizationEventArgs(uint transactionId, SynchronizationType type, uint subType, IList<Product> products, string undoTransactionId, ApiCallResult result, MetricsInformation metrics)
            : this(transactionId, type, subType, (string)null, undoTransactionId, result, metrics)
        {
            Products = products;
        }
        internal SynchronizationEventArgs(uint transactionId, SynchronizationType type, uint subType, string jsonData, string undoTransactionId, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId; Type = type; SubType = subType; JsonData = jsonData; UndoTransactionId = undoTransactionId; Result = result; Metrics = metrics;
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

    public class ConfigurationEventArgs : EventArgs
    {
        internal ConfigurationEventArgs(IList<Product> products, string documentState, ConfigurationChangeType changeType, string undoTransactionId, string documentId, ApiCallResult result, MetricsInformation metrics)
        {
            Products = products; DocumentState = documentState; ChangeType = changeType; UndoTransactionId = undoTransactionId; DocumentId = documentId; Result = result; Metrics = metrics;
        }
        public IList<Product> Products { get; }
        public string DocumentState { get; }
        public ConfigurationChangeType ChangeType { get; }
        public string UndoTransactionId { get; }
        public string DocumentId { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    public class ConfigurationInformationEventArgs : EventArgs
    {
        internal ConfigurationInformationEventArgs(uint transactionId, ConfigurationInformation information, ApiCallResult result)
        {
            TransactionId = transactionId; Information = information; Result = result;
        }
        public uint TransactionId { get; }
        public ConfigurationInformation Information { get; }
        public ApiCallResult Result { get; }
    }

    public class DocumentStateArgs : EventArgs
    {
        internal DocumentStateArgs(string docUID, string documentState, int changeSource, string undoTransactionId, ApiCallResult result)
        {
            DocUID = docUID; DocumentState = documentState; ChangeSource = changeSource; UndoTransactionId = undoTransactionId; Result = result;
        }
        public string DocUID { get; }
        public string DocumentState { get; }
        public int ChangeSource { get; }
        public string UndoTransactionId { get; }
        public ApiCallResult Result { get; }
    }

    public class HighlightProductEventArgs : EventArgs
    {
        internal HighlightProductEventArgs(IList<string> productUIDs, ApiCallResult result) { ProductUIDs = productUIDs; Result = result; }
        public IList<string> ProductUIDs { get; }
        public ApiCallResult Result { get; }
    }

    public class UndoRedoEventArgs : EventArgs
    {
        internal UndoRedoEventArgs(uint transactionId, string documentState, RollbackActionType type, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId; DocumentState = documentState; Type = type; Result = result; Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string DocumentState { get; }
        public RollbackActionType Type { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    public class UserEventArgs : EventArgs
    {
        internal UserEventArgs(User user, LoginMode mode) { UserInfo = user; Mode = mode; }
        public User UserInfo { get; }
        public LoginMode Mode { get; }
    }

    public class AuthenticationEventArgs : EventArgs
    {
        internal AuthenticationEventArgs(string tokenKey, string tokenValue) { TokenKey = tokenKey; TokenValue = tokenValue; }
        public string TokenKey { get; }
        public string TokenValue { get; }
    }

    public class SessionRenewalArgs : EventArgs
    {
        internal SessionRenewalArgs(LoginMode mode) { Mode = mode; }
        public LoginMode Mode { get; }
    }

    public class UrlEventArgs : EventArgs
    {
        internal UrlEventArgs(Uri url) { Url = url; }
        public Uri Url { get; }
        /// <summary>Set by a handler to let the PCS open the link itself.</summary>
        public bool UrlManagedByPCS { get; set; }
    }

    public class LanConnectionEventArgs : EventArgs
    {
        internal LanConnectionEventArgs(bool connected, ErrorInfo error) { Connected = connected; Error = error; }
        public bool Connected { get; }
        public ErrorInfo Error { get; }
    }

    public class PreferenceEventArgs : EventArgs
    {
        internal PreferenceEventArgs(uint transactionId, string preferenceId, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId; PreferenceId = preferenceId; Result = result; Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string PreferenceId { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    public class PreferenceValueEventArgs : EventArgs
    {
        internal PreferenceValueEventArgs(uint transactionId, string jsonValue, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId; JsonValue = jsonValue; Result = result; Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string JsonValue { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    public class ReportEventArgs : EventArgs
    {
        internal ReportEventArgs(uint transactionId, string docUID, string jsonReport, ApiCallResult result, MetricsInformation metrics)
        {
            TransactionId = transactionId; DocUID = docUID; JsonReport = jsonReport; Result = result; Metrics = metrics;
        }
        public uint TransactionId { get; }
        public string DocUID { get; }
        public string JsonReport { get; }
        public ApiCallResult Result { get; }
        public MetricsInformation Metrics { get; }
    }

    public class SwitchItemReportEventArgs : EventArgs
    {
        internal SwitchItemReportEventArgs(uint transactionId, ApiCallResult result) { TransactionId = transactionId; Result = result; }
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
        internal SwitchItemEventArgs(uint transactionId, ApiCallResult result) { TransactionId = transactionId; Result = result; }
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
