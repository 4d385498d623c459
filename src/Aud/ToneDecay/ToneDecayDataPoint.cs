/*
 * One tone decay measurement at a single frequency. It holds a presentation level, an optional
 * masking level and a status, and it is also an observable collection of timed samples. Every
 * setter is ignored while the point is read-only. A setter does nothing when the value is
 * unchanged and raises PropertyChanged only on a real change. Clone builds an independent copy on
 * the same Dispatcher, including deep copies of all samples.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Data.Helpers;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Aud.ToneDecay; 

public class ToneDecayDataPoint : AsyncObservableDataCollection<ToneDecayTimePoint> {
    private int? m_level;
    private int? m_maskingLevel;
    private int m_frequency;
    private AudStatus m_status;

    public ToneDecayDataPoint() { }

    internal ToneDecayDataPoint(System.Windows.Threading.Dispatcher dispatcher) : base(dispatcher){ }

    public int? Level {
        get => m_level;
        set {
            if(IsReadOnly)
                return;
            if(value == m_level)
                return;
            m_level = value;
            OnPropertyChanged(nameof(Level));
        }
    }

    public int Frequency {
        get => m_frequency;
        set {
            if(IsReadOnly)
                return;
            if(value == m_frequency)
                return;
            m_frequency = value;
            OnPropertyChanged(nameof(Frequency));
        }
    }

    /// <summary>
    /// This value is derived from MaskingLevel, so it is excluded from JSON. A point counts as
    /// masked whenever a masking level is present, even if that level is 0. ToneDecayCurveData.Add
    /// relies on this flag to order points at the same frequency.
    /// </summary>
    [JsonIgnore]
    public bool IsMasked => m_maskingLevel != null;

    public AudStatus Status {
        get => m_status;
        set {
            if(IsReadOnly)
                return;
            // Status is compared with Equals rather than ==, so no equality operator on AudStatus
            // is needed.
            if(value.Equals(m_status))
                return;
            m_status = value;
            OnPropertyChanged(nameof(Status));
        }
    }

    public int? MaskingLevel {
        get => m_maskingLevel;
        set {
            if(IsReadOnly)
                return;
            if(value == m_maskingLevel)
                return;
            m_maskingLevel = value;
            OnPropertyChanged(nameof(MaskingLevel));
        }
    }

    /// <summary>
    /// The scalar fields are copied through the public setters of the fresh instance.
    /// </summary>
    public override object Clone() {
        ToneDecayDataPoint clone = new(Dispatcher) {
                                           Level=m_level, Frequency=m_frequency,
                                           MaskingLevel=m_maskingLevel, Status=m_status
                                       };
        // The loop runs over a list snapshot, not the live collection.
        List<ToneDecayTimePoint> points = this.ToList();
        foreach(var point in points)
            clone.Add((ToneDecayTimePoint) point.Clone());
        return clone;
    }

}
