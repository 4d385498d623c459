/*
 * Keeps the content of one test as a change-tracked list of items. Changes inside the list reach
 * the data set as a "Data" property change, and from there they reach the session. Cloning builds
 * a new instance of the runtime type and fills it with copies of each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Threading;
using Common.Data.Helpers;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Common
{
    /// <summary>
    /// A data set holding a list of curves (or other items), enumerable over them.
    /// </summary>
    [JsonObject]
    public class CollectionDataSet<T> : BaseDataSet, IEnumerable<T>
        where T : class, IData
    {
        private AsyncObservableDataCollection<T> m_data;

        internal CollectionDataSet(ISession session, DataRow dataRow)
            : this(TestId.Unknown, session, dataRow)
        {
        }

        /// <summary>
        /// The data row is not read here. The list is bound to the dispatcher of the thread that
        /// builds the data set.
        /// </summary>
        internal CollectionDataSet(TestId testId, ISession session, DataRow dataRow)
            : base(testId)
        {
            Session = session;
            m_data = new AsyncObservableDataCollection<T>(Dispatcher.CurrentDispatcher);
            // This subscription lets item and list changes surface as a change of Data.
            m_data.PropertyChanged += OnDataPropertyChanged;
        }

        public virtual AsyncObservableDataCollection<T> Data
        {
            get { return m_data; }
            set
            {
                // Assigning the same list again raises no notice.
                if (m_data == value)
                    return;
                // The old list is unhooked first, so a list the set no longer holds cannot mark it
                // changed.
                if (m_data != null)
                    m_data.PropertyChanged -= OnDataPropertyChanged;
                m_data = value;
                if (m_data != null)
                    m_data.PropertyChanged += OnDataPropertyChanged;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The dispatcher the curves of this set raise their changes on.
        /// </summary>
        [JsonIgnore]
        public Dispatcher Dispatcher => m_data?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        [JsonIgnore]
        public int Count => m_data?.Count ?? 0;

        [JsonIgnore]
        public override bool HasData => Count > 0;

        [JsonIgnore]
        public virtual DateTime? CalibrationDate => null;

        public IEnumerator<T> GetEnumerator()
        {
            // A null list enumerates as empty instead of failing.
            return (m_data ?? Enumerable.Empty<T>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Made through the public parameterless constructor every data set has for JSON; each
        /// item is cloned.
        /// </summary>
        public override BaseDataSet CloneDataSet(ISession session)
        {
            // Needs a public parameterless constructor on the runtime type; without one, Activator
            // throws.
            var clone = (CollectionDataSet<T>)Activator.CreateInstance(GetType());
            var data = new AsyncObservableDataCollection<T>(Dispatcher);
            foreach (var item in this)
            {
                data.Add((T)item.Clone());
            }
            // Assigning through the setter hooks the clone to its new list.
            clone.Data = data;
            return CopyStateTo(clone, session);
        }
    }
}
