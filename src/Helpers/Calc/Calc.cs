using System;
using System.Collections.Generic;

namespace Common.Data.Helpers.Calc
{
    /// <summary>
    /// Blends a new point into the stored one with weight alpha for the new point.
    /// </summary>
    public delegate void AverageAction<T>(ref T newValue, ref T oldValue, double alpha);

    public static class Calc
    {
        /// <summary>
        /// Amplitude ratio to dB: 20·log10, so 10 gives 20 dB.
        /// </summary>
        public static double Amp2Db(double amplitude)
        {
            return 20.0 * Math.Log10(amplitude);
        }

        public static double Db2Amp(double db)
        {
            return Math.Pow(10.0, db / 20.0);
        }

        /// <summary>
        /// Exponential average of dB values, taken on amplitudes; alpha 1 keeps only the new value.
        /// </summary>
        public static double AverageDb(double newValue, double oldValue, double alpha)
        {
            return Amp2Db(alpha * Db2Amp(newValue) + (1.0 - alpha) * Db2Amp(oldValue));
        }

        public static double AverageLinear(double newValue, double oldValue, double alpha)
        {
            return alpha * newValue + (1.0 - alpha) * oldValue;
        }

        /// <summary>
        /// Interpolates along points 0..n-1 the value of getY where getX equals x, between the
        /// first neighbouring pair whose getX values enclose x; null when none does.
        /// </summary>
        public static double? FindPoint<T>(IList<T> points, double x, Func<int, double> getX, Func<int, double> getY)
        {
            for (int i = 0; i < points.Count; i++)
            {
                double x1 = getX(i);
                if (x1 == x)
                    return getY(i);
                if (i == 0)
                    continue;
                double x0 = getX(i - 1);
                if ((x0 < x && x < x1) || (x1 < x && x < x0))
                    return getY(i - 1) + (x - x0) * (getY(i) - getY(i - 1)) / (x1 - x0);
            }
            return null;
        }
    }
}
