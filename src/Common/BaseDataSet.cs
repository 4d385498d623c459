using System.ComponentModel;
using Common.Data.Helpers;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Common
{
    /// <summary>
    /// The data of one test. A session keeps its data sets by test and stores each as one tests
    /// row holding the data set's JSON.
    /// </summary>
    public abstract class BaseDataSet : ObservableData, IDataSet
    {
        protected BaseDataSet(TestId testId)
        {
            TestId = testId;
        }

        public TestId TestId { get; set; }

        /// <summary>
        /// The session the data set belongs to; null for a data set made on its own.
        /// </summary>
        [JsonIgnore]
        public ISession Session { get; protected set; }

        /// <summary>
        /// A copy with copied content, bound to the given session.
        /// </summary>
        public abstract BaseDataSet CloneDataSet(ISession session);

        public override object Clone()
        {
            return CloneDataSet(Session);
        }

        /// <summary>
        /// A change inside the data is a change of the data set.
        /// </summary>
        protected void OnDataPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (!IsStateProperty(args.PropertyName))
                OnPropertyChanged("Data");
        }

        protected T CopyStateTo<T>(T clone, ISession session) where T : BaseDataSet
        {
            clone.TestId = TestId;
            clone.Session = session;
            clone.HasNewData = HasNewData;
            clone.IsModified = IsModified;
            return clone;
        }
    }
}
