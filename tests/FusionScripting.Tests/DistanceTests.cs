/*
 * Checks adding, subtracting, negating, dividing, converting and formatting Distance values, and
 * that the Index unit cannot be converted. Each expected number is worked out from the unit
 * factors.
 */
using System;
using Fusion.Scripting;
using Xunit;

namespace FusionScripting.Tests
{
    public class DistanceTests
    {
        [Fact]
        public void DistancesAddAndConvertAcrossUnits()
        {
            // A bare number is taken in millimetres. So 10 mm plus 2 cm (20 mm) gives 30, and the
            // result stays in millimetres.
            var sum = new Distance(10) + new Distance(Distance.EUnit.MetricCM, 2);
            Assert.Equal(30, sum.Value, 9);
            Assert.Equal(Distance.EUnit.MetricMM, sum.Units);
            // 32 sixteenths is 2 in and 72 points is 1 in, so the difference is 1 in, which is
            // 25.4 mm.
            Assert.Equal(25.4, (new Distance(Distance.EUnit.Imperial16, 32) - new Distance(Distance.EUnit.Points, 72)).GetDistanceAs(Distance.EUnit.MetricMM).Value, 9);
            Assert.Equal(6, new Distance(Distance.EUnit.Points, 72).GetDistanceAs(Distance.EUnit.Pica).Value, 9);
            Assert.Equal(2500, new Distance(Distance.EUnit.MetricMetre, 0.0025).GetDistanceAs(Distance.EUnit.MetricMicron).Value, 6);
            Assert.Equal(100, new Distance(Distance.EUnit.Imperial32, 32).GetDistanceAs(Distance.EUnit.Imperial100).Value, 9);
            Assert.Equal("-1.5 cm", (-new Distance(Distance.EUnit.MetricCM, 3) / 2).ToString());
            Assert.Equal("3/16 in", new Distance(Distance.EUnit.Imperial16, 3).ToString());
            Assert.Throws<ArgumentException>(() => new Distance(Distance.EUnit.Index, 1).GetDistanceAs(Distance.EUnit.MetricMM));
        }
    }
}
