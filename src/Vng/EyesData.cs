/*
 * One timestamped frame of eye tracking: left and right EyeData, plus an optional target, state
 * value and bitmap. Indexers and Get/Set methods choose an eye by EyeSide or by its integer value.
 * The copy constructor shares every reference. Clone makes new EyeData and TargetData objects but
 * still shares the bitmap array. The ShouldSerialize methods leave out the target, bitmap and
 * state when they are unset.
 */
using System;

namespace Common.Data.Vng
{
    public class EyesData : ICloneable
    {
        #region Constructors

        public EyesData()
        {
        }

        public EyesData(EyesData eyesData)
        {
            DateTime = eyesData.DateTime;
            Left = eyesData.Left;
            Right = eyesData.Right;
            Target = eyesData.Target;
            State = eyesData.State;
            Bitmap = eyesData.Bitmap;
        }

        #endregion

        #region GetSet

        public DateTime DateTime { get; set; }

        public EyeData Left { get; set; }
        public EyeData Right { get; set; }

        public EyeData this[int eye]
        {
            // Returns Left only for the EyeSide.Left value; any other number returns Right.
            get => eye == (int) EyeSide.Left ? Left : Right;
            set
            {
                // Assigns Right only for the EyeSide.Right value; any other number assigns Left.
                if (eye == (int) EyeSide.Right)
                    Right = value;
                else
                    Left = value;
            }
        }

        public EyeData this[EyeSide eye]
        {
            get => eye == EyeSide.Left ? Left : Right;
            set
            {
                if (eye == EyeSide.Right)
                    Right = value;
                else
                    Left = value;
            }
        }

        public EyeData GetEyeData(int eye)
        {
            return eye == (int) EyeSide.Left ? Left : Right;
        }

        public EyeData GetEyeData(EyeSide eye)
        {
            return eye == EyeSide.Left ? Left : Right;
        }

        /// <summary>
        /// Assigns Left only for the EyeSide.Left value; any other number assigns Right.
        /// </summary>
        public void SetEyeData(int eye, EyeData eyeData)
        {
            if (eye == (int) EyeSide.Left)
                Left = eyeData;
            else
                Right = eyeData;
        }

        public byte[] Bitmap { get; set; }

        public TargetData Target { get; set; }

        public float? State { get; set; }

        public long Ticks()
        {
            return DateTime.Ticks;
        }

        public double Milliseconds()
        {
            // A tick is 100 ns, so 10,000 ticks make one millisecond; 25,000 ticks give 2.5.
            return Ticks() / 10_000.0;
        }

        #endregion

        public virtual object Clone()
        {
            // The bitmap array is shared with the original, while the two eyes and the target get
            // new objects.
            var eyesData = new EyesData
                           {
                               DateTime = DateTime,
                               Bitmap = Bitmap,
                               Left = (EyeData) Left.Clone(),
                               Right = (EyeData) Right.Clone(),
                               Target = (TargetData) Target?.Clone(),
                               State = State
                           };
            return eyesData;
        }

        public bool ShouldSerializeTarget()
        {
            return Target != null;
        }

        public bool ShouldSerializeBitmap()
        {
            return Bitmap != null;
        }

        public bool ShouldSerializeState()
        {
            return State.HasValue;
        }
    }
}
