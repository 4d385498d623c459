/*
 * A mutable pair of float coordinates with copy, rounding and text helpers.
 */
using System;

namespace Common.Data.Vng
{
    public class EyePoint : ICloneable
    {
        public float X { get; set; }
        public float Y { get; set; }

        public EyePoint()
        {
        }

        public EyePoint(EyePoint p)
        {
            X = p.X;
            Y = p.Y;
        }

        public EyePoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public EyePoint(double x, double y)
        {
            X = (float) x;
            Y = (float) y;
        }

        /// <summary>
        /// Sets only X; Y keeps its default of 0.
        /// </summary>
        public EyePoint(float x)
        {
            X = x;
        }

        /// <summary>
        /// Rounds both coordinates to n decimals, with halves going away from zero. With n = 0, 2.5
        /// becomes 3 and -2.5 becomes -3.
        /// </summary>
        public void Round(int n = 0)
        {
            X = (float) Math.Round(X, n, MidpointRounding.AwayFromZero);
            Y = (float) Math.Round(Y, n, MidpointRounding.AwayFromZero);
        }

        public virtual object Clone()
        {
            return new EyePoint(X, Y);
        }

        public override string ToString()
        {
            // Formats as (X:Y), for example (1.5:2).
            return $"({X}:{Y})";
        }
    }
}
