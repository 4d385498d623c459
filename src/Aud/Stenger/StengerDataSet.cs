/*
 * A data set for the Stenger test. It creates curves on its own dispatcher and reports a positive
 * result from its first curve.
 */
using Common.Data.Aud.Common;
using System.Linq;

namespace Common.Data.Aud.Stenger
{
    public class StengerDataSet : BaseAudDataSet<StengerCurveData>
    {
        public StengerDataSet() : this(null, null)
        {
        }

        internal StengerDataSet(Interfaces.Data.ISession session, System.Data.DataRow dataRow) : base(Interfaces.Enums.TestId.STG, session, dataRow)
        {
        }

        public bool IsStengerPositive()
        {
            // Only the first curve is examined. An empty set, or a null first curve, gives false.
            // Otherwise the result is positive if that curve has any point.
            var curve = this.FirstOrDefault();
            if (curve == null)
            {
                return false;
            }
            return curve.Any();
        }

        public StengerCurveData CreateCurve()
        {
            return new StengerCurveData(Dispatcher);
        }
    }
}
