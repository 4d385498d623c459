using Common.Interfaces.Core.Aud;
using Newtonsoft.Json;

namespace Common.Data.Tinnitus;

public partial class TinnitusPoint {
    /// <summary>
    /// The last shape: the high edge, or the single shape of a linked noise. Throws if the shapes
    /// are null or empty.
    /// </summary>
    [JsonIgnore]
    public ITinnitusSignal.NoiseShape NoiseHi => m_noiseShape![m_noiseShape.Length - 1];

    [JsonIgnore]
    public ITinnitusSignal.NoiseShape MmlNoiseHi => m_mmlNoiseShape![m_mmlNoiseShape.Length - 1];
}
