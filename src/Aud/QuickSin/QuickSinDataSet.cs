/*
 * Collection of QuickSIN results for one test, tied to a session and a data row and tagged with
 * TestId.QuickSIN. Its calibration date is the earliest one found among the points' transducers.
 */
using System;
using System.Linq;
using Common.Data.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Aud.QuickSin
{
    public class QuickSinDataSet : CollectionDataSet<QuickSinDataPoint>
    {
        #region Constructors.

        /// <summary>
        /// DO NOT USE THIS CONSTRUCTOR! 
        /// This constructor must be public for successfully creating 
        /// object by deserializer!!!
        /// </summary>
        public QuickSinDataSet() : this(null, null)
        {
        }

        /// <summary>
        /// The public parameterless constructor calls this with nulls so that the deserializer can
        /// build the object.
        /// </summary>
        internal QuickSinDataSet(ISession session, System.Data.DataRow dataRow)
            : base(TestId.QuickSIN, session, dataRow)
        {
        }

        #endregion

        #region Public methods.

        [JsonIgnore]
        public override DateTime? CalibrationDate
        {
            get
            {
                // Points without a transducer or without a date are skipped. Sorting ascending
                // picks the oldest date, so of two dates the earlier wins. Returns null when no
                // point has a date.
                return this
                    .Where(n => n?.TransducerData?.CalibrationDate != null)
                    .OrderBy(n => n?.TransducerData?.CalibrationDate)
                    .FirstOrDefault()?.TransducerData.CalibrationDate;
            }
        }

        #endregion
    }
}
