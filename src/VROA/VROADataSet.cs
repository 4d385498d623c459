/*
 * Holds VROA audiometry data plus a list of test log lines that is serialized with it. Both public
 * constructors pass a null session and row to the internal constructor.
 */
using System.Data;
using Common.Data.Aud.Audiometry;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Seldavex.MvvmTools.Collections;
using Seldavex.MvvmTools.Collections.Interfaces;
using Newtonsoft.Json;

namespace Common.Data.VROA
{
    public class VROADataSet : AudiometryDataSet
    {
        public VROADataSet(TestId testId) : this(null, null)
        {
            TestId = testId;
        }

        public VROADataSet() : this(null, null)
        {
        }

        /// <summary>
        /// Starts as an empty collection, so a new data set always has a log to add to.
        /// </summary>
        protected IObservableCollection<string> m_testLogData = new AsyncObservableCollection<string>();

        internal VROADataSet(ISession session, DataRow dataRow) : base(session, dataRow)
        {
        }

        [JsonProperty] 
        public IObservableCollection<string> TestLogData
        {
            get => m_testLogData;
            set => m_testLogData = value;
        }


        public override object Clone()
        {
            var dataSet = (VROADataSet) CloneDataSet(null);
            // The clone gets the same log collection instance as the original, so a line added
            // through one shows in the other.
            dataSet.TestLogData = TestLogData;
            return dataSet;
        }
    }
}
