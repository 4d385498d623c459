using Common.Data.Helpers;
using Newtonsoft.Json;

namespace Common.Data.Common
{
    /// <summary>
    /// One observable value; it has data when the value is not null.
    /// </summary>
    public class GenericObservableData<T> : ObservableData
    {
        private T m_data;

        public GenericObservableData()
        {
        }

        public GenericObservableData(T data)
        {
            m_data = data;
        }

        public T Data
        {
            get { return m_data; }
            set { SetProperty(value, ref m_data); }
        }

        [JsonIgnore]
        public override bool HasData => m_data != null;
    }
}
