namespace Common.Data.Helpers.Calc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using global::Common.Interfaces.Core.Common;
    using global::Common.Interfaces.Enums;

    /// <summary>
    /// Provides sound level weighting corrections for signal measurements.
    /// </summary>
    /// <remarks>
    /// Implements A, C, and D weighting filters.
    /// Weighting corrections are calculated dynamically based on signal frequencies and cached for efficiency.
    /// The cache is automatically invalidated when the weighting type or measurement frequencies change.
    /// </remarks>
    public class DBWeighting
    {
        /// <summary>
        /// The type is the only input to the cached gains besides the point frequencies.
        /// </summary>
        private WeightingType m_type;

        /// <summary>
        /// Holds one gain per point index; null means it must be rebuilt on the next Process call.
        /// </summary>
        private IList<GainPoint>? m_gains;

        public DBWeighting(WeightingType type = WeightingType.None)
        {
            m_type = type;
        }

        /// <summary>
        /// Gets or sets the weighting filter type to apply.
        /// </summary>
        /// <remarks>
        /// Changing this value invalidates the internal gain cache.
        /// Weighting corrections will be recalculated on the next <see cref="Process"/> call.
        /// </remarks>
        public WeightingType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
                // Clearing the cache forces the gains to be recomputed for the new type on the
                // next Process call.
                m_gains = null;
            }
        }

        /// <summary>
        /// Applies the weighting filter to an array of probe points based on their frequencies.
        /// </summary>
        /// <param name="points">Array of probe points to weight</param>
        /// <remarks>
        /// The weighting gain of each frequency is added to both the Input and Output values of the probe point.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Process(ProbePoint[] points)
        {
            if (!IsValid(points))
            {
                return;
            }

            for (int i = 0; i < points.Length; i++)
            {
                // m_gains is indexed by position; IsValid rebuilt it for these frequencies.
                double gain = m_gains![i].Gain;
                points[i].Input += gain;
                points[i].Output += gain;
            }
        }

        /// <summary>
        /// Applies the weighting filter to an array of points using the provided value setting function.
        /// </summary>
        /// <typeparam name="TPoint">Type of points being weighted implementing IProbePoint</typeparam>
        /// <param name="points">Array of points to weight</param>
        /// <param name="setValuePredicate">Action to set the weighted value in a point</param>
        /// <remarks>
        /// Generic overload allowing custom point types while maintaining the same weighting algorithm.
        /// setValuePredicate receives the point index and gain value in dB to apply.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Process<TPoint>(TPoint[] points, Action<int, double> setValuePredicate) where TPoint : IProbePoint
        {
            if (!IsValid(points))
            {
                return;
            }

            for (int i = 0; i < points.Length; i++)
            {
                // Only the gain is passed; the callback decides which point fields receive it, and
                // the points array itself is not modified here.
                setValuePredicate(i, m_gains![i].Gain);
            }
        }

        /// <summary>
        /// Checks if the weighting filter is valid and initializes gains if needed.
        /// </summary>
        /// <typeparam name="TPoint">Type of points implementing IProbePoint</typeparam>
        /// <param name="points">Array of points to validate against</param>
        /// <returns>True if weighting is applicable (Type != None and points exist), false otherwise</returns>
        /// <remarks>
        /// Validates weighting preconditions:
        /// - Type must not be None (weighting must be active)
        /// - points must not be null
        /// - points must contain at least one element
        /// 
        /// If gains cache is null or its frequencies don't match the points, recalculates gains
        /// based on current frequencies using the current weighting type.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool IsValid<TPoint>(TPoint[] points) where TPoint : IProbePoint
        {
            if (m_type == WeightingType.None)
            {
                return false;
            }

            if (points == null || points.Length == 0)
            {
                return false;
            }

            // The cache is keyed on the frequencies, position by position.
            if (m_gains == null || m_gains.Count != points.Length || m_gains.Where((g, i) => g.Frequency != points[i].Frequency).Any())
            {
                Init(points.Select(p => p.Frequency));
            }

            return true;
        }

        /// <summary>
        /// Initializes the gain cache by calculating weighting corrections for frequencies.
        /// </summary>
        /// <param name="frequencies">Frequencies to calculate gains for</param>
        /// <remarks>
        /// Calculates the weighting gain for each frequency using the current weighting type.
        /// Stores results in m_gains cache with matching frequencies and gains.
        /// Used by <see cref="IsValid"/> when gains need initialization or recalculation.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void Init(IEnumerable<int> frequencies)
        {
            m_gains = new List<GainPoint>();
            foreach (int frequency in frequencies)
            {
                // A frequency of 0 gives a zero amplitude ratio for A, C and D weighting, so the
                // gain depends on how Amp2Db handles zero.
                m_gains.Add(new GainPoint(frequency, CalcWeight(m_type, frequency)));
            }
        }

        /// <summary>
        /// Computes the weighting filter correction value in dB for a given frequency.
        /// </summary>
        /// <param name="type">Weighting type to use (A, C, D or Z)</param>
        /// <param name="frequency">Frequency in Hz to calculate the correction for</param>
        /// <returns>Correction value in dB to be added to the signal level</returns>
        /// <remarks>
        /// - A-weighting: Standard acoustical weighting with P1, F1, F2 poles
        /// - C-weighting: Alternative weighting with P1, F3 poles
        /// - D-weighting: IEC 537 standard for assessing aircraft noise annoyance (f in range 20 Hz to 20 kHz)
        /// Returns 0 for Z weighting; any other type uses A-weighting.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static double CalcWeight(WeightingType type, int frequency)
        {
            double ret;
            double f = frequency;
            double f2 = f * f;
            const double F3 = 1.48693636e8;
            // A and C share the constants P1 and F3. Because P1 is declared in the A case, the C
            // case depends on that declaration staying in the same switch block.
            switch (type)
            {
                case WeightingType.A:
                // Any type not listed here, None included, falls through to A-weighting. None
                // never reaches this point through IsValid.
                default:
                    // The small additive constants in each case normalise the gain to about 0 dB
                    // at 1 kHz.
                    const double A0 = 2.0;
                    const double P1 = 424.36000000000007;
                    const double F1 = 11599.29;
                    const double F2 = 544496.4099999999;
                    ret = A0 + Calc.Amp2Db((F3 * Math.Pow(f, 4)) / ((f2 + P1) * (f2 + F3) * Math.Sqrt((f2 + F1) * (f2 + F2))));
                    break;

                case WeightingType.C:
                    const double C0 = 0.06;
                    // C-weighting has no F1/F2 terms, so it only rolls off at the P1 and F3
                    // corners.
                    ret = C0 + Calc.Amp2Db((F3 * f2) / ((f2 + P1) * (f2 + F3)));
                    break;

                // IEC 537 standards in range of 20 - 20kHz
                case WeightingType.D:
                    // D-weighting's h(f) gives its rise to about +11 dB near 3 kHz; the scale
                    // 6.8966888496476e-5 normalises the gain to 0 dB at 1 kHz.
                    double h = (Math.Pow(1037918.48 - f2, 2) + 1080768.16 * f2) / (Math.Pow(9837328 - f2, 2) + 11723776 * f2);
                    ret = Calc.Amp2Db(f / 6.8966888496476e-5 * Math.Sqrt(h / ((f2 + 79919.29) * (f2 + 1345600))));
                    break;

                case WeightingType.Z:
                    ret = 0;
                    break;
            }

            return ret;
        }
    }
}
