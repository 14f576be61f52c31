using System.Collections.Generic;
using System.Windows.Forms;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Defines an item should implement to be able to switch (compare or replace) with other catalog versions.
    /// </summary>
    public interface IItemSwitchable
    {
        /// <summary>
        /// Occurs when switching an item has been completed.
        /// </summary>
        event PCSEvents.SwitchItemHandler SwitchItemCompleted;

        /// <summary>
        /// Gets the switch view.
        /// </summary>
        /// <value>The switch item view.</value>
        UserControl SwitchItemView { get; }

        /// <summary>
        /// Gets the switchable catalog versions.
        /// </summary>
        /// <param name="sourceList">The source list.</param>
        /// <returns>Array of catalog versions.</returns>
        IDictionary<CatalogVersion, SwitchItemContextInfo<CatalogVersion>> GetSwitchableCatalogVersions(IList<CatalogVersion> sourceList);

        /// <summary>
        /// Switches item to any other catalog version.
        /// </summary>
        /// <param name="lstProducts">List of products to switch.</param>
        /// <param name="mode">The mode.</param>
        void SwitchItems(IList<Product> lstProducts, SwitchMode mode = SwitchMode.Comparison);
    }
}
