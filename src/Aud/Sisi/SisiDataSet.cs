using Common.Data.Aud.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;

namespace Common.Data.Aud.Sisi
{
    /// <summary>
    /// Data collection for SISI test.
    /// </summary>
    public class SisiDataSet : BaseAudDataSet<SisiCurveData>
    {
        #region Constructors.

        /// <summary>
        /// DO NOT USE THIS CONSTRUCTOR! 
        /// This constructor must be public for successfully creating 
        /// object by deserializer!!!
        /// </summary>
        public SisiDataSet() : this(null, null)
        {
        }

        /// <summary>
        /// Every instance is tagged with TestId.SISI; the public constructor passes a null session
        /// and row for the deserializer.
        /// </summary>
        internal SisiDataSet(ISession session, System.Data.DataRow dataRow) : base(TestId.SISI, session, dataRow)
        {
        }

        #endregion

        #region Public methods.

        /// <summary>
        /// Create curve.
        /// </summary>
        /// <returns></returns>
        public SisiCurveData CreateCurve()
        {
            // The new curve shares this set's Dispatcher but is not added to the set; the caller
            // must add it.
            return new SisiCurveData(Dispatcher);
        }

        #endregion
    }
}
