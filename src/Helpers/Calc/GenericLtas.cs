namespace Common.Data.Helpers.Calc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using global::Common.Interfaces.Core.Common;

    using Seldavex.MvvmTools.Helpers.Implementations;

    /// <summary>
    /// Provides generic functionality for calculating Long-Term Average Spectrum (LTAS) over multiple measurement points.
    /// </summary>
    /// <typeparam name="TPoint">Type of the measurement point (e.g., ProbePoint, GainPoint)</typeparam>
    /// <typeparam name="TSumPoint">Type used for intermediate sum calculations</typeparam>
    /// <remarks>
    /// LTAS calculation involves two stages:
    ///     1. Maintaining a rolling window of the most recent N measurements (controlled by AverageCount)
    ///     2. Computing the arithmetic mean of all stored measurements to produce final output values.
    /// This class handles potential dB-domain calculations by using linear summation internally.
    /// Implementations must override abstract methods to provide type-specific arithmetic operations:
    ///     CreatePoints: Allocate point array for final results
    ///     CreateSumPoints: Allocate array for internal sum accumulation
    ///     Copy: Initialize sum point from first measurement
    ///     Add: Accumulate measurement into sum
    ///     Subtract: Remove measurement from sum (when window exceeds AverageCount)
    ///     Average: Divide sum by count to produce final average point
    ///     This pattern enables LTAS operations with different point types (amplitude, dB, linear, etc.)
    ///     </remarks>
    public abstract class GenericLtas<TPoint, TSumPoint> : PropertyChangeHelper
    {
        private int m_averageCount;

        /// <summary>
        /// Each entry is a private copy of a frame so that Subtract later removes exactly the
        /// values that were added, even if the caller reuses its array.
        /// </summary>
        private readonly Queue<TPoint[]> m_measurements = new();

        private TSumPoint[] m_sum;

        private TPoint[] m_points;

        /// <summary>
        /// The default window is 16 frames. A value of 1 or less disables averaging in Process.
        /// </summary>
        public GenericLtas(int averageCount = 16)
        {
            m_averageCount = averageCount;
        }

        public double AverageCount
        {
            get
            {
                return m_averageCount;
            }

            set
            {
                // The double value is rounded to the integer window size; for example 2.5 becomes
                // 3.
                int count = (int)Math.Round(value, MidpointRounding.AwayFromZero);
                if (count == m_averageCount)
                {
                    return;
                }

                m_averageCount = count;
                // Changing the window discards the running state. The next Process call restarts
                // from that frame alone.
                Reset();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clearing only m_points is enough: Process then reinitialises the queue and the sums.
        /// </summary>
        public void Reset()
        {
            m_points = null;
        }

        public int Count
        {
            get
            {
                return m_measurements.Count;
            }
        }

        /// <summary>
        /// Creates an array of averaged LTAS points.
        /// </summary>
        /// <param name="length">Number of points to create</param>
        /// <returns>Array of TPoint initialized with length elements</returns>
        /// <remarks>
        /// Called during <see cref="Process"/> initialization to allocate the output array for averaged results.
        /// The array size should match the measurement point count from the first measurement.
        /// </remarks>
        protected abstract TPoint[] CreatePoints(int length);

        /// <summary>
        /// Creates an array for accumulating LTAS sum calculations.
        /// </summary>
        /// <param name="length">Number of sum points to create</param>
        /// <returns>Array of TSumPoint initialized with length elements</returns>
        /// <remarks>
        /// Sum point type may differ from measurement type, e.g. to hold several linear sums per measurement point.
        /// </remarks>
        protected abstract TSumPoint[] CreateSumPoints(int length);

        /// <summary>
        /// Initializes a sum point from a measurement point.
        /// </summary>
        /// <param name="toPoint">Destination sum point to initialize</param>
        /// <param name="fromPoint">Source measurement point to copy from</param>
        /// <remarks>
        /// Called when starting a new measurement window to initialize the sum with the first measurement.
        /// Implementations typically copy logarithmic values to linear domain for easier arithmetic operations.
        /// </remarks>
        protected abstract void Copy(ref TSumPoint toPoint, ref TPoint fromPoint);

        /// <summary>
        /// Accumulates a measurement point into the sum.
        /// </summary>
        /// <param name="toPoint">Destination sum point to accumulate into</param>
        /// <param name="fromPoint">Measurement point to add</param>
        /// <remarks>
        /// Called for each new measurement after the first one.
        /// Implementations typically add values in linear domain (after conversion) to avoid logarithmic-domain addition.
        /// </remarks>
        protected abstract void Add(ref TSumPoint toPoint, ref TPoint fromPoint);

        /// <summary>
        /// Removes a measurement point from the sum.
        /// </summary>
        /// <param name="toPoint">Destination sum point to subtract from</param>
        /// <param name="fromPoint">Measurement point to remove</param>
        /// <remarks>
        /// Called when the measurement window exceeds AverageCount, removing the oldest measurement from the sum.
        /// This maintains a rolling window average by discarding old data as new data arrives.
        /// </remarks>
        protected abstract void Subtract(ref TSumPoint toPoint, ref TPoint fromPoint);

        /// <summary>
        /// Computes the arithmetic mean from accumulated sums and converts to display format.
        /// </summary>
        /// <param name="point">Destination point (final averaged result)</param>
        /// <param name="sumPoint">Sum point containing accumulated values</param>
        /// <param name="divisor">Number of measurements currently stored</param>
        /// <remarks>
        /// Called for each point after the new measurement has been added to the sum.
        /// This is where linear-to-logarithmic conversion typically occurs (e.g., sum/count then convert back to dB).
        /// </remarks>
        protected abstract void Average(ref TPoint point, ref TSumPoint sumPoint, double divisor);

        /// <summary>
        /// Gets an array of currently computed average points.
        /// </summary>
        public TPoint[] Points { get => m_points; }

        /// <summary>
        /// Processes a new set of measurement points and applies LTAS averaging to the sequence.
        /// </summary>
        /// <param name="points">Measurement points to analyze in the current frame</param>
        /// <returns>Array of averaged LTAS values across all stored measurements</returns>
        /// <remarks>
        /// Processing algorithm:
        ///     If AverageCount is 1 or less, returns input measurements unchanged (no averaging)
        ///     Initializes internal state on first measurement or when the number of points changes
        ///     Maintains a queue of all measurements, removing oldest entries when queue exceeds AverageCount
        ///     Uses linear domain summation (via overridden Add/Subtract methods) to prevent dB domain arithmetic errors
        /// The returned average converges over time as AverageCount measurements are accumulated.
        /// </remarks>
        public TPoint[] Process(TPoint[] points)
        {
            // With averaging off, the caller's own array is returned, not m_points, and the stored
            // state is left as it is.
            if (AverageCount <= 1)
            {
                return points;
            }

            // A first frame or a change in length restarts the window, and that frame is returned
            // unaveraged.
            if (m_points == null || m_points.Length != points.Length)
            {
                m_points = CreatePoints(points.Length);
                // The first result is a direct copy, so it is the raw frame and no Average
                // conversion is applied.
                points.CopyTo(m_points, 0);
                m_measurements.Clear();
                m_measurements.Enqueue(points.ToArray());
                m_sum = CreateSumPoints(points.Length);
                for (int i = 0; i < points.Length; i++)
                {
                    Copy(ref m_sum[i], ref points[i]);
                }
            }
            else
            {
                m_measurements.Enqueue(points.ToArray());
                // Only one frame is dropped per call. That is enough because the window grows by
                // at most one frame each time.
                if (m_measurements.Count > AverageCount)
                {
                    // The oldest frame's values are subtracted before the new frame is added, so
                    // the sum always covers exactly the queued frames.
                    TPoint[] oldest = m_measurements.Dequeue();
                    for (int i = 0; i < oldest.Length; i++)
                    {
                        Subtract(ref m_sum[i], ref oldest[i]);
                    }
                }

                // The divisor counts the frames already in the queue, including the new one, which
                // matches the sum once Add below has run.
                double count = m_measurements.Count;

                for (int i = 0; i < points.Length; i++)
                {
                    // Add must come before Average for each index, or the newest frame would be
                    // missing from the mean.
                    Add(ref m_sum[i], ref points[i]);
                    Average(ref m_points[i], ref m_sum[i], count);
                }
            }

            return m_points;
        }
    }

    /// <summary>
    /// Plain arithmetic mean of raw values. Example: 60 and 80 average to 70.
    /// </summary>
    public class LtasDouble : GenericLtas<double, double>
    {
        protected override double[] CreatePoints(int length)
        {
            return new double[length];
        }

        protected override double[] CreateSumPoints(int length)
        {
            return new double[length];
        }

        protected override void Copy(ref double toPoint, ref double fromPoint)
        {
            toPoint = fromPoint;
        }

        protected override void Add(ref double toPoint, ref double fromPoint)
        {
            toPoint = toPoint + fromPoint;
        }

        protected override void Subtract(ref double toPoint, ref double fromPoint)
        {
            toPoint = toPoint - fromPoint;
        }

        protected override void Average(ref double point, ref double sum, double divisor)
        {
            point = sum / divisor;
        }
    }

    /// <summary>
    /// Averages levels as dB values converted to amplitudes through Db2Amp, so loud frames
    /// dominate. The result differs from the arithmetic mean of the dB values.
    /// </summary>
    public class LtasDb : GenericLtas<double, double>
    {
        protected override double[] CreatePoints(int length)
        {
            return new double[length];
        }

        protected override double[] CreateSumPoints(int length)
        {
            return new double[length];
        }

        /// <summary>
        /// The sum stays in the amplitude domain for its whole life; only Average converts it back
        /// to dB.
        /// </summary>
        protected override void Copy(ref double toPoint, ref double fromPoint)
        {
            toPoint = Calc.Db2Amp(fromPoint);
        }

        protected override void Add(ref double toPoint, ref double fromPoint)
        {
            toPoint = toPoint + Calc.Db2Amp(fromPoint);
        }

        /// <summary>
        /// Repeated subtract and add in floating point can leave a small residue. A sum that drifts
        /// to zero or below makes Amp2Db undefined.
        /// </summary>
        protected override void Subtract(ref double toPoint, ref double fromPoint)
        {
            toPoint = toPoint - Calc.Db2Amp(fromPoint);
        }

        protected override void Average(ref double point, ref double sum, double divisor)
        {
            point = Calc.Amp2Db(sum / divisor);
        }
    }

    /// <summary>
    /// Input and Output are averaged independently. Frequency is never written by Average, so it
    /// comes from the first frame's copy into m_points.
    /// </summary>
    public class LtasProbePointLinear : GenericLtas<ProbePoint, LtasProbePointLinear.SumPoint>
    {
        public struct SumPoint
        {
            internal double i;
            internal double o;
        }

        protected override ProbePoint[] CreatePoints(int length)
        {
            return new ProbePoint[length];
        }

        protected override SumPoint[] CreateSumPoints(int length)
        {
            return new SumPoint[length];
        }

        protected override void Copy(ref SumPoint toPoint, ref ProbePoint fromPoint)
        {
            toPoint.i = fromPoint.Input;
            toPoint.o = fromPoint.Output;
        }

        protected override void Add(ref SumPoint toPoint, ref ProbePoint fromPoint)
        {
            toPoint.i += fromPoint.Input;
            toPoint.o += fromPoint.Output;
        }

        protected override void Subtract(ref SumPoint toPoint, ref ProbePoint fromPoint)
        {
            toPoint.i -= fromPoint.Input;
            toPoint.o -= fromPoint.Output;
        }

        protected override void Average(ref ProbePoint point, ref SumPoint sumPoint, double divisor)
        {
            point.Input = sumPoint.i / divisor;
            point.Output = sumPoint.o / divisor;
        }
    }

    /// <summary>
    /// Same as LtasProbePointLinear, but Input and Output are summed as amplitudes and the mean is
    /// converted back to dB.
    /// </summary>
    public class LtasProbePointDb : GenericLtas<ProbePoint, LtasProbePointDb.SumPoint>
    {
        public struct SumPoint
        {
            internal double i;
            internal double o;
        }

        protected override ProbePoint[] CreatePoints(int length)
        {
            return new ProbePoint[length];
        }

        protected override SumPoint[] CreateSumPoints(int length)
        {
            return new SumPoint[length];
        }

        protected override void Copy(ref SumPoint toPoint, ref ProbePoint fromPoint)
        {
            toPoint.i = Calc.Db2Amp(fromPoint.Input);
            toPoint.o = Calc.Db2Amp(fromPoint.Output);
        }

        protected override void Add(ref SumPoint toPoint, ref ProbePoint fromPoint)
        {
            toPoint.i += Calc.Db2Amp(fromPoint.Input);
            toPoint.o += Calc.Db2Amp(fromPoint.Output);
        }

        protected override void Subtract(ref SumPoint toPoint, ref ProbePoint fromPoint)
        {
            toPoint.i -= Calc.Db2Amp(fromPoint.Input);
            toPoint.o -= Calc.Db2Amp(fromPoint.Output);
        }

        protected override void Average(ref ProbePoint point, ref SumPoint sumPoint, double divisor)
        {
            point.Input = Calc.Amp2Db(sumPoint.i / divisor);
            point.Output = Calc.Amp2Db(sumPoint.o / divisor);
        }
    }

    /// <summary>
    /// Only Gain is averaged; the frequency of each point is kept from the first frame.
    /// </summary>
    public class LtasGainPointLinear : GenericLtas<GainPoint, double>
    {
        protected override GainPoint[] CreatePoints(int length)
        {
            return new GainPoint[length];
        }

        protected override double[] CreateSumPoints(int length)
        {
            return new double[length];
        }

        protected override void Copy(ref double toPoint, ref GainPoint fromPoint)
        {
            toPoint = fromPoint.Gain;
        }

        protected override void Add(ref double toPoint, ref GainPoint fromPoint)
        {
            toPoint = toPoint + fromPoint.Gain;
        }

        protected override void Subtract(ref double toPoint, ref GainPoint fromPoint)
        {
            toPoint = toPoint - fromPoint.Gain;
        }

        protected override void Average(ref GainPoint point, ref double sum, double divisor)
        {
            point.Gain = sum / divisor;
        }
    }

    /// <summary>
    /// Gain is averaged in the amplitude domain and returned in dB.
    /// </summary>
    public class LtasGainPointDb : GenericLtas<GainPoint, double>
    {
        protected override GainPoint[] CreatePoints(int length)
        {
            return new GainPoint[length];
        }

        protected override double[] CreateSumPoints(int length)
        {
            return new double[length];
        }

        protected override void Copy(ref double toPoint, ref GainPoint fromPoint)
        {
            toPoint = Calc.Db2Amp(fromPoint.Gain);
        }

        protected override void Add(ref double toPoint, ref GainPoint fromPoint)
        {
            toPoint = toPoint + Calc.Db2Amp(fromPoint.Gain);
        }

        protected override void Subtract(ref double toPoint, ref GainPoint fromPoint)
        {
            toPoint = toPoint - Calc.Db2Amp(fromPoint.Gain);
        }

        protected override void Average(ref GainPoint point, ref double sum, double divisor)
        {
            point.Gain = Calc.Amp2Db(sum / divisor);
        }
    }
}
