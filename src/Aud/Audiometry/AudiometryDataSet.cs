using System.Data;
using Common.Data.Aud.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;

namespace Common.Data.Aud.Audiometry
{
    /// <summary>
    /// Data collection for pure-tone audiometry: one curve per ear and threshold type.
    /// </summary>
    public class AudiometryDataSet : BaseAudDataSet<AudiometryCurveData>
    {
        /// <summary>
        /// Public for the deserializer.
        /// </summary>
        public AudiometryDataSet() : this(null, null)
        {
        }

        internal AudiometryDataSet(ISession session, DataRow dataRow) : base(TestId.Audiometry, session, dataRow)
        {
        }

        public AudiometryCurveData CreateCurve()
        {
            return new AudiometryCurveData(Dispatcher);
        }
    }
}
