using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the switch mode.
    /// </summary>
    public enum SwitchMode
    {
        /// <summary>
        /// No mode used
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Latest version
        /// </summary>
        LatestVersion = 1,

        /// <summary>
        /// Comparison
        /// </summary>
        Comparison = 2,

        /// <summary>
        /// Limited to the products given, as the host asks for them
        /// </summary>
        Limited = 3
    }

    /// <summary>
    /// Represents the switch result.
    /// </summary>
    public enum SwitchResult
    {
        /// <summary>
        /// Failed
        /// </summary>
        Failed = 0,

        /// <summary>
        /// Succeeded
        /// </summary>
        Success = 1
    }

    /// <summary>
    /// Represents the switch status.
    /// </summary>
    public enum SwitchStatus
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// No PCS update
        /// </summary>
        NoUpdate = 1,

        /// <summary>
        /// Update
        /// </summary>
        Update = 2,

        /// <summary>
        /// Update required
        /// </summary>
        UpdateRequired = 4,

        /// <summary>
        /// Offical discarded
        /// </summary>
        ItemRetired = 8,

        /// <summary>
        /// Discontinued
        /// </summary>
        Discontinued = 16,

        /// <summary>
        /// Child discontinued
        /// </summary>
        ChildCatalogDiscontinued = 32,

        /// <summary>
        /// The child has been deleted
        /// </summary>
        ChildDeleted = 64,

        /// <summary>
        /// Child update
        /// </summary>
        ChildUpdate = 128,

        /// <summary>
        /// Child update required
        /// </summary>
        ChildUpdateRequired = 256,

        /// <summary>
        /// The child option state has changed
        /// </summary>
        OptionStateModified = 512,

        /// <summary>
        /// The child has incompatible behavior with parent
        /// </summary>
        ChildIncompatible = 1024,

        /// <summary>
        /// Product switch error
        /// </summary>
        SwitchError = 32768
    }

    /// <summary>
    /// Represents the sub switch status.
    /// </summary>
    public enum SwitchSubStatus
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// No PCS update
        /// </summary>
        NoUpdate = 1,

        /// <summary>
        /// Configuration updated
        /// </summary>
        ConfigurationUpdate = 2
    }

    /// <summary>
    ///  Represents the switch target.
    /// </summary>
    public enum SwitchTarget
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Switching in the same catalog
        /// </summary>
        Owner = 1,

        /// <summary>
        /// Switching to a different catalog
        /// </summary>
        CrossCatalog = 2
    }

    /// <summary>
    /// Represents the synchronization type.
    /// </summary>
    public enum SynchronizationType
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Document
        /// </summary>
        Document = 1,

        /// <summary>
        /// Products
        /// </summary>
        Product = 2
    }

    /// <summary>
    /// Represents the synchronization type.
    /// </summary>
    public enum SynchronizeDocumentType
    {
        /// <summary>
        /// An undefined value used for unknown command.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Be notified that project has been opened.
        /// </summary>
        Opening = 1,

        /// <summary>
        /// Be notified that project has gain/lost focus.
        /// </summary>
        Focussing = 2,

        /// <summary>
        /// Be notified that project has been closed.
        /// </summary>
        Closing = 3
    }

    /// <summary>
    /// Represents the synchronization type.
    /// </summary>
    public enum SynchronizeProductType
    {
        /// <summary>
        /// An undefined value used for unknown command.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Be notified that product(s) have been added.
        /// </summary>
        Adding = 1,

        /// <summary>
        /// Be notified that product(s) have been copied.
        /// </summary>
        Copying = 2,

        /// <summary>
        /// Be notified that product(s) have been pasted.
        /// </summary>
        Pasting = 3,

        /// <summary>
        /// Be notified that product(s) have been modified.
        /// </summary>
        Updating = 4,

        /// <summary>
        /// Be notified that product(s) have been deleted.
        /// </summary>
        Deleting = 5,

        /// <summary>
        /// Be notified that product(s) have been temporary deleted before replacing by a newer version.
        /// </summary>
        DeletingForReplace = 6
    }

    /// <summary>
    /// Contract for finding outdated products and switching them to another version.
    /// GetSwitchItemReport uses LatestVersion unless another mode is given, and its result arrives
    /// through SwitchItemReportCompleted. SwitchItems takes a dictionary keyed by item identifier,
    /// so each item can appear at most once per request. Each entry carries the switch information
    /// for that item, and the outcome is reported through SwitchItemCompleted. SwitchStatus values
    /// are powers of two up to ChildIncompatible at 1024, with SwitchError at 32768, so separate
    /// bits are kept free for the statuses. One item can therefore hold several statuses at once,
    /// for example Update combined with ChildDeleted gives 2 + 64 = 66. The enum carries no Flags
    /// attribute, however, so such combined values print as plain numbers, not as names.
    /// </summary>
    public interface ISwitchable
    {
        /// <summary>
        /// Occurs when a request for getting switch information was sent to PCS.
        /// </summary>
        event PCSEvents.SwitchItemReportHandler SwitchItemReportCompleted;

        /// <summary>
        /// Occurs when switch has completed.
        /// </summary>
        event PCSEvents.SwitchItemHandler SwitchItemCompleted;

        /// <summary>
        /// Occurs when a switch view is ready.
        /// </summary>
        event PCSEvents.ViewReadyHandler SwitchItemViewReady;

        /// <summary>
        /// Gets the switch item view user control.
        /// </summary>
        /// <value>The switch item view.</value>
        PCSUserControl SwitchItemView { get; }

        /// <summary>
        /// Browses the switch item view.
        /// </summary>
        void BrowseSwitchItem();

        /// <summary>
        /// Gets the switch item report.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint GetSwitchItemReport(SwitchMode mode = SwitchMode.LatestVersion, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Requests the item switch, using the dictionary with the item id as key and the corresponding switch info as the value.
        /// </summary>
        /// <param name="dic">The dictionary containing the switch items information.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint SwitchItems(IDictionary<string, SwitchItemInfo> dic, MetricsInformation metricsInfo = null);
    }
}
