/*
 * Tests point order, unique points and cloning for SISI, Stenger and tone decay curves. A SISI
 * curve orders points by frequency, and equal frequencies keep their insertion order. A Stenger
 * data set is positive only when its first curve has points. A tone decay curve orders by
 * frequency, with masked points first within a frequency. Unique points keep the first point of
 * each frequency, and the clones copy points and time points as new objects.
 */
using System.Linq;
using Common.Data.Aud.Sisi;
using Common.Data.Aud.Stenger;
using Common.Data.Aud.ToneDecay;
using Common.Data.Common;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class SisiStengerToneDecayTests
    {
        [Fact]
        public void SisiCurveKeepsFrequencyOrderAndClones()
        {
            var session = new Session(ModuleId.Audiometry, Earside.Left, null, null);
            var dataSet = session.GetDataSet<SisiDataSet>(TestId.SISI);
            var curve = dataSet.CreateCurve();
            curve.ThresholdType = ThresholdType.UncomfThreshold;
            dataSet.Data.Add(curve);
            var later = new SisiDataPoint { Frequency = 1000, Level = 2 };
            curve.Add(new SisiDataPoint { Frequency = 4000 });
            curve.Add(new SisiDataPoint { Frequency = 1000, Level = 1 });
            curve.Add(later);

            // The 4000 Hz point, added first, moves after both 1000 Hz points; those keep the
            // order in which they were added.
            Assert.Equal(new[] { 1, 2, 0 }, curve.Select(p => p.Level));
            var clone = (SisiCurveData)curve.Clone();
            Assert.Equal(ThresholdType.UncomfThreshold, clone.ThresholdType);
            Assert.Equal(new[] { 1, 2, 0 }, clone.Select(p => p.Level));
            // The clone holds the same values in new point objects.
            Assert.NotSame(later, clone[1]);
        }

        [Fact]
        public void StengerIsPositiveOnlyWhenTheFirstCurveHasPoints()
        {
            var dataSet = new StengerDataSet();
            // A data set with no curves is not positive.
            Assert.False(dataSet.IsStengerPositive());
            var first = dataSet.CreateCurve();
            var second = dataSet.CreateCurve();
            second.Add(new StengerDataPoint { Frequency = 1000 });
            dataSet.Data.Add(first);
            dataSet.Data.Add(second);
            // Points in the second curve do not count while the first is empty.
            Assert.False(dataSet.IsStengerPositive());

            first.Add(new StengerDataPoint { Frequency = 500, LevelLeft = 10 });
            first.Add(new StengerDataPoint { Frequency = 500, LevelLeft = 20 });
            first.Add(new StengerDataPoint { Frequency = 250 });
            Assert.True(dataSet.IsStengerPositive());
            // GetUniquePoints keeps the first 500 Hz point (10) and drops the second, in insertion
            // order.
            Assert.Equal(new[] { 10, 0 }, first.GetUniquePoints().Select(p => p.LevelLeft));
            var clone = (StengerCurveData)first.Clone();
            // The clone keeps all three points, including the duplicate frequency.
            Assert.Equal(new[] { 10, 20, 0 }, clone.Select(p => p.LevelLeft));
        }

        [Fact]
        public void ToneDecayPutsMaskedPointsFirstAndClonesTimePoints()
        {
            var curve = new ToneDecayDataSet().CreateCurve();
            curve.Earside = Earside.Left;
            curve.Add(Point(1000, null));
            curve.Add(Point(1000, 40));
            curve.Add(Point(1000, 50));
            curve.Add(Point(500, null));
            curve.Add(Point(2000, 60));

            // The order is 500 Hz, then 1000 Hz with its masked points (40, 50) ahead of the
            // unmasked one, then 2000 Hz.
            Assert.Equal(new int?[] { null, 40, 50, null, 60 }, curve.Select(p => p.MaskingLevel));
            // One point per frequency is kept, so 1000 Hz is represented by its first, masked,
            // point.
            Assert.Equal(new int?[] { null, 40, 60 }, curve.GetUniquePoints().Select(p => p.MaskingLevel));
            var clone = (ToneDecayCurveData)curve.Clone();
            Assert.Equal(Earside.Left, clone.Earside);
            Assert.Equal(curve.Select(p => p.MaskingLevel), clone.Select(p => p.MaskingLevel));
            Assert.Equal(AudStatus.NoResponse, clone[1].Status);
            Assert.Equal(7, clone[1].Single().Time);
            // Time points are copied into new objects, not shared with the source.
            Assert.NotSame(curve[1][0], clone[1][0]);
        }

        private static ToneDecayDataPoint Point(int frequency, int? maskingLevel)
        {
            // Every point is NoResponse with a single 7 s time point, so the clone checks can see
            // these values.
            var point = new ToneDecayDataPoint { Frequency = frequency, MaskingLevel = maskingLevel, Level = 30, Status = AudStatus.NoResponse };
            point.Add(new ToneDecayTimePoint { Time = 7, IsButtonDown = true });
            return point;
        }
    }
}
