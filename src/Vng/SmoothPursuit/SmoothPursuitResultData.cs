/*
 * Holds smooth pursuit results as a list of gain points. Each point pairs a frequency and an
 * integer direction with per-eye gain lists and an AgeStandart value.
 */
using System.Collections.Generic;

namespace Common.Data.Vng.SmoothPursuit
{
    public class SmoothPursuitResultData
    {
        private IList<SmoothPursuitResultGainPoint> m_gainPoints;

        public IList<SmoothPursuitResultGainPoint> GainPoints
        {
            get => m_gainPoints;
            set => m_gainPoints = value;
        }
    }

    public class SmoothPursuitResultGainPoint
    {
        public SmoothPursuitResultGainPoint(double frequency, int direction, 
                                            List<double> leftGains, List<double> rightGains,
                                            double ageStandart)
        {
            Frequency = frequency;
            Direction = direction;
            // A null gain list is replaced with an empty one, so both lists are non-null after
            // construction.
            LeftEyeGains = leftGains ?? new List<double>();
            RightEyeGains = rightGains ?? new List<double>();
            AgeStandart = ageStandart;
        }

        public double Frequency { get; set; }
        public int Direction { get; set; }
        public List<double> LeftEyeGains { get; set; }
        public List<double> RightEyeGains { get; set; }
        public double AgeStandart { get; set; }
    }
}
