using System;
using System.Linq;
using Common.Data.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using System.Data;
using Newtonsoft.Json;

namespace Common.Data.Aud.Common
{
    /// <summary>
    /// Base data collection for all audiometry tests.
    /// </summary>
    /// <typeparam name="CurveDataT"></typeparam>
    public class BaseAudDataSet<CurveDataT> : CollectionDataSet<CurveDataT>
        where CurveDataT : class, IBaseAudiometryCurveData, IData
    {
        #region Constructors.

        /// <summary>
        /// DO NOT USE THIS CONSTRUCTOR! 
        /// This constructor must be public for successfully creating 
        /// object by deserializer!!!
        /// </summary>
        public BaseAudDataSet() : this(TestId.NONE, null, null)
        {
        }

        /// <summary>
        /// The test id is fixed at construction; the public constructor uses TestId.NONE with no
        /// session or row.
        /// </summary>
        internal BaseAudDataSet(TestId testId, ISession session, DataRow dataRow) :
            base(session, dataRow)
        {
            TestId = testId;
        }

        #endregion

        /// <summary>
        /// Earliest calibration date among curves with transducer data and a date; null when none
        /// has one.
        /// </summary>
        [JsonIgnore]
        public override DateTime? CalibrationDate
        {
            get
            {
                return this.Where(n => n?.TransducerData?.CalibrationDate != null)
                    .OrderBy(n => n?.TransducerData?.CalibrationDate)
                    .FirstOrDefault()?.TransducerData.CalibrationDate;
            }
        }
    }
}
