using System;
using Common.Interfaces.Enums;

namespace Common.Interfaces.Core.Aud
{
    public interface ITransducer
    {
        string Id { get; }
        TransducerType Type { get; }
        TransducerSubType SubType { get; }
        ITransducerCalibration Calibration { get; }

        /// <summary>
        /// Reference equivalent threshold sound pressure level of the transducer for a signal.
        /// </summary>
        double GetRETSPL(SignalType signal);
    }

    public interface ITransducerCalibration
    {
        DateTime? GetTime(Earside earside);
        string GetSerial(Earside earside);
    }

    public interface ITinnitusSignal
    {
        /// <summary>
        /// One edge of a noise band: its frequency and slope.
        /// </summary>
        public struct NoiseShape
        {
            public double Frequency { get; set; }
            public double Slope { get; set; }
        }
    }
}
