using Common.Data.Helpers;
using Common.Interfaces.Data;

namespace Common.Data.Aud.Common
{
    /// <summary>
    /// Base data structure for audiometry.
    /// </summary>
    public class AudiometryObservableData : ObservableData
    {
        /// <summary>
        /// Setter is ignored while the object is read-only.
        /// </summary>
        private TransducerData m_transducerData;

        #region Properties. 

        /// <summary>
        /// Gets or sets data structure for transducer.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        public TransducerData TransducerData
        {
            get { return m_transducerData; }
            set
            {
                if (m_isReadOnly)
                    return;

                SetProperty(value, ref m_transducerData);
            }
        }

        #endregion
    }
}
