using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Implements the <see cref="EventArgs"/>.
    /// Use this class to pass item switching status service-specific object for switching.
    /// </summary>
    public class SwitchItemEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Gets the switch info.
        /// </summary>
        /// <value>The switch info.</value>
        public IDictionary<T, SwitchItemContextInfo<T>> SwitchInfo { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchItemEventArgs{T}"/> class.
        /// </summary>
        public SwitchItemEventArgs()
        {
            // Keys are matched by RefComparer rather than the default comparer, so two items that
            // are equal by value can each get their own entry.
            SwitchInfo = new Dictionary<T, SwitchItemContextInfo<T>>(5, new RefComparer<T>());
        }
        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="contextInfo">The context information.</param>
        internal void AddItem(T item, SwitchItemContextInfo<T> contextInfo)
        {
            // The first context added for an item wins; later calls with the same item are ignored
            // rather than throwing or overwriting.
            if (!SwitchInfo.ContainsKey(item))
            {
                SwitchInfo.Add(item, contextInfo);
            }
        }
    }
}
