/*
 * A VNG curve for a gaze test that stores the target it was measured against. The target is given
 * directly or built from an angle. A private helper builds a per-sample copy of the curve with
 * each eye's position taken relative to the target.
 */
using System.Collections.Generic;

namespace Common.Data.Vng.Gaze
{
    public class GazeCurveData : VngCurveData
    {
        private TargetData m_targetData;


        public GazeCurveData()
        {
        }

        public GazeCurveData(TargetData targetData)
        {
            m_targetData = targetData;
        }

        public GazeCurveData(EyePoint targetAngle)
        {
            m_targetData = new TargetData(targetAngle);
        }

        public TargetData TargetData
        {
            get => m_targetData;
            set => SetProperty(value, ref m_targetData);
        }

        /// <summary>
        /// Returns null for a missing or empty list. A left eye at (12, 3) with the target at (10,
        /// 0) becomes (2, 3). The timestamp, target, state and bitmap come from the sample.
        /// </summary>
        private IList<EyesData> CalculateDiff()
        {
            if (m_eyesList == null)
                return null;

            var n = m_eyesList.Count;
            if (n == 0)
                return null;

            var list = new List<EyesData>(n);
            // One entry per sample, with both eyes shifted by the target.
            foreach (var eyesData in m_eyesList)
            {
                // The copy starts with the original eye objects. Each non-null eye is then
                // replaced with a new object, so the source samples stay unchanged.
                var diffData = new EyesData(eyesData);
                foreach (EyeSide eye in new[] {EyeSide.Left, EyeSide.Right})
                    if (eyesData[eye] != null)
                        diffData[eye] = new EyeData(
                                                    eyesData[eye].X - TargetData.X,
                                                    eyesData[eye].Y - TargetData.Y,
                                                    eyesData[eye].IsBlinking);

                list.Add(diffData);
            }

            return list;
        }
    }
}
