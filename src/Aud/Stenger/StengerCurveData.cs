using System.Linq;
using Common.Interfaces.Enums;
using Common.Data.Aud.Common;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Common.Data.Aud.Stenger;

[JsonObject]
public class StengerCurveData : BaseAudiometryCurveData<StengerDataPoint> {
    public StengerCurveData() { }
    internal StengerCurveData(System.Windows.Threading.Dispatcher dispatcher) : base(dispatcher) { }

    /// <summary>
    /// Keeps only the first point seen for each frequency, in curve order. Later points at an
    /// already used frequency are dropped.
    /// </summary>
    public IEnumerable<StengerDataPoint> GetUniquePoints() {
        List<StengerDataPoint> points=new();
        foreach(var point in this)
            if(!points.Any(n => n.Frequency == point.Frequency))
                points.Add(point);
        return points;
    }

    /// <summary>
    /// SetClone fills the new curve from this one. Points are deep-copied here only when the
    /// clone's count differs from this curve's.
    /// </summary>
    public override object Clone() {
        StengerCurveData clone = new(Dispatcher);
        SetClone(clone); 
        if(clone.Count != Count)
            foreach(StengerDataPoint point in this)
                clone.Add((StengerDataPoint) point.Clone());
        return clone;
    }
}
