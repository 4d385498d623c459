namespace Common.Interfaces.Core.Common
{
    public interface IProbePoint
    {
        int Frequency { get; }
    }

    /// <summary>
    /// Input and output levels in dB at one frequency.
    /// </summary>
    public struct ProbePoint : IProbePoint
    {
        public int Frequency { get; set; }
        public double Input { get; set; }
        public double Output { get; set; }
    }

    /// <summary>
    /// Gain in dB at one frequency.
    /// </summary>
    public struct GainPoint
    {
        public GainPoint(int frequency, double gain)
        {
            Frequency = frequency;
            Gain = gain;
        }

        public int Frequency { get; set; }
        public double Gain { get; set; }
    }
}
