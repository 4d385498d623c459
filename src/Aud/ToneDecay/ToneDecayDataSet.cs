/*
 * Holds the tone decay curves of a session under TestId.ToneDecay. CreateCurve makes curves bound
 * to this set's Dispatcher.
 */
using System.Data;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.Data.Aud.Common;

namespace Common.Data.Aud.ToneDecay; 

public class ToneDecayDataSet : BaseAudDataSet<ToneDecayCurveData> {
    public ToneDecayDataSet() : this(null, null){ }
    internal ToneDecayDataSet(ISession? session, DataRow? dataRow)
        : base(TestId.ToneDecay, session, dataRow){ }

    public ToneDecayCurveData CreateCurve() => new(Dispatcher);
}
