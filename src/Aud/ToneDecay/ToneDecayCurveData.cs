/*
 * A tone decay curve that keeps its points ordered by frequency. GetUniquePoints reduces the curve
 * to one point per frequency. Clone copies the curve onto the same Dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Data.Aud.Common;
using Newtonsoft.Json;

namespace Common.Data.Aud.ToneDecay;

[JsonObject]
public class ToneDecayCurveData : BaseAudiometryCurveData<ToneDecayDataPoint> {

    public ToneDecayCurveData() { }    

    internal ToneDecayCurveData(System.Windows.Threading.Dispatcher dispatcher) : base(dispatcher) { }

    /// <summary>
    /// Returns the first point of each frequency in list order. Because Add keeps the list sorted,
    /// the result is also sorted.
    /// </summary>
    public IEnumerable<ToneDecayDataPoint> GetUniquePoints() {
        List<ToneDecayDataPoint> points = new();
        foreach(var dataPoint in this)
            if(!points.Any(n => n.Frequency == dataPoint.Frequency))
                points.Add(dataPoint);
        return points;
    }

    /// <summary>
    /// Inserts before the first point that has a higher frequency, or before an unmasked point at
    /// the same frequency. Example: in [1000 masked, 1000 unmasked, 2000], a new 1000 point goes to
    /// index 1. A 4000 point finds no such point and is appended.
    /// </summary>
    public void Add(ToneDecayDataPoint dataPoint) {
        var startPoint = this.FirstOrDefault(n => n.Frequency > dataPoint.Frequency ||
                                                    (n.Frequency == dataPoint.Frequency && !n.IsMasked));
        if(startPoint == null) {
            base.Add(dataPoint);
            return;
        }
        int index = IndexOf(startPoint);
        Insert(index, dataPoint);
    }

    public override object Clone() {
        var clone = new ToneDecayCurveData(Dispatcher);
        SetClone(clone);
        // Points are copied only when SetClone left a different count. The copies go through the
        // ordered Add above.
        if(clone.Count != Count)
            foreach(ToneDecayDataPoint point in this)
                clone.Add((ToneDecayDataPoint) point.Clone());
        return clone;
    }
}
