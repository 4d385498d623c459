/*
 * Holds a single data object for one test. The set follows the object's changes through the Data
 * setter, and it has data only when that object reports data.
 */
using System;
using System.Data;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Common
{
    /// <summary>
    /// A data set holding one data object.
    /// </summary>
    public class DataSet<T> : BaseDataSet
        where T : class, IObservableData
    {
        private T m_data;

        /// <summary>
        /// The TestId stays Unknown until the session sets it when the data set is added.
        /// </summary>
        internal DataSet(ISession session, DataRow dataRow)
            : base(TestId.Unknown)
        {
            Session = session;
        }

        public T Data
        {
            get { return m_data; }
            set
            {
                // The old object is unhooked before the new one is stored, so only the current
                // object can mark the set changed.
                if (m_data != null)
                    m_data.PropertyChanged -= OnDataPropertyChanged;
                SetProperty(value, ref m_data);
                if (m_data != null)
                    m_data.PropertyChanged += OnDataPropertyChanged;
            }
        }

        [JsonIgnore]
        public override bool HasData => m_data?.HasData ?? false;

        public virtual void Clear()
        {
            // Goes through the setter, so the old object is unhooked too.
            Data = null;
        }

        public override BaseDataSet CloneDataSet(ISession session)
        {
            var clone = (DataSet<T>)Activator.CreateInstance(GetType());
            // A null object clones to null.
            clone.Data = (T)m_data?.Clone();
            return CopyStateTo(clone, session);
        }
    }
}
