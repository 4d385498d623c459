/*
 * A target position held in the same X/Y point type as the eyes, plus a focus flag and an optional
 * parameter.
 */
using System;

namespace Common.Data.Vng
{
    public class TargetData : EyePoint, ICloneable
    {
        public TargetData()
        {
        }

        public TargetData(TargetData t) : base(t)
        {
            Focus = t.Focus;
            Parameter = t.Parameter;
        }

        /// <summary>
        /// Copies only the coordinates, so Focus stays false and Parameter stays null.
        /// </summary>
        public TargetData(EyePoint point) : base(point)
        {
        }

        public TargetData(float x, float y) : base(x, y)
        {
        }

        public bool Focus { get; set; }
        public float? Parameter { get; set; }

        /// <summary>
        /// Returns a new object with the same X, Y, Focus and Parameter values.
        /// </summary>
        public object Clone()
        {
            return new TargetData(X, Y)
                   {
                       Focus = this.Focus, Parameter = this.Parameter
                   };
        }
    }
}
