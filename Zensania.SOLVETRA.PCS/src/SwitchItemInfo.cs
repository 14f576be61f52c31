/*
 * Immutable data holders for a switch operation: a context carrying a status, item identifiers and
 * an optional child-issue flag; a request pairing an identifier with a target; and a result
 * pairing a product with its sub-status and outcome.
 */
using System;
using System.Collections.Generic;
namespace Zensania.SOLVETRA.PCS
{
    internal partial class ProductMgr
    {
	}
	public class SwitchItemContextInfo
	{
		/// <summary>
		/// Null only when the status-only constructor is used, so null means the flag was never
		/// supplied, unlike an explicit false.
		/// </summary>
		private readonly bool? hasChildIssueValue;
		public IList<string> ItemIdentifiers
		{
			get;
		}

		public SwitchStatus Status
		{
			get;
		}
		public bool? HasChildIssue
		{
			get
			{
				return hasChildIssueValue;
			}
		}
		public SwitchItemContextInfo(SwitchStatus status)
		{
			Status = status;
			// Starts empty, so ItemIdentifiers is never null.
			ItemIdentifiers = new List<string>(1);
			hasChildIssueValue = null;
		}
		public SwitchItemContextInfo(SwitchStatus status, IList<string> lstItemIdentifiers, bool hasChildIssue = false)
		{
			Status = status;
			// The list is stored as given, not copied, so later changes by the caller show through
			// ItemIdentifiers.
			ItemIdentifiers = lstItemIdentifiers ?? throw new ArgumentNullException(nameof(lstItemIdentifiers), "To provide an empty list, use other class constructor!");
			hasChildIssueValue = hasChildIssue;
		}
	}
	public class SwitchItemInfo
	{
		public string ItemIdentifier
		{
			get;
		}
		public SwitchTarget Target
		{
			get;
		}
		/// <summary>
		/// Leaving out the target gives SwitchTarget.Undefined; the identifier is stored unchecked
		/// and may be null.
		/// </summary>
		public SwitchItemInfo(string itemIdentifier, SwitchTarget target = SwitchTarget.Undefined)
		{
			ItemIdentifier = itemIdentifier;
			Target = target;
		}
	}
	public class SwitchItemResultInfo
	{
		public Product Item
		{
			get;
		}
		public SwitchResult Result
		{
			get;
		}
		public SwitchSubStatus SubStatusReturn
		{
			get;
		}
		public SwitchItemResultInfo(Product item, SwitchSubStatus subStatusReturn, SwitchResult result)
		{
			Item = item;
			SubStatusReturn = subStatusReturn;
			Result = result;
		}
	}
}
