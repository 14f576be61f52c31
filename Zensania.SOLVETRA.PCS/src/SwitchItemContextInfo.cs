using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Class SwitchItemContextInfo.
    /// </summary>
    public class SwitchItemContextInfo<T>
    {
        /// <summary>
        /// The catalog versions
        /// </summary>
        private readonly IList<T> _mItems;
        /// <summary>
        /// The status
        /// </summary>
        private readonly SwitchStatus _mStatus;

        /// <summary>
        /// Gets the switchable catalog versions.
        /// </summary>
        /// <value>Swithchable Catalog Versions.</value>
        public IList<T> Items { get { return _mItems; } }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public SwitchStatus Status { get { return _mStatus; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchItemContextInfo{T}"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        public SwitchItemContextInfo(SwitchStatus status)
        {
            _mStatus = status;
            // Starts empty with room for one item; Items is exposed as a mutable list that callers
            // can add to.
            _mItems = new List<T>(1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchItemContextInfo{T}"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="lstItems">The items.</param>
        /// <exception cref="System.ArgumentNullException">lstItems;To provide an empty list, use other class constructor!</exception>
        public SwitchItemContextInfo(SwitchStatus status, IList<T> lstItems)
        {
            // Null is rejected so Items is never null; an empty list is supplied by the
            // single-argument constructor.
            if (lstItems == null)
            {
                throw new ArgumentNullException("lstItems", "To provide an empty list, use other class constructor!");
            }
            _mStatus = status;
            // The given list is kept as is rather than copied, so later changes by the caller show
            // through Items.
            _mItems = lstItems;
        }

    }
}
