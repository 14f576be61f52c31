using System;
using System.Globalization;

namespace Fusion.Scripting
{
	public partial struct Distance
	{
		/// <summary>
		/// Millimetres in one of each length unit; Null, Index and VSInternal are no lengths.
		/// </summary>
		private static double MillimetresPer(EUnit units)
		{
			switch (units)
			{
				case EUnit.MetricMM: return 1.0;
				case EUnit.MetricCM: return 10.0;
				case EUnit.MetricMetre: return 1000.0;
				case EUnit.MetricMicron: return 0.001;
				case EUnit.Imperial16: return 25.4 / 16;
				case EUnit.Imperial32: return 25.4 / 32;
				case EUnit.Imperial100: return 25.4 / 100;
				case EUnit.Points: return 25.4 / 72;
				case EUnit.Pica: return 25.4 / 6;
				default: throw new ArgumentException("Not a unit of length: " + units, "units");
			}
		}

		/// <summary>
		/// This distance in the given units.
		/// </summary>
		public Distance GetDistanceAs(EUnit units)
		{
			if (units == fUnits)
				return this;
			return new Distance(fValue * MillimetresPer(fUnits) / MillimetresPer(units), units);
		}

		/// <summary>
		/// The value with its unit, e.g. "12.5 mm" or "3/16 in".
		/// </summary>
		public string GetDistanceAsStr()
		{
			string value = fValue.ToString(CultureInfo.InvariantCulture);
			switch (fUnits)
			{
				case EUnit.MetricMM: return value + " mm";
				case EUnit.MetricCM: return value + " cm";
				case EUnit.MetricMetre: return value + " m";
				case EUnit.MetricMicron: return value + " µm";
				case EUnit.Imperial16: return value + "/16 in";
				case EUnit.Imperial32: return value + "/32 in";
				case EUnit.Imperial100: return value + "/100 in";
				case EUnit.Points: return value + " pt";
				case EUnit.Pica: return value + " pc";
				default: return value;
			}
		}
	}
}
