/*
 * Averages successive ProbePoint arrays through PointAverager. Input and Output are merged
 * separately with Calc.AverageDb at the given Alpha, whose default here is 1.0.
 */
namespace Common.Data.Helpers.Calc
{
    using global::Common.Interfaces.Core.Common;

    public class ProbePointDbAverager : PointAverager<ProbePoint>
    {
        public ProbePointDbAverager(double alpha = 1.0) : base(AverageProc, alpha)
        {
        }

        private static void AverageProc(ref ProbePoint newValue, ref ProbePoint oldValue, double a)
        {
            // The stored point takes the newest frequency.
            oldValue.Frequency = newValue.Frequency;
            oldValue.Input = Calc.AverageDb(newValue.Input, oldValue.Input, a);
            oldValue.Output = Calc.AverageDb(newValue.Output, oldValue.Output, a);
        }
    }
}
