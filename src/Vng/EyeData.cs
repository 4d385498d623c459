/*
 * One eye's sample: the X/Y point inherited from EyePoint plus a blink flag. The constructors copy
 * these values from a point, from another sample or from raw coordinates.
 */
using System;

namespace Common.Data.Vng
{
    public class EyeData : EyePoint, ICloneable
    {
        public EyeData()
        {
        }

        public EyeData(EyePoint point, bool isBlinking = false)
        {
            X = point.X;
            Y = point.Y;
            IsBlinking = isBlinking;
        }

        public EyeData(EyeData eyeData)
        {
            X = eyeData.X;
            Y = eyeData.Y;
            IsBlinking = eyeData.IsBlinking;
        }

        public EyeData(float x, float y, bool isBlinking = false)
        {
            X = x;
            Y = y;
            IsBlinking = isBlinking;
        }

        public bool IsBlinking { get; set; }

        /// <summary>
        /// Just another view of this object's own coordinates. ShouldSerializeAngle returns false,
        /// which keeps it out of serialized output.
        /// </summary>
        [Obsolete]
        public EyePoint Angle
        {
            get => this;
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        public bool ShouldSerializeAngle()
        {
            return false;
        }

        /// <summary>
        /// This override keeps the blink flag, which EyePoint.Clone would drop.
        /// </summary>
        public override object Clone()
        {
            return new EyeData(X, Y, IsBlinking);
        }

        /// <summary>
        /// The blink flag is written only when true, so a missing flag reads back as false.
        /// </summary>
        public bool ShouldSerializeIsBlinking()
        {
            return IsBlinking;
        }
    }
}
