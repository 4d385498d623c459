/*
 * Averages successive GainPoint arrays through PointAverager, merging each new gain into the
 * stored one with Calc.AverageDb at the averager's Alpha.
 */
namespace Common.Data.Helpers.Calc
{
    using global::Common.Interfaces.Core.Common;

    public class GainPointDbAverager : PointAverager<GainPoint>
    {
        public GainPointDbAverager(double alpha = 1.0) : base(AverageProc, alpha)
        {
        }

        private static void AverageProc(ref GainPoint newValue, ref GainPoint oldValue, double a)
        {
            // The stored point takes the newest frequency.
            oldValue.Frequency = newValue.Frequency;
            oldValue.Gain = Calc.AverageDb(newValue.Gain, oldValue.Gain, a);
        }
    }
}
