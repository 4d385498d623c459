/*
 * Averages successive ProbePoint arrays through PointAverager. Input and Output are merged
 * separately with Calc.AverageLinear at the given Alpha, whose default here is 1.0.
 */
namespace Common.Data.Helpers.Calc
{
    using global::Common.Interfaces.Core.Common;

    public class ProbePointLinearAverager : PointAverager<ProbePoint>
    {
        public ProbePointLinearAverager(double alpha = 1.0) : base(AverageProc, alpha)
        {
        }

        private static void AverageProc(ref ProbePoint newValue, ref ProbePoint oldValue, double a)
        {
            // Frequency is overwritten with the newest value, not averaged.
            oldValue.Frequency = newValue.Frequency;
            oldValue.Input = Calc.AverageLinear(newValue.Input, oldValue.Input, a);
            oldValue.Output = Calc.AverageLinear(newValue.Output, oldValue.Output, a);
        }
    }
}
