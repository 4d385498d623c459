/*
 * Holds a tinnitus test result as one byte array inside a GenericObservableData wrapper and tags
 * the set with TestId.TinnitusPsychoPhysics. Data reads and writes through the wrapper, creating
 * it on the first set, and Clear drops it. While JSON is being deserialized, the instance
 * registers itself as TinnitusDataSetConverter.Target and clears that static field afterwards.
 */
using System.Runtime.Serialization;
using Common.Data.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Tinnitus
{
    public class TinnitusDataSet : DataSet<GenericObservableData<byte[]>>
    {
        public TinnitusDataSet()
            : this(null, null)
        {
        }

        internal TinnitusDataSet(ISession session, System.Data.DataRow dataRow) : base(session, dataRow)
        {
            TestId = TestId.TinnitusPsychoPhysics;
        }

        [JsonConverter(typeof(TinnitusDataSetConverter))]
        public byte[] Data
        {
            get { return HasData ? base.Data?.Data : null; }
            set
            {
                if (HasData)
                {
                    // Assigning the same array reference returns early, with no notification.
                    if (Data == value)
                        return;
                    base.Data.Data = value;
                }
                else
                {
                    base.Data = new GenericObservableData<byte[]>(value);
                }
                // HasData is raised after every assignment that gets past the check, including the
                // first one, which creates the wrapper.
                OnPropertyChanged("HasData");
            }
        }

        /// <summary>
        /// Another name for Data that the JSON serializer ignores.
        /// </summary>
        [JsonIgnore]
        public byte[] LegacyData
        {
            get { return Data; }
            set { Data = value; }
        }

        public override void Clear()
        {
            base.Data = null;
        }

        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            TinnitusDataSetConverter.Target = this;
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            TinnitusDataSetConverter.Target = null;
        }
    }
}
