/*
 * A tinnitus matching result at one frequency. It holds the matched level, the hearing threshold
 * and the MML for each ear, plus the noise shapes, signal types, transducer and comment. Per-ear
 * values live in two-slot arrays that are serialized whole through private properties. The public
 * left and right accessors are excluded from JSON. The Set methods route a value by ear side:
 * binaural writes both slots, otherwise one. The Get methods read the point's own ear unless the
 * point is binaural, in which case the caller's ear chooses.
 */
using System;
using Common.Interfaces.Core.Aud;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Common.Data.Aud.Common;
using Common.Data.Helpers;
using Newtonsoft.Json;


namespace Common.Data.Tinnitus; 

public partial class TinnitusPoint : ObservableData {
    /// <summary>
    /// Slot 0 backs the Left accessors and slot 1 the Right accessors. Clear empties the slots but
    /// keeps the arrays.
    /// </summary>
    private double?[] m_level = new double?[2];
    private double?[] m_threshold = new double?[2];
    private double?[] m_mml = new double?[2];

    private Earside      m_earside;
    private TransducerData? m_transducerData;

    private AudioMode          m_audioMode;
    private double             m_frequency;
    private ITinnitusSignal.NoiseShape[]? m_noiseShape;
    private ITinnitusSignal.NoiseShape[]? m_mmlNoiseShape;
    private SignalType         m_noiseSignalType;
    private SignalType         m_mmlSignalType;
    private TinnitusMatchingSuccess m_matchingSuccess;
    private double?            m_pulseTime;
    private string?            m_comment;

    /// <summary>
    /// IsBinaural has no storage of its own. Its change is announced only when the new ear side
    /// flips the binaural state.
    /// </summary>
    public Earside Earside {
        get => m_earside;
        set {
            bool wasBinaural = IsBinaural;
            if(SetProperty(value, ref m_earside) && wasBinaural != IsBinaural)
                OnPropertyChanged(nameof(IsBinaural));
        }
    }

    [JsonIgnore]
    public bool IsBinaural => Earside.IsBinaural();

    /// <summary>
    /// On output, the converter applies a precision setting of 1 to the frequency.
    /// </summary>
    [JsonConverter(typeof(JsonNumberPrecisionConverter), 1)]
    public double Frequency {
        get => m_frequency;
        set => SetProperty(value, ref m_frequency);
    }

    /// <summary>
    /// These private array properties are the only serialized form of the per-ear values. Their
    /// setters replace the whole array without raising notifications.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    private double?[] Level {
        get => m_level;
        set => m_level = value;
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    private double?[] Threshold {
        get => m_threshold;
        set => m_threshold = value;
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    private double?[] Mml {
        get => m_mml;
        set => m_mml = value;
    }

    /// <summary>
    /// JSON skips these accessors so the values are not written twice. Each setter notifies under
    /// its own name.
    /// </summary>
    [JsonIgnore]
    public double? LeftLevel {
        get => m_level[0];
        set => SetProperty(value, ref m_level[0]);
    }

    [JsonIgnore]
    public double? RightLevel {
        get => m_level[1];
        set => SetProperty(value, ref m_level[1]);
    }

    [JsonIgnore]
    public double? LeftThreshold {
        get => m_threshold[0];
        set => SetProperty(value, ref m_threshold[0]);
    }

    [JsonIgnore]
    public double? RightThreshold {
        get => m_threshold[1];
        set => SetProperty(value, ref m_threshold[1]);
    }

    [JsonIgnore]
    public double? LeftMml {
        get => m_mml[0];
        set => SetProperty(value, ref m_mml[0]);
    }

    [JsonIgnore]
    public double? RightMml {
        get => m_mml[1];
        set => SetProperty(value, ref m_mml[1]);
    }

    /// <summary>
    /// Clear writes the fields directly, so it raises no PropertyChanged. Ear side, frequency,
    /// signal types and the other settings are left as they are.
    /// </summary>
    public void Clear() {
        m_level[0]          = m_level[1]          = null;
        m_threshold[0]      = m_threshold[1]      = null;
        m_mml[0]            = m_mml[1]            = null;
        m_noiseShape        = null;
        m_mmlNoiseShape = null;
    }

    /// <summary>
    /// Binaural writes level to the left slot and level2 to the right. A null level2 clears the
    /// right slot. A right ear writes only the right slot, and any other side writes the left.
    /// </summary>
    public void SetLevel(Earside earside, double level, double? level2 = null) {
        if(earside.IsBinaural()) {
            LeftLevel  = level;
            RightLevel = level2;
        } else if(earside.IsRight())
            RightLevel = level;
        else
            LeftLevel = level;
    }

    /// <summary>
    /// A non-binaural point ignores the argument and reads the slot of its own ear. A binaural
    /// point uses the given ear. A null argument becomes default(Earside), and that value's Index()
    /// picks the slot.
    /// </summary>
    public double? GetLevel(Earside? earside = null)
        => m_level[IsBinaural ? earside.GetValueOrDefault().Index() : Earside.Index()];

    public void SetThreshold(Earside earside, double level, double? level2 = null) {
        if(earside.IsBinaural()) {
            LeftThreshold  = level;
            RightThreshold = level2;
        } else if(earside.IsRight())
            RightThreshold = level;
        else
            LeftThreshold = level;
    }

    public double? GetThreshold(Earside? earside = null)
        => m_threshold[IsBinaural ? earside.GetValueOrDefault().Index() : Earside.Index()];

    public void SetMml(Earside earside, double level, double? level2 = null) {
        if(earside.IsBinaural()) {
            LeftMml  = level;
            RightMml = level2;
        } else if(earside.IsRight())
            RightMml = level;
        else
            LeftMml = level;
    }

    public double? GetMml(Earside? earside = null)
        => m_mml[IsBinaural ? earside.GetValueOrDefault().Index() : Earside.Index()];

    /// <summary>
    /// A changed shape array also notifies the properties derived from it.
    /// </summary>
    public ITinnitusSignal.NoiseShape[]? NoiseShape {
        get => m_noiseShape;
        set {
            if(SetProperty(value, ref m_noiseShape)) {
                OnPropertyChanged(nameof(NoiseLo));
                OnPropertyChanged(nameof(NoiseHi));
            }
        }
    }

    public ITinnitusSignal.NoiseShape[]? MmlNoiseShape {
        get => m_mmlNoiseShape;
        set {
            if(SetProperty(value, ref m_mmlNoiseShape)) {
                OnPropertyChanged(nameof(MmlNoiseLo));
                OnPropertyChanged(nameof(MmlNoiseHi));
            }
        }
    }

    /// <summary>
    /// Returns true only for an array with fewer than two shapes. A null array compares as false.
    /// </summary>
    [JsonIgnore]
    public bool IsLinked => m_noiseShape?.Length < 2;

    /// <summary>
    /// Reads the first shape, so NoiseShape must be set and non-empty. The same applies to
    /// MmlNoiseShape for MmlNoiseLo.
    /// </summary>
    [JsonIgnore]
    public ITinnitusSignal.NoiseShape NoiseLo => m_noiseShape![0];

    [JsonIgnore]
    public ITinnitusSignal.NoiseShape MmlNoiseLo => m_mmlNoiseShape![0];   

    public SignalType NoiseSignalType {
        get => m_noiseSignalType;
        set => SetProperty(value, ref m_noiseSignalType);
    }

    public SignalType MmlSignalType {
        get => m_mmlSignalType;
        set => SetProperty(value, ref m_mmlSignalType);
    }

    public TinnitusMatchingSuccess MatchingSuccess {
        get => m_matchingSuccess;
        set => SetProperty(value, ref m_matchingSuccess);
    }    

    public AudioMode AudioMode {
        get => m_audioMode;
        set => SetProperty(value, ref m_audioMode);
    }

    public double? PulseTime {
        get => m_pulseTime;
        set => SetProperty(value, ref m_pulseTime);
    }

    /// <summary>
    /// Transducer data and comment are left out of JSON when null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public TransducerData? TransducerData {
        get => m_transducerData;
        set => SetProperty(value, ref m_transducerData);
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Comment {
        get => m_comment;
        set => SetProperty(value, ref m_comment);
    }
    
}
