namespace Common.Data.Helpers.Calc
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using global::Common.Data.Aud.Audiometry;

    /// <summary>
    /// Calculator for Articulation Index (AI) based on audiogram data.
    /// </summary>
    /// <remarks>
    /// The AICalculator extends AudiogramObserver to monitor changes in audiogram data and automatically calculate AI values.
    /// </remarks>
    public class AICalculator : AudiogramObserver
    {
        private double? m_ai;

        /// <summary>
        /// Initializes a new instance of the AICalculator class.
        /// </summary>
        /// <param name="dataCurve">Audiogram data to calculate AI for</param>
        public AICalculator(AudiometryCurveData dataCurve) : base(dataCurve)
        {
        }

        /// <summary>
        /// Frequency, weighting factor and assumed speech level used for Articulation Index calculation.
        /// </summary>
        private static readonly List<(int, double, double)> m_aiData = new List<(int, double, double)>
        {
            (250, 0.0617, 51.2),
            (500, 0.1671, 56.5),
            (1000, 0.1943, 50.3),
            (1500, 0.1321, 48.4),
            (2000, 0.1328, 47.3),
            (3000, 0.1285, 48.4),
            (4000, 0.1039, 48.1),
            (6000, 0.0796, 33),
        };

        /// <summary>
        /// Calculates Articulation Index (AI) based on audiogram data.
        /// </summary>
        /// <param name="curveData">Audiogram data containing threshold levels</param>
        /// <returns>AI value (0-1)</returns>
        /// <remarks>
        /// AI represents speech audibility based on hearing thresholds.
        /// Higher values indicate better audibility (0 = no speech audible, 1 = all speech audible).
        /// For each frequency the difference between the assumed speech level and the threshold is limited to a 30 dB range and weighted.
        /// If a required frequency cannot be found, the value accumulated so far is returned.
        /// </remarks>
        public static double? CalculateAI(AudiometryCurveData curveData)
        {
            // Linear interpolation between the two curve points that bracket the frequency;
            // assumes curveData is sorted by ascending frequency.
            double? FindLevel(double frequency)
            {
                for (int i = 0; i < curveData.Count; i++)
                {
                    // The first point at or above the target frequency ends the search, so an
                    // unsorted curve gives a wrong bracket rather than an error.
                    if (curveData[i].Frequency >= frequency)
                    {
                        if (curveData[i].Frequency == frequency)
                        {
                            return curveData[i].Level;
                        }

                        // A target below the lowest measured frequency takes the lowest point's
                        // level; there is no extrapolation.
                        if (i == 0)
                        {
                            return curveData[0].Level;
                        }

                        // Example: points 1000 Hz at 20 dB and 2000 Hz at 40 dB give 30 dB at 1500
                        // Hz. The cast to double keeps an integer division of levels from
                        // truncating the slope.
                        return curveData[i - 1].Level + (frequency - curveData[i - 1].Frequency) * ((double)(curveData[i].Level - curveData[i - 1].Level) / (curveData[i].Frequency - curveData[i - 1].Frequency));
                    }
                }

                // A target above the highest measured frequency yields null, which stops the AI
                // sum at that band.
                return null;
            }

            // Calculate AI
            double ai = 0.0;
            // The bands are visited in ascending order, so a curve ending at 4000 Hz still counts
            // every band up to 4000 Hz and drops only 6000 Hz.
            foreach ((int frequency, double weight, double assumedClinicalLevel) in m_aiData)
            {
                double? level = FindLevel(frequency);
                if (level == null)
                {
                    // A partial sum is still divided by 30, so missing high bands lower the AI
                    // instead of renormalising the weights.
                    return ai / 30.0; // Missing data for this frequency, return current value
                }

                double valDiff = assumedClinicalLevel - level.Value;
                // A threshold above the speech level adds nothing, and a difference beyond 30 dB
                // counts as fully audible. Each band therefore contributes at most 30 times its
                // weight.
                if (valDiff < 0.0)
                {
                    valDiff = 0.0;
                }
                else if (valDiff > 30.0)
                {
                    valDiff = 30.0;
                }

                valDiff *= weight;
                ai += valDiff;
            }

            // The weights sum to 1.0, so the result lies in 0..1. Example: a flat 20 dB curve
            // gives a clamped difference of 30 in every band except 6000 Hz (13), so AI =
            // (0.9204*30 + 0.0796*13)/30 ≈ 0.955.
            return ai / 30.0;
        }

        /// <summary>
        /// Gets or sets the calculated Articulation Index (AI) value.
        /// </summary>
        /// <remarks>
        /// Returns null if AI has not been calculated.
        /// AI values range from 0 (no speech audible) to 1 (all speech audible).
        /// </remarks>
        public double? AIValue
        {
            get
            {
                return this.m_ai;
            }

            set
            {
                // SetProperty raises PropertyChanged only through the base class, so the field
                // must never be assigned directly from outside this setter.
                this.SetProperty(value, ref this.m_ai);
            }
        }

        /// <summary>
        /// Called when the audiogram data changes.
        /// </summary>
        /// <remarks>
        /// Triggers recalculation of the AI value using the updated audiogram data.
        /// Invoked automatically by the base AudiogramObserver when audiogram data is modified.
        /// </remarks>
        protected override void OnChanged()
        {
            this.CalculateAI();
        }

        /// <summary>
        /// Calculates AI value from current audiogram data and updates AIValue property.
        /// </summary>
        /// <remarks>
        /// Uses the CurveData from base class and calls the static CalculateAI method.
        /// Sets AIValue property and triggers PropertyChanged event for data binding.
        /// </remarks>
        private void CalculateAI()
        {
            this.AIValue = CalculateAI(this.CurveData);
        }
    }
}
