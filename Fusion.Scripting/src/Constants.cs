/*
 * Publishes named integer codes for scripting as public static fields that the static constructor
 * fills in. These are ordinary mutable fields rather than const, so any code can reassign them,
 * and a value can be read only after the static constructor has run. Codes from different groups
 * often share a value, so a number alone does not show which group it belongs to.
 */
namespace Fusion.Scripting
{
	/// <summary>Constant values defined for scripting.</summary>
	public class Constants
	{
		/// <summary>
		/// Together with kCancel and kOk, this forms a group of three distinct values: 0, 1 and 2.
		/// </summary>
		public static int kBad;

		public static int kCancel;

		public static int kOk;

		public static int kShaderDefaultSourceID;

		public static int kShaderRoomSourceID;

		public static int kShaderUserImageSourceID;

		public static int kUnitAddEvent;

		public static int kUnitDeleteEvent;

		public static int kcgAPApplianceCanopy;

		public static int kcgAPApplianceDishwasher;

		public static int kcgAPApplianceExtractor;

		public static int kcgAPApplianceFreezer;

		public static int kcgAPApplianceFridge;

		public static int kcgAPApplianceHob;

		public static int kcgAPApplianceHobOven;

		public static int kcgAPApplianceOven;

		public static int kcgAPApplianceTallUnit;

		public static int kcgAPApplianceTumbleDrier;

		public static int kcgAPApplianceWashingMachine;

		public static int kcgAPFeatureBaseDrawer;

		public static int kcgAPFeatureEndShelf;

		public static int kcgAPFeatureGlassUnit;

		public static int kcgAPFeatureWallShelf;

		public static int kcgDefaultSeriesID;

		public static int kcgExchangeBalanceAgainstSame;

		public static int kcgExchangeMarkUseUnit;

		public static int kcgNoBalanceGroupForExchangeMark;

		public static int kcgNoLightID;

		public static int kcgNoParentForPCPriceNAReason;

		public static int kcgNoTransferBalanceGroup;

		public static int kcgNonDatedTableID;

		public static int kcgOutOfBandRangeNAReason;

		public static int kcgPriceBandNAReason;

		public static int kcgPriceSingle;

		public static int kcgSinglePriceNAReason;

		public static int kcgSplitByDLT;

		public static int kcgTableAllDLTEntries;

		public static int kcgTablePricedMultipleDLT;

		public static int kfgDLTNonLinked;

		public static int kiuAbrevDate;

		public static int kiuLongDate;

		public static int kiuShortDate;

		public static int krmNullLayerID;

		public static int krmPrcArrayDataNotUsed;

		public static int krmPrcCatPriceErr;

		public static int krmPrcCatReadErr;

		public static int krmPrcNoErr;

		public static int krmPrcNumArrayArgsErr;

		public static int kssTableAllColumns;

		public static int kssTableAllRows;

		public static int kssTableLastColumn;

		public static int kssTableLastRow;

		public static int kuiBaseDialog;

		/// <summary>
		/// Instances hold no state, and every member is reached through the type.
		/// </summary>
		public Constants()
		{
		}

		/// <summary>
		/// The runtime runs this once, before the first access to any static field, so every field
		/// read from outside sees the value assigned here.
		/// </summary>
		static Constants()
		{
			Constants.kuiBaseDialog = 0;
			// kssTableLastRow and kssTableLastColumn are both -1, while kssTableAllRows and
			// kssTableAllColumns are both 0, so row and column codes use the same numbers.
			Constants.kssTableLastRow = -1;
			Constants.kssTableLastColumn = -1;
			Constants.kssTableAllRows = 0;
			Constants.kssTableAllColumns = 0;
			Constants.krmPrcNumArrayArgsErr = 2;
			// The krmPrc codes take 0 through 4, each value used once: NoErr 0, CatReadErr 1,
			// NumArrayArgsErr 2, ArrayDataNotUsed 3, CatPriceErr 4.
			Constants.krmPrcNoErr = 0;
			Constants.krmPrcCatReadErr = 1;
			Constants.krmPrcCatPriceErr = 4;
			Constants.krmPrcArrayDataNotUsed = 3;
			Constants.krmNullLayerID = 0;
			Constants.kiuShortDate = 0;
			Constants.kiuLongDate = 2;
			Constants.kiuAbrevDate = 1;
			Constants.kfgDLTNonLinked = 0;
			Constants.kcgTablePricedMultipleDLT = 0;
			Constants.kcgTableAllDLTEntries = 0;
			Constants.kcgSplitByDLT = 251;
			// The NA reason codes are negative, running from -10 to -13, so they cannot collide
			// with the zero or positive kcg values in this list.
			Constants.kcgSinglePriceNAReason = -10;
			Constants.kcgPriceSingle = 0;
			Constants.kcgPriceBandNAReason = -12;
			Constants.kcgOutOfBandRangeNAReason = -11;
			Constants.kcgNonDatedTableID = 0;
			Constants.kcgNoTransferBalanceGroup = 0;
			Constants.kcgNoParentForPCPriceNAReason = -13;
			Constants.kcgNoLightID = -1;
			// This equals int.MaxValue.
			Constants.kcgNoBalanceGroupForExchangeMark = 2147483647;
			Constants.kcgExchangeMarkUseUnit = -1;
			Constants.kcgExchangeBalanceAgainstSame = 98;
			Constants.kcgDefaultSeriesID = 0;
			// The appliance codes run from 2 to 12 and the feature codes from 21 to 24, so the two
			// ranges do not overlap.
			Constants.kcgAPFeatureWallShelf = 22;
			Constants.kcgAPFeatureGlassUnit = 21;
			Constants.kcgAPFeatureEndShelf = 24;
			Constants.kcgAPFeatureBaseDrawer = 23;
			Constants.kcgAPApplianceWashingMachine = 7;
			Constants.kcgAPApplianceTumbleDrier = 8;
			Constants.kcgAPApplianceTallUnit = 12;
			Constants.kcgAPApplianceOven = 5;
			Constants.kcgAPApplianceHobOven = 3;
			Constants.kcgAPApplianceHob = 2;
			Constants.kcgAPApplianceFridge = 4;
			Constants.kcgAPApplianceFreezer = 9;
			Constants.kcgAPApplianceExtractor = 10;
			Constants.kcgAPApplianceDishwasher = 6;
			Constants.kcgAPApplianceCanopy = 11;
			Constants.kUnitDeleteEvent = 2;
			Constants.kUnitAddEvent = 1;
			// Among the shader source IDs, only this one is negative.
			Constants.kShaderUserImageSourceID = -1024;
			Constants.kShaderRoomSourceID = 1;
			Constants.kShaderDefaultSourceID = 0;
			Constants.kOk = 2;
			Constants.kCancel = 1;
			Constants.kBad = 0;
		}
	}
}
