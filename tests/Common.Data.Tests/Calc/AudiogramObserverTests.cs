/*
 * Tests that an audiometry curve keeps its points sorted by frequency, and that AudiogramObserver
 * raises AudiogramChangedEvent when the followed curve or any of its points changes. The second
 * test also checks that the observer stops following a curve or a point once it has been swapped
 * out, removed or set to null. Each handler only counts events, so most checks compare counters
 * before and after one step.
 */
using System.Linq;
using Common.Data.Aud.Audiometry;
using Common.Data.Common;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Calc
{
    public class AudiogramObserverTests
    {
        [Fact]
        public void SessionCurveKeepsFrequencyOrderAndObserverReportsChanges()
        {
            var session = new Session(ModuleId.Audiometry, Earside.Left, null, null);
            var ds = session.GetDataSet<AudiometryDataSet>(TestId.Audiometry);
            var curve = ds.CreateCurve();
            ds.Data.Add(curve);
            var first1k = new AudiometryDataPoint(1000, 20, AudStatus.Ok);
            var second1k = new AudiometryDataPoint(1000, 25, AudStatus.Ok);
            curve.Add(first1k);
            curve.Add(new AudiometryDataPoint(250, 10, AudStatus.Ok));
            curve.Add(second1k);
            curve.Add(new AudiometryDataPoint(500, 15, AudStatus.Ok));
            // The points were added as 1000, 250, 1000, 500 and read back as 250, 500, 1000, 1000,
            // so Add places each point by frequency rather than appending it.
            Assert.Equal(new[] { 250, 500, 1000, 1000 }, curve.Select(p => p.Frequency));
            // second1k was added after first1k at the same frequency and ends up last, so points
            // with equal frequencies keep the order in which they were added.
            Assert.Same(second1k, curve[3]);

            var events = 0;
            var observer = new AudiogramObserver(curve);
            observer.AudiogramChangedEvent += s => events++;
            curve.Add(new AudiometryDataPoint(8000, 30, AudStatus.Ok));
            // Adding a point after the observer exists raises exactly one event.
            Assert.Equal(1, events);
            first1k.Level = 40;
            // The counter already holds 1 from the add, so "more than 1" only proves that a level
            // change on a followed point raises at least one event; the exact count is left open.
            Assert.True(events > 1);

            events = 0;
            curve.Remove(first1k);
            // Removing a point raises one event.
            Assert.Equal(1, events);
            first1k.Level = 50;
            // The counter stays at 1 after the removed point changes, so the observer dropped that
            // point's handler when it was removed.
            Assert.Equal(1, events);
        }

        [Fact]
        public void ObserverFollowsOnlyItsCurrentCurveAndPoints()
        {
            var pa = new AudiometryDataPoint(500, 10, AudStatus.Ok);
            var pb = new AudiometryDataPoint(500, 10, AudStatus.Ok);
            var a = new AudiometryCurveData { pa };
            var b = new AudiometryCurveData { pb };
            var events = 0;
            var observer = new AudiogramObserver(a);
            observer.AudiogramChangedEvent += s => events++;

            observer.CurveData = b;
            observer.CurveData = b;
            // The first assignment raises one event and the repeated assignment of the same curve
            // raises none.
            Assert.Equal(1, events);
            pa.Level = 30;
            a.Add(new AudiometryDataPoint(1000, 10, AudStatus.Ok));
            // Neither a point of the old curve a nor a new point added to a raises anything, so
            // both the old curve and its points are released.
            Assert.Equal(1, events);

            var pc = new AudiometryDataPoint(500, 20, AudStatus.Ok);
            b[0] = pc;
            // Replacing an item by index counts as one curve change.
            Assert.Equal(2, events);
            pb.Level = 30;
            // pb was replaced by pc, so changes to pb no longer count.
            Assert.Equal(2, events);
            pc.Level = 30;
            // The replacing point pc is followed, as a point added with Add would be.
            Assert.True(events > 2);

            events = 0;
            observer.CurveData = null;
            pc.Level = 40;
            // The counter was reset to 0, and clearing CurveData adds exactly one event; the later
            // change to pc adds nothing, so a null curve also stops following the old points.
            Assert.Equal(1, events);
        }
    }
}
