/*
 * Keeps a running per-index average of equal-length point arrays. The merge of each new point into
 * the stored one is delegated to a supplied AverageAction with the current Alpha. The first array,
 * or any array of a different length, is copied in as the new state, and later arrays are merged
 * in place.
 */
namespace Common.Data.Helpers.Calc
{
    using System.Runtime.CompilerServices;

    public class PointAverager<T>
    {
        private readonly AverageAction<T> m_averageProc;


        public PointAverager(AverageAction<T> averageProc, double alpha = 0.5)
        {
            this.Alpha = alpha;
            this.m_averageProc = averageProc;
        }

        public double Alpha
        {
            get;
            set;
        }

        public double Number
        {
            get
            {
                // Number is the reciprocal of Alpha, so Alpha 0.25 reads as 4. Alpha 0 reads as 1.
                return this.Alpha != 0 ? 1.0 / this.Alpha : 1.0;
            }

            set
            {
                // Setting Number to 0 sets Alpha to 1.
                this.Alpha = value == 0 ? 1.0 : 1.0 / value;
            }
        }

        public int Count
        {
            get;
            private set;
        }

        public T[]? Points
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the stored array itself, so the caller shares it with later Average calls.
        /// </summary>
        public static implicit operator T[]?(PointAverager<T> averager)
        {
            return averager.Points;
        }

        public void Reset()
        {
            this.Count = 0;
            this.Points = null!;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T[]? Average(T[]? newPoints)
        {
            if (newPoints == null)
            {
                // Null input leaves both the state and Count unchanged.
                return this.Points;
            }

            // A length change restarts the stored points but does not reset Count.
            if (this.Points == null || this.Points.Length != newPoints.Length)
            {
                this.Points = new T[newPoints.Length];
                for (int i = 0; i < newPoints.Length; i++)
                {
                    this.Points[i] = newPoints[i];
                }
            }
            else
            {
                for (int i = 0; i < newPoints.Length; i++)
                {
                    this.m_averageProc(ref newPoints[i], ref this.Points[i], this.Alpha);
                }
            }

            this.Count++;
            return this.Points;
        }
    }
}
