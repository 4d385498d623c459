/*
 * Converts hearing levels to sound pressure levels by adding a per-frequency offset from a fixed
 * table. Frequencies between table entries get a linearly interpolated offset. The curve overload
 * applies this to each usable point of an audiometry curve.
 */
namespace Common.Data.Helpers.Calc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::Common.Data.Aud.Audiometry;
    using global::Common.Interfaces.Enums;

    public class HL2SPLCalculator
    {
        /// <summary>
        /// Hearing level to sound pressure level offsets per frequency [ISO 389-1]
        /// </summary>
        private static readonly List<(int, double)> m_hl2spl = new()
        {
            (125, 24.0),
            (250, 14.0),
            (500, 7.8),
            (750, 7.0),
            (1000, 6.6),
            (1500, 7.6),
            (2000, 12.5),
            (3000, 11.4),
            (4000, 9.8),
            (6000, 11.8),
            (8000, 15.3),
        };

        public static double HL2SPL(double frequency, double hLevel)
        {
            // A zero or negative frequency returns the fixed 12.5 and ignores hLevel.
            if (frequency <= 0)
            {
                return 12.5; // Mean value
            }

            for (int i = 0; i < m_hl2spl.Count; i++)
            {
                if (m_hl2spl[i].Item1 >= frequency)
                {
                    if (m_hl2spl[i].Item1 == frequency)
                    {
                        return hLevel + m_hl2spl[i].Item2;
                    }

                    // A frequency above zero but below 125 Hz uses the 125 Hz offset.
                    if (i == 0)
                    {
                        return hLevel + m_hl2spl[0].Item2;
                    }

                    // For example, 1250 Hz at 20 dB HL lies between 1000 Hz (6.6) and 1500 Hz
                    // (7.6), giving 20 + 6.6 + 250 × (1.0 / 500) = 27.1.
                    return hLevel + m_hl2spl[i - 1].Item2 + ((frequency - m_hl2spl[i - 1].Item1) * ((m_hl2spl[i].Item2 - m_hl2spl[i - 1].Item2) / (m_hl2spl[i].Item1 - m_hl2spl[i - 1].Item1)));
                }
            }

            // Frequencies above 8000 Hz return 0.0 rather than an offset level.
            return 0.0;
        }

        public static AudiometryCurveData? HL2SPL(AudiometryCurveData? audData)
        {
            if (audData == null || audData.Count == 0)
            {
                return null;
            }

            AudiometryCurveData plotData = new AudiometryCurveData
            {
                ThresholdType = audData.ThresholdType,
                Earside = audData.Earside,
            };

            foreach (AudiometryDataPoint data in audData)
            {
                // Only valid-like points between 125 and 8000 Hz are copied, so neither the
                // below-table nor the above-table fallback is reached from here.
                if (data.Status.IsLikeValid() && data.Frequency >= m_hl2spl.First().Item1 && data.Frequency <= m_hl2spl.Last().Item1)
                {
                    
                    // The SPL is rounded away from zero to an integer, so 27.1 becomes 27.
                    plotData.Add(new AudiometryDataPoint(data.Frequency, (int)Math.Round(HL2SPL(data.Frequency, data.Level), MidpointRounding.AwayFromZero), data.Status));
                }
            }

            return plotData;
        }
    }
}
