using System;

namespace Fusion.Scripting
{
	/// <summary>Represents a distance and its units.</summary>
	public partial struct Distance
	{
		/// <summary>Enumeration of all available distance units.</summary>
		public enum EUnit
		{
			/// <summary>
			/// Members keep their implicit order, so MetricMM is 0 and a default Distance reads as
			/// millimetres; inserting a member shifts every later value.
			/// </summary>
			MetricMM,
			Imperial32,
			Imperial100,
			Null,
			Index,
			Points,
			Pica,
			MetricCM,
			Imperial16,
			MetricMicron,
			MetricMetre,
			VSInternal
		}

		/// <summary>
		/// A default struct has fValue 0 and fUnits MetricMM.
		/// </summary>
		double fValue;
		EUnit fUnits;

		/// <summary>Constructor.</summary>
		/// <param name="value">Distance value in overall units. Default is MetricMM - millimetres</param>
		public Distance(double value)
		{
			// Units default to millimetres, so new Distance(5) means 5 mm.
			fValue = value;
			fUnits = EUnit.MetricMM;
		}

		/// <summary>Constructor.</summary>
		/// <param name="units">Units the given distance will be in.</param>
		/// <param name="value">Distance value.</param>
		public Distance(EUnit units, double value)
		{
			fValue = value;
			fUnits = units;
		}

		/// <summary>Constructor.</summary>
		/// <param name="value">Distance value.</param>
		/// <param name="units">Units the given distance will be in.</param>
		public Distance(double value, EUnit units)
		{
			fValue = value;
			fUnits = units;
		}

		/// <summary>Gets the distance value.</summary>
		public double Value 
		{
			get {return fValue;}
		}

		/// <summary>Gets the distance units.</summary>
		public EUnit Units 
		{
			get {return fUnits;}
		}

		/// <summary>
		/// Text comes from GetDistanceAsStr, so it follows that method's formatting for the current
		/// units.
		/// </summary>
		public override string ToString()
		{
			return GetDistanceAsStr();
		}

		/// <summary>
		/// Mutates this copy only; a Distance held elsewhere keeps its old value because this is a
		/// struct.
		/// </summary>
		public void SetDistance(EUnit units, double value)
		{
			fValue = value;
			fUnits = units;
		}

		/// <summary>
		/// The result always takes the left operand's units, so a + b and b + a can differ in units
		/// though they denote the same length.
		/// </summary>
		public static Distance operator +(Distance first, Distance second)
		{
			Distance sum = new Distance();
			EUnit inUnits = first.fUnits;

			if (inUnits == second.fUnits)
			{
				//Units are the same - simply return sum of the two values
				sum.fValue = first.fValue + second.fValue;
				sum.fUnits = inUnits;
			}
			else
			{
				//Units are different - find the sum of the second measure in the first's units
				Distance sumThing = second.GetDistanceAs(inUnits);
				sum.fValue = sumThing.fValue + first.fValue;
				sum.fUnits = first.fUnits;
			}

			return sum;
		}

		/// <summary>
		/// Unary minus keeps the units and only flips the sign.
		/// </summary>
		public static Distance operator -(Distance value)
		{
			// Both fields are assigned before return, which C# requires for a struct declared
			// without new.
			Distance negValue;
			negValue.fValue = -value.fValue;
			negValue.fUnits = value.fUnits;

			return negValue;
		}

		/// <summary>
		/// As with addition, the result is in the left operand's units.
		/// </summary>
		public static Distance operator -(Distance first, Distance second)
		{
			Distance diff = new Distance();
			EUnit inUnits = first.fUnits;

			if (inUnits == second.fUnits)
			{
				//Units are the same - simply return difference of the two values
				diff.fValue = first.fValue - second.fValue;
				diff.fUnits = inUnits;
			}
			else
			{
				//Units are different - find the difference with the second measure in the first's units
				Distance diffThing = second.GetDistanceAs(inUnits);
				diff.fValue = first.fValue - diffThing.fValue;
				diff.fUnits = first.fUnits;
			}

			return diff;
		}

		/// <summary>
		/// Scaling keeps the units; the factor is a plain number, not a Distance.
		/// </summary>
		public static Distance operator*(Distance first, double second)
		{
			Distance prod;
			prod.fValue = first.fValue * second;
			prod.fUnits = first.fUnits;

			return prod;
		}

		/// <summary>
		/// Division by zero follows double rules and gives infinity or NaN rather than throwing.
		/// </summary>
		public static Distance operator/(Distance first, double second)
		{
			Distance quotient;
			quotient.fValue = first.fValue / second;
			quotient.fUnits = first.fUnits;

			return quotient;
		}

	}
}
