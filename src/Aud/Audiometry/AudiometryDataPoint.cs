using Common.Data.Helpers;
using Common.Interfaces.Enums;

namespace Common.Data.Aud.Audiometry
{
    /// <summary>
    /// One threshold of an audiogram: its frequency, level in dB HL and status.
    /// </summary>
    public class AudiometryDataPoint : ObservableData
    {
        private int m_frequency;
        private int m_level;
        private AudStatus m_status;

        public AudiometryDataPoint()
        {
        }

        public AudiometryDataPoint(int frequency, int level, AudStatus status)
        {
            m_frequency = frequency;
            m_level = level;
            m_status = status;
        }

        /// <summary>
        /// Every setter below ignores writes while the point is read-only.
        /// </summary>
        public int Frequency
        {
            get { return m_frequency; }
            set
            {
                if (!m_isReadOnly)
                    SetProperty(value, ref m_frequency);
            }
        }

        public int Level
        {
            get { return m_level; }
            set
            {
                if (!m_isReadOnly)
                    SetProperty(value, ref m_level);
            }
        }

        public AudStatus Status
        {
            get { return m_status; }
            set
            {
                if (!m_isReadOnly)
                    SetProperty(value, ref m_status);
            }
        }
    }
}
